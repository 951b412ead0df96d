/*
 * Drives the login page through Aparelho. A valid CPF and password reach the main menu, and a
 * saved session lets a later start skip the login. Empty fields or a wrong password raise an alert
 * and leave the user on the login page with no session stored. Each test starts the app with
 * AbrirApp and waits for the expected page with Tela before it touches that page's controls.
 */
using System.Linq;
using Android.StandIn;
using S4EMobile.Planos.Associado;
using Torvorix.Forms.Pages;
using Xamarin.Essentials;
using Xunit;

namespace Torvorix.Tests
{
    public class LoginTests : TesteApp
    {
        [Fact]
        public void EntrarLevaAoMenuPrincipal()
        {
            AbrirApp();
            Tela<PagLogin>();
            // The CPF is typed without punctuation, while the logged user checked below holds it
            // formatted with dots and a dash.
            Aparelho.Digitar("txtLogin", "12345678909");
            Aparelho.Digitar("txtSenha", "1234");
            Aparelho.Tocar("ACESSAR");

            var menu = Tela<PagMenuPrincipal>();
            Aguardar();
            Assert.Equal("Maria da Silva Santos", Na(() => ((Xamarin.Forms.Label)menu.FindByName("lbl_nome")).Text));
            Assert.Equal("123.456.789-09", Na(() => BaseApp.usuarioLogado.cpf));
        }

        [Fact]
        public void NovaAberturaComSessaoSalvaPulaOLogin()
        {
            Entrar();

            AbrirApp();

            Tela<PagMenuPrincipal>();
            Assert.Equal("Maria da Silva Santos", Na(() => BaseApp.usuarioLogado.nome));

            // A saved session the server no longer knows is dropped on start: the login comes, with no error.
            var usuario = Na(() => BaseApp.usuarioLogado);
            // The user object is changed and then assigned back through the setter, so the altered
            // token is the one the next AbrirApp starts from.
            usuario.tokenSessao = "expirada";
            Na(() => BaseApp.usuarioLogado = usuario);
            AbrirApp();
            Tela<PagLogin>();
            Assert.Null(Na(() => BaseApp.usuarioLogado));
            Assert.Empty(Aparelho.Alertas);
        }

        [Fact]
        public void CamposVaziosOuSenhaErradaFicamNoLogin()
        {
            AbrirApp();
            Tela<PagLogin>();
            // Tapping with both fields empty must give the missing-data alert before any server
            // check.
            Aparelho.Tocar("ACESSAR");
            EsperarAlerta("Informe o CPF e a senha.");

            Aparelho.Digitar("txtLogin", CpfMaria);
            Aparelho.Digitar("txtSenha", "9999");
            Aparelho.Tocar("ACESSAR");
            EsperarAlerta("CPF ou senha inválidos.");
            Aguardar();

            Assert.IsType<PagLogin>(Na(() => Aparelho.PaginaAtual()));
            Assert.Null(Na(() => BaseApp.usuarioLogado));
            // A restart after the failed attempt must still open the login, which shows that
            // nothing was saved.
            AbrirApp();
            Tela<PagLogin>();
        }
    }
}
