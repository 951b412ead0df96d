// Test harness: each test gets the stand-in server on a free loopback port with a fresh copy of its data,
// and a phone with empty storage; the app starts through the head's MainActivity as the device launches it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.StandIn;
using AssociadoServer;
using Plugin.Fingerprint;
using Rg.Plugins.Popup.Services;
using S4EMobile.Planos.Associado;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torvorix.Tests
{
    public abstract class TesteApp : IDisposable
    {
        protected const string CpfMaria = "123.456.789-09";
        protected readonly Servidor Servidor;

        protected TesteApp()
        {
            Aparelho.Ligar();
            Aparelho.Saida = _ => { };
            DeviceState.Storage = Path.Combine(Path.GetTempPath(), "torvorix-teste-" + Guid.NewGuid().ToString("N"));
            DeviceState.GpsOn = true;
            DeviceState.Position = new Location(-23.5505, -46.6333);
            DeviceState.LocationPermission = PermissionStatus.Granted;
            DeviceState.OpenedUris.Clear();
            DeviceState.SharedFiles.Clear();
            DeviceState.PickedFile = null;
            CrossFingerprint.Device.HasFingerprint = false;
            CrossFingerprint.Device.MemberAuthenticates = true;
            Aparelho.Alertas.Clear();
            Aparelho.Erros.Clear();
            while (Aparelho.RespostasAlerta.TryDequeue(out _)) { }
            while (Aparelho.RespostasMenu.TryDequeue(out _)) { }
            Servidor = new Servidor(Path.Combine(AppContext.BaseDirectory, "dados.json"));
            Environment.SetEnvironmentVariable(BaseApp.VariavelServidor, Servidor.Iniciar());
        }

        public void Dispose()
        {
            Aguardar();
            Servidor.Parar();
            Assert.Empty(Aparelho.Erros);
        }

        /// <summary>Launches the app as the phone does.</summary>
        protected void AbrirApp()
        {
            Aparelho.AbrirApp(typeof(Torvorix.Droid.MainActivity).Assembly);
            Aguardar();
        }

        /// <summary>Signs in on PagLogin and closes the prompts that follow, leaving the main menu on screen.</summary>
        protected void Entrar(string cpf = CpfMaria, string senha = "1234")
        {
            AbrirApp();
            Tela<Torvorix.Forms.Pages.PagLogin>();
            Aparelho.Digitar("txtLogin", cpf);
            Aparelho.Digitar("txtSenha", senha);
            Aparelho.Tocar("ACESSAR");
            Tela<Torvorix.Forms.Pages.PagMenuPrincipal>();
            FecharPopups();
        }

        protected void FecharPopups()
        {
            Aguardar();
            while (Aparelho.Executar(() => PopupNavigation.Instance.PopupStack.Count) > 0)
            {
                Aparelho.Voltar();
                Aguardar();
            }
        }

        /// <summary>Waits until the UI thread and the server have both been idle for a moment.</summary>
        protected void Aguardar()
        {
            do
            {
                Aparelho.Aguardar();
            }
            while (Servidor.RequisicoesEmAndamento > 0);
            Aparelho.Aguardar();
        }

        /// <summary>Waits until a page of this type is on screen (a popup may cover it), and returns it.</summary>
        protected T Tela<T>() where T : Page
        {
            T pagina = null;
            Aparelho.Esperar(() => (pagina = Aparelho.PaginaAtual() as T ?? Aparelho.CadeiaVisivel().OfType<T>().LastOrDefault()) != null, oQue: typeof(T).Name);
            return pagina;
        }

        /// <summary>Waits for an alert or action sheet containing the text.</summary>
        protected void EsperarAlerta(string texto)
        {
            Aparelho.Esperar(() => Aparelho.Alertas.Any(a => a.Contains(texto)), oQue: "o alerta '" + texto + "'");
        }

        protected T Na<T>(Func<T> leitura) => Aparelho.Executar(leitura);

        /// <summary>Runs the steps on a phone set to another culture (a member may set it to English), then back to pt-BR.</summary>
        protected void ComCultura(string cultura, Action passos)
        {
            Na(() => CultureInfo.CurrentCulture = new CultureInfo(cultura));
            try
            {
                passos();
            }
            finally
            {
                Na(() => CultureInfo.CurrentCulture = new CultureInfo("pt-BR"));
            }
        }
    }
}
