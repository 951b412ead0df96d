// The stand-in device's launcher: switches the phone on, installs and launches the app's head (its
// MainLauncher activity), prints what comes on screen, and takes a person's touches from standard input,
// one command a line, until the input closes.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.StandIn;
using Plugin.Fingerprint;
using Xamarin.Essentials;

namespace Android.StandIn.Launcher
{
    public static class Program
    {
        private const string Ajuda = @"Comandos (um por linha):
  digitar <alvo>[#n]|<texto>  digita num campo (alvo: x:Name, AutomationId, placeholder ou tipo, ex. S4EEntry#1)
  tocar <alvo>[#n]         toca um botão, item da barra, chave (alvo Switch se não tem nome) ou área com toque (n: qual, a partir de 0)
  selecionar <texto>       escolhe o item de lista que mostra esse texto
  aba <título>             mostra a aba
  voltar                   botão voltar do aparelho
  responder sim|nao        resposta ao próximo alerta de duas opções
  escolher <botão>         botão do próximo menu de opções
  tela                     mostra a página e seus textos
  gps ligado|desligado     liga ou desliga a localização
  posicao <lat> <lon>      posição do aparelho
  biometria presente|ausente|aceita|recusa
  arquivo <caminho>        arquivo que o usuário escolhe no próximo seletor
  reiniciar                fecha e abre o aplicativo de novo";

        public static void Main()
        {
            DeviceState.Storage = Environment.GetEnvironmentVariable("TORVORIX_APARELHO")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".torvorix-aparelho");
            DeviceState.Position = new Location(-23.5505, -46.6333);
            Console.WriteLine("Aparelho: armazenamento em " + DeviceState.Storage);
            Console.WriteLine(Ajuda);
            var cabeca = typeof(Torvorix.Droid.MainActivity).Assembly;
            Aparelho.AbrirApp(cabeca);
            Aparelho.Aguardar();

            string linha;
            while ((linha = Console.ReadLine()) != null)
            {
                try
                {
                    Executar(linha.Trim(), cabeca);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[?] " + ex.Message);
                }
                Aparelho.Aguardar();
            }
        }

        private static void Executar(string linha, System.Reflection.Assembly cabeca)
        {
            if (linha.Length == 0)
                return;
            var espaco = linha.IndexOf(' ');
            var comando = espaco < 0 ? linha : linha.Substring(0, espaco);
            var resto = espaco < 0 ? "" : linha.Substring(espaco + 1).Trim();
            switch (comando)
            {
                case "digitar":
                    var partes = resto.Contains('|') ? resto.Split('|', 2) : resto.Split(' ', 2);
                    var campo = partes[0].LastIndexOf('#');
                    if (campo > 0 && int.TryParse(partes[0].Substring(campo + 1), out var m))
                        Aparelho.Digitar(partes[0].Substring(0, campo), partes.Length > 1 ? partes[1] : "", m);
                    else
                        Aparelho.Digitar(partes[0], partes.Length > 1 ? partes[1] : "");
                    break;
                case "tocar":
                    var indice = resto.LastIndexOf('#');
                    if (indice > 0 && int.TryParse(resto.Substring(indice + 1), out var n))
                        Aparelho.Tocar(resto.Substring(0, indice), n);
                    else
                        Aparelho.Tocar(resto);
                    break;
                case "selecionar": Aparelho.Selecionar(resto); break;
                case "aba": Aparelho.Aba(resto); break;
                case "voltar": Aparelho.Voltar(); break;
                case "responder": Aparelho.RespostasAlerta.Enqueue(resto == "sim"); break;
                case "escolher": Aparelho.RespostasMenu.Enqueue(resto); break;
                case "tela": Console.WriteLine(Aparelho.Executar(() => Aparelho.Descrever(Aparelho.PaginaAtual()) + ": " + Aparelho.TextosNaTela())); break;
                case "gps": DeviceState.GpsOn = resto == "ligado"; break;
                case "posicao":
                    var coordenadas = resto.Split(' ');
                    DeviceState.Position = new Location(double.Parse(coordenadas[0], CultureInfo.InvariantCulture), double.Parse(coordenadas[1], CultureInfo.InvariantCulture));
                    break;
                case "biometria":
                    CrossFingerprint.Device.HasFingerprint = resto != "ausente";
                    if (resto == "aceita" || resto == "recusa")
                        CrossFingerprint.Device.MemberAuthenticates = resto == "aceita";
                    break;
                case "arquivo": DeviceState.PickedFile = resto; break;
                case "reiniciar": Aparelho.AbrirApp(cabeca); break;
                default: Console.WriteLine(Ajuda); break;
            }
        }
    }
}
