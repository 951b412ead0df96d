// Stand-in for the maker's API clients (the shared HTTP call), written from the app's calls.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace S4EMobile.Planos.Associado.Apis
{
    /// <summary>Posts {Classe}/{metodo} with a JSON body to the member-portal server.</summary>
    internal static class Servidor
    {
        static readonly HttpClient cliente = new HttpClient();

        public static async Task<T> Chamar<T>(string classe, string metodo, object corpo)
        {
            string resposta = await Enviar(classe, metodo, corpo).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(resposta))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(resposta);
        }

        public static Task Chamar(string classe, string metodo, object corpo)
        {
            return Enviar(classe, metodo, corpo);
        }

        static async Task<string> Enviar(string classe, string metodo, object corpo)
        {
            string endereco = BaseApp.EnderecoServidor;
            if (string.IsNullOrEmpty(endereco))
            {
                throw new Exception("Servidor não configurado.");
            }
            string url = endereco.TrimEnd('/') + "/" + classe + "/" + metodo;
            using (var requisicao = new HttpRequestMessage(HttpMethod.Post, url))
            {
                string token = BaseApp.usuarioLogado?.tokenSessao ?? BaseApp.tokenSessaoSemLogin ?? "";
                requisicao.Headers.TryAddWithoutValidation("Token", token);
                requisicao.Content = new StringContent(JsonConvert.SerializeObject(corpo ?? new object()), Encoding.UTF8, "application/json");
                using (HttpResponseMessage resposta = await cliente.SendAsync(requisicao).ConfigureAwait(false))
                {
                    string texto = await resposta.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!resposta.IsSuccessStatusCode)
                    {
                        string mensagem = Mensagem(texto) ?? ("Erro do servidor (" + (int)resposta.StatusCode + ").");
                        throw resposta.StatusCode == HttpStatusCode.Unauthorized ? new UnauthorizedAccessException(mensagem) : new Exception(mensagem);
                    }
                    return texto;
                }
            }
        }

        // Reads "mensagem" from an error body, or null.
        static string Mensagem(string texto)
        {
            try
            {
                return JObject.Parse(texto).Value<string>("mensagem");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
