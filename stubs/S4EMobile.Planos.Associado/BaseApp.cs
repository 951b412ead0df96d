// Stand-in for the maker's base application, written from the app's calls: it keeps the member's session
// on the device across starts, loads the operator's configuration from the server on start, builds the
// menu, publishes the configured colours and hands over to the app's inicializar().
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Configuracao;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado.Apis;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace S4EMobile.Planos.Associado
{
    public class BaseApp : Application
    {
        /// <summary>Environment variable that points the app at the member-portal server.</summary>
        public const string VariavelServidor = "TORVORIX_SERVIDOR";

        /// <summary>Address of the member-portal server the APIs talk to.</summary>
        public static string EnderecoServidor { get; set; }
        public static Configuracoes configuracoes { get; set; }
        public static string tokenSessaoSemLogin { get; set; }
        public static EventHandler LoginRealizado;

        private static Usuario usuario;
        /// <summary>The signed-in member; kept on the device so a later start skips the login.</summary>
        public static Usuario usuarioLogado
        {
            get => usuario;
            set
            {
                usuario = value;
                Gravar(nameof(usuarioLogado), value == null ? null : JsonConvert.SerializeObject(value));
            }
        }

        public static bool? solicitaBiometriaOuSenha
        {
            get => LerBool(nameof(solicitaBiometriaOuSenha));
            set => Gravar(nameof(solicitaBiometriaOuSenha), value?.ToString());
        }

        public static bool? exibiuAtivacaoBiometriaOuSenha
        {
            get => LerBool(nameof(exibiuAtivacaoBiometriaOuSenha));
            set => Gravar(nameof(exibiuAtivacaoBiometriaOuSenha), value?.ToString());
        }

        public static bool LgpdAceita
        {
            get => LerBool(nameof(LgpdAceita)).GetValueOrDefault();
            set => Gravar(nameof(LgpdAceita), value.ToString());
        }

        public static string Telefone => usuarioLogado?.telefone;
        public static string Email => usuarioLogado?.email;

        public BaseApp(Configuracoes configuracoes)
        {
            BaseApp.configuracoes = configuracoes;
            EnderecoServidor = Environment.GetEnvironmentVariable(VariavelServidor) ?? configuracoes.webApiV2;
            var salvo = Preferences.Get(nameof(usuarioLogado), null);
            usuario = salvo == null ? null : JsonConvert.DeserializeObject<Usuario>(salvo);
        }

        protected override async void OnStart()
        {
            try
            {
                configuracoes.ConfigApp = await new APIConfiguracaoApp().Recuperar();
                configuracoes.AtualizacaoContatosApenasTitular = configuracoes.ConfigApp.AtualizacaoContatosApenasTitular;
                if (usuario != null)
                {
                    await Servidor.Chamar("APIAutenticacao", "validarSessao", null);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // The server no longer knows the saved session: it is dropped, as signing out does.
                usuarioLogado = null;
            }
            catch (Exception ex)
            {
                // Without the server the app still starts, with every optional service hidden.
                Console.WriteLine("Configuração do aplicativo indisponível: " + ex.Message);
            }

            carregarMenuItensPadrao(configuracoes);
            Resources["corPadrao"] = Color.FromHex(configuracoes.aplicacao.corPadrao);
            Resources["menuTextoCor"] = Color.FromHex(configuracoes.aplicacao.menu.textoCor);
            inicializar();
        }

        /// <summary>Shows the first page; the app decides between login and its main page.</summary>
        public virtual void inicializar()
        {
            MainPage = new NavigationPage((Page)Activator.CreateInstance(configuracoes.paginaLogin));
        }

        /// <summary>Adds the app's own items to the side menu; the base menu has none.</summary>
        public virtual void carregarMenuItensPadrao(Configuracoes configuracoes)
        {
        }

        /// <summary>The device's last known position, with '.' as decimal separator, or null.</summary>
        public static async Task<Localizacao> LocalizacaoUsuario()
        {
            var local = await Geolocation.GetLastKnownLocationAsync();
            if (local == null)
                return null;
            return new Localizacao
            {
                Latitude = local.Latitude.ToString(CultureInfo.InvariantCulture),
                Longitude = local.Longitude.ToString(CultureInfo.InvariantCulture)
            };
        }

        // Countdowns that throttle sending a new two-factor code by SMS or e-mail (one tick a second).
        public static Timer cronometroGlobalSMS;
        public static Timer cronometroGlobalEmail;
        public static int tempoCronometroGlobalSMS { get; set; }
        public static int tempoCronometroGlobalEmail { get; set; }
        public static ElapsedEventHandler CronometroSMS_Elapsed;
        public static ElapsedEventHandler CronometroEmail_Elapsed;

        public static void IniciarTemporizadorSMS()
        {
            cronometroGlobalSMS = IniciarTemporizador(cronometroGlobalSMS, (s, e) => CronometroSMS_Elapsed?.Invoke(s, e));
        }

        public static void IniciarTemporizadorEmail()
        {
            cronometroGlobalEmail = IniciarTemporizador(cronometroGlobalEmail, (s, e) => CronometroEmail_Elapsed?.Invoke(s, e));
        }

        private static Timer IniciarTemporizador(Timer anterior, ElapsedEventHandler aoPassar)
        {
            anterior?.Stop();
            var cronometro = new Timer(1000);
            cronometro.Elapsed += aoPassar;
            cronometro.Start();
            return cronometro;
        }

        private static bool? LerBool(string chave)
        {
            var valor = Preferences.Get(chave, null);
            return valor == null ? (bool?)null : bool.Parse(valor);
        }

        private static void Gravar(string chave, string valor)
        {
            if (valor == null)
                Preferences.Remove(chave);
            else
                Preferences.Set(chave, valor);
        }
    }
}
