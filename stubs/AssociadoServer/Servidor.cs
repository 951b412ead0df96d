// Stand-in for the member-portal server (HTTP, sessions and outbox), written from the app's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AssociadoServer
{
    /// <summary>An error answer: status code and {"mensagem": ...}.</summary>
    public class ErroHttp : Exception
    {
        public int Status { get; }

        public ErroHttp(int status, string mensagem) : base(mensagem)
        {
            Status = status;
        }
    }

    /// <summary>One call: its JSON arguments and the session token.</summary>
    public class Pedido
    {
        public JObject Corpo { get; set; }
        public string Token { get; set; }

        public string Str(string nome)
        {
            JToken valor = Corpo[nome];
            return valor == null || valor.Type == JTokenType.Null ? null : valor.ToString();
        }

        public int Int(string nome)
        {
            string texto = Str(nome);
            if (string.IsNullOrWhiteSpace(texto))
            {
                return 0;
            }
            if (!int.TryParse(texto, out int valor))
            {
                throw new ErroHttp(400, "Parâmetro inválido: " + nome + ".");
            }
            return valor;
        }

        public T Obj<T>(string nome) where T : class
        {
            JToken valor = Corpo[nome];
            if (valor == null || valor.Type == JTokenType.Null)
            {
                return null;
            }
            try
            {
                return valor.ToObject<T>();
            }
            catch (Exception)
            {
                throw new ErroHttp(400, "Parâmetro inválido: " + nome + ".");
            }
        }
    }

    /// <summary>The member-portal server: POST /{Classe}/{metodo} with a JSON body of named arguments.</summary>
    public partial class Servidor
    {
        readonly Dados dados;
        readonly object trava = new object();
        readonly Dictionary<string, int> sessoes = new Dictionary<string, int>();
        // The name each member gave in the last identity check, as typed.
        readonly Dictionary<int, string> nomesInformados = new Dictionary<int, string>();
        readonly Dictionary<string, Func<Pedido, object>> rotas = new Dictionary<string, Func<Pedido, object>>(StringComparer.OrdinalIgnoreCase);
        HttpListener ouvinte;
        int emAndamento;

        /// <summary>Every e-mail and SMS the server "sent", one line each.</summary>
        public List<string> CaixaDeSaida { get; } = new List<string>();

        /// <summary>The card gateway's answer; it refuses unless a test sets this.</summary>
        public bool GatewayAprova { get; set; } = false;

        /// <summary>Called with each request's route before it is served (a test's own call may hold it there).</summary>
        public Action<string> AoReceber { get; set; }

        public int RequisicoesEmAndamento => Volatile.Read(ref emAndamento);

        /// <summary>The data in memory (a test's own call may change it before the app reads it).</summary>
        public Dados Memoria => dados;

        public Servidor(string arquivoDados)
        {
            dados = AssociadoServer.Dados.Carregar(arquivoDados);
            RegistrarRotas();
        }

        /// <summary>Starts listening on 127.0.0.1 (port 0 picks a free one); returns the base address.</summary>
        public string Iniciar(int porta = 0)
        {
            if (porta == 0)
            {
                var tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                porta = ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
            }
            string endereco = "http://127.0.0.1:" + porta + "/";
            ouvinte = new HttpListener();
            ouvinte.Prefixes.Add(endereco);
            ouvinte.Start();
            Task.Run(Escutar);
            return endereco;
        }

        public void Parar()
        {
            try
            {
                ouvinte?.Stop();
                ouvinte?.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        async Task Escutar()
        {
            HttpListener atual = ouvinte;
            while (atual.IsListening)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = await atual.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                Interlocked.Increment(ref emAndamento);
                _ = Task.Run(() => Atender(contexto));
            }
        }

        void Atender(HttpListenerContext contexto)
        {
            try
            {
                int status = 200;
                string resposta;
                try
                {
                    resposta = JsonConvert.SerializeObject(Executar(contexto.Request));
                }
                catch (ErroHttp erro)
                {
                    status = erro.Status;
                    resposta = JsonConvert.SerializeObject(new { mensagem = erro.Message });
                }
                catch (Exception erro)
                {
                    status = 500;
                    resposta = JsonConvert.SerializeObject(new { mensagem = "Erro interno: " + erro.Message });
                }
                byte[] bytes = Encoding.UTF8.GetBytes(resposta);
                contexto.Response.StatusCode = status;
                contexto.Response.ContentType = "application/json; charset=utf-8";
                contexto.Response.ContentLength64 = bytes.Length;
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.OutputStream.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
            finally
            {
                Interlocked.Decrement(ref emAndamento);
            }
        }

        object Executar(HttpListenerRequest requisicao)
        {
            if (requisicao.HttpMethod != "POST")
            {
                throw new ErroHttp(405, "Use POST.");
            }
            string rota = requisicao.Url.AbsolutePath.Trim('/');
            AoReceber?.Invoke(rota);
            if (!rotas.TryGetValue(rota, out Func<Pedido, object> metodo))
            {
                throw new ErroHttp(404, "Método desconhecido: " + rota + ".");
            }
            string texto;
            using (var leitor = new StreamReader(requisicao.InputStream, Encoding.UTF8))
            {
                texto = leitor.ReadToEnd();
            }
            JObject corpo;
            try
            {
                corpo = string.IsNullOrWhiteSpace(texto) ? new JObject() : JObject.Parse(texto);
            }
            catch (JsonException)
            {
                throw new ErroHttp(400, "Corpo JSON inválido.");
            }
            var pedido = new Pedido { Corpo = corpo, Token = requisicao.Headers["Token"] };
            lock (trava)
            {
                return metodo(pedido);
            }
        }

        // Records an e-mail or SMS.
        void Enviar(string linha)
        {
            lock (CaixaDeSaida)
            {
                CaixaDeSaida.Add(linha);
            }
            Console.WriteLine(linha);
        }

        string NovaSessao(int idBeneficiario)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            sessoes[token] = idBeneficiario;
            return token;
        }

        /// <summary>The signed-in member of the call, or 401.</summary>
        Beneficiario Membro(Pedido pedido)
        {
            if (!string.IsNullOrEmpty(pedido.Token) && sessoes.TryGetValue(pedido.Token, out int id))
            {
                Beneficiario membro = dados.beneficiarios.Find(b => b.id == id);
                if (membro != null)
                {
                    return membro;
                }
            }
            throw new ErroHttp(401, "Sessão expirada. Faça login novamente.");
        }

        static string Hash(string senha)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(senha)));
        }

        static string Codigo6()
        {
            return RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
        }
    }
}
