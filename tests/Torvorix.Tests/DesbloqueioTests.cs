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
            Na(() => BaseApp.solicitaBiometriaOuSenha = true);
            CrossFingerprint.Device.MemberAuthenticates = false;

            AbrirApp();

            var bloqueio = Tela<PagSplashScreen>();
            Aguardar();
            Assert.True(Na(() => ((Button)bloqueio.FindByName("BtnUsarSenha")).IsVisible));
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
            CrossFingerprint.Device.HasFingerprint = false;
            Entrar();
            CrossFingerprint.Device.HasFingerprint = true;
            var pagina = AbrirConfiguracoes();
            Assert.False(Na(() => Chave(pagina).IsToggled));

            Na(() => Chave(pagina).IsToggled = true);
            EsperarAlerta("Autenticação ativada com sucesso! ✅");
            Assert.True(Na(() => BaseApp.solicitaBiometriaOuSenha));

            Aparelho.Voltar();
            pagina = AbrirConfiguracoes();
            Assert.True(Na(() => Chave(pagina).IsToggled));
            Na(() => Chave(pagina).IsToggled = false);
            Aguardar();
            Assert.False(Na(() => BaseApp.solicitaBiometriaOuSenha));
        }

        [Fact]
        public void SemBiometriaOuSemAutenticarNadaSeAtiva()
        {
            CrossFingerprint.Device.HasFingerprint = false;
            EntrarVendoPopups();
            Assert.Empty(Popups());
            var pagina = AbrirConfiguracoes();
            Na(() => Chave(pagina).IsToggled = true);
            EsperarAlerta("Seu dispositivo não suporta essa funcionalidade");
            Aguardar();
            Assert.False(Na(() => Chave(pagina).IsToggled));
            Assert.Null(Na(() => BaseApp.solicitaBiometriaOuSenha));

            CrossFingerprint.Device.HasFingerprint = true;
            Sair();
            EntrarVendoPopups(abrir: false);
            Aparelho.Tocar("Fazer isso depois");
            Aguardar();
            Assert.Empty(Popups());
            var pedidos = CrossFingerprint.Device.Requests;
            AbrirApp();
            Tela<PagMenuPrincipal>();
            Assert.Empty(Popups());
            Assert.Equal(pedidos, CrossFingerprint.Device.Requests);

            CrossFingerprint.Device.MemberAuthenticates = false;
            pagina = AbrirConfiguracoes();
            Na(() => Chave(pagina).IsToggled = true);
            Aguardar();
            Assert.False(Na(() => Chave(pagina).IsToggled));
            Assert.False(Na(() => BaseApp.solicitaBiometriaOuSenha));
            Sair();
            EntrarVendoPopups(abrir: false);
            Aparelho.Tocar("Ativar autenticação");
            Aguardar();
            Assert.Equal(new[] { typeof(PagModalAtivarDesbloqueioPorBiometriaOuSenha) }, Popups());
            Assert.False(Na(() => BaseApp.solicitaBiometriaOuSenha));
        }

        private void Sair()
        {
            Aparelho.Voltar();
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Sair");
            Tela<PagLogin>();
        }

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

        private PagConfiguracoes AbrirConfiguracoes()
        {
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Configurações");
            var pagina = Tela<PagConfiguracoes>();
            Aguardar();
            return pagina;
        }

        private static Switch Chave(Page pagina) => pagina.Descendants().OfType<Switch>().Single();

        private Type[] Popups() => Na(() => PopupNavigation.Instance.PopupStack.Select(p => p.GetType()).ToArray());
    }
}
