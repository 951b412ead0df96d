using System;
using System.Linq;
using Android.StandIn;
using Plugin.Fingerprint;
using Rg.Plugins.Popup.Services;
using S4EMobile.Planos.Associado;
using Torvorix.Forms.Pages;
using Xamarin.Forms;
using Xunit;

namespace Torvorix.Tests
{
    public class DesbloqueioTests : TesteApp
    {
        /// <summary>
        /// Every test starts with the rating prompt off and fingerprint hardware present. Tests
        /// that need no hardware switch it off themselves.
        /// </summary>
        public DesbloqueioTests()
        {
            Servidor.Memoria.configuracao["ExibeAvaliacaoApp"] = false;
            CrossFingerprint.Device.HasFingerprint = true;
        }

        [Fact]
        public void OfertaAposEntrarAtivaODesbloqueio()
        {
            EntrarVendoPopups();
            Assert.Equal(new[] { typeof(PagModalAtivarDesbloqueioPorBiometriaOuSenha) }, Popups());

            Aparelho.Tocar("Ativar autenticação");

            EsperarAlerta("Autenticação ativada com sucesso! ✅");
            Assert.Empty(Popups());
            Assert.True(Na(() => BaseApp.solicitaBiometriaOuSenha));
            // Reopening with unlock on must make exactly one authentication request and leave no
            // modal page behind.
            var pedidos = CrossFingerprint.Device.Requests;
            AbrirApp();
            Tela<PagMenuPrincipal>();
            Assert.Equal(pedidos + 1, CrossFingerprint.Device.Requests);
            Assert.Empty(Na(() => Application.Current.MainPage.Navigation.ModalStack));
        }

        [Fact]
        public void TelaDeBloqueioSoSaiComAutenticacao()
        {
            Entrar();
            // Turning the flag on directly and making authentication fail keeps the app on the
            // lock screen when it reopens.
            Na(() => BaseApp.solicitaBiometriaOuSenha = true);
            CrossFingerprint.Device.MemberAuthenticates = false;

            AbrirApp();

            var bloqueio = Tela<PagSplashScreen>();
            Aguardar();
            Assert.True(Na(() => ((Button)bloqueio.FindByName("BtnUsarSenha")).IsVisible));
            // The back button must not leave the lock screen.
            Aparelho.Voltar();
            Aguardar();
            Assert.IsType<PagSplashScreen>(Na(Aparelho.PaginaAtual));

            CrossFingerprint.Device.MemberAuthenticates = true;
            Aparelho.Tocar("Usar senha do celular");
            Aguardar();
            Assert.Empty(Na(() => Application.Current.MainPage.Navigation.ModalStack));
            Tela<PagMenuPrincipal>();
        }

        [Fact]
        public void ConfiguracoesLigaEDesligaODesbloqueio()
        {
            // There is no hardware while signing in, so the offer popup is not shown. Hardware is
            // back before settings open so the switch can turn on.
            CrossFingerprint.Device.HasFingerprint = false;
            Entrar();
            CrossFingerprint.Device.HasFingerprint = true;
            AbrirConfiguracoes();
            Assert.False(Ligada());

            Aparelho.Tocar("Switch");
            EsperarAlerta("Autenticação ativada com sucesso! ✅");
            Assert.True(Na(() => BaseApp.solicitaBiometriaOuSenha));

            Aparelho.Voltar();
            AbrirConfiguracoes();
            Assert.True(Ligada());
            Aparelho.Tocar("Switch");
            Aguardar();
            Assert.False(Na(() => BaseApp.solicitaBiometriaOuSenha));
        }

        [Fact]
        public void SemBiometriaOuSemAutenticarNadaSeAtiva()
        {
            CrossFingerprint.Device.HasFingerprint = false;
            EntrarVendoPopups();
            Assert.Empty(Popups());
            AbrirConfiguracoes();
            Aparelho.Tocar("Switch");
            EsperarAlerta("Seu dispositivo não suporta essa funcionalidade");
            Aguardar();
            Assert.False(Ligada());
            // Unsupported hardware leaves the flag null. The later failed attempt in settings
            // leaves it false instead.
            Assert.Null(Na(() => BaseApp.solicitaBiometriaOuSenha));

            CrossFingerprint.Device.HasFingerprint = true;
            Sair();
            // abrir is false because Sair already ends on the login page.
            EntrarVendoPopups(abrir: false);
            Aparelho.Tocar("Fazer isso depois");
            Aguardar();
            Assert.Empty(Popups());
            // After declining with Fazer isso depois, reopening the app must ask for no
            // authentication.
            var pedidos = CrossFingerprint.Device.Requests;
            AbrirApp();
            Tela<PagMenuPrincipal>();
            Assert.Empty(Popups());
            Assert.Equal(pedidos, CrossFingerprint.Device.Requests);

            // A failed authentication leaves the switch off and the flag false. On the next
            // sign-in, tapping the offer with failing authentication keeps the popup open and the
            // flag false.
            CrossFingerprint.Device.MemberAuthenticates = false;
            AbrirConfiguracoes();
            Aparelho.Tocar("Switch");
            Aguardar();
            Assert.False(Ligada());
            Assert.False(Na(() => BaseApp.solicitaBiometriaOuSenha));
            Sair();
            EntrarVendoPopups(abrir: false);
            Aparelho.Tocar("Ativar autenticação");
            Aguardar();
            Assert.Equal(new[] { typeof(PagModalAtivarDesbloqueioPorBiometriaOuSenha) }, Popups());
            Assert.False(Na(() => BaseApp.solicitaBiometriaOuSenha));
        }

        /// <summary>
        /// Backs out of the page opened last, which is Configurações in these tests, before picking
        /// Sair on the Menu tab.
        /// </summary>
        private void Sair()
        {
            Aparelho.Voltar();
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Sair");
            Tela<PagLogin>();
        }

        /// <summary>
        /// Signs in by typing CpfMaria and the password, and leaves any popups open for the test to
        /// inspect. abrir false skips reopening the app when it is already on the login page.
        /// </summary>
        private void EntrarVendoPopups(bool abrir = true)
        {
            if (abrir)
                AbrirApp();
            Tela<PagLogin>();
            Aparelho.Digitar("txtLogin", CpfMaria);
            Aparelho.Digitar("txtSenha", "1234");
            Aparelho.Tocar("ACESSAR");
            Tela<PagMenuPrincipal>();
            Aguardar();
        }

        private void AbrirConfiguracoes()
        {
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Configurações");
            Tela<PagConfiguracoes>();
            Aguardar();
        }

        /// <summary>
        /// Reads the state of the single Switch on screen through Aparelho.Executar.
        /// </summary>
        private static bool Ligada() => Aparelho.Executar(() => ((Switch)Aparelho.Encontrar("Switch").Single()).IsToggled);

        /// <summary>
        /// Returns the types of the pages on the popup stack, in stack order.
        /// </summary>
        private Type[] Popups() => Na(() => PopupNavigation.Instance.PopupStack.Select(p => p.GetType()).ToArray());
    }
}
