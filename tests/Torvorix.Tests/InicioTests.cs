/*
 * Checks what the app shows on its first start. With no saved session the login page comes. The
 * menu items and the colour resources the pages bind to follow the server configuration values set
 * before AbrirApp.
 */
using System.Linq;
using S4EMobile.Planos.Associado;
using Torvorix.Forms.Pages;
using Xamarin.Forms;
using Xunit;

namespace Torvorix.Tests
{
    public class InicioTests : TesteApp
    {
        [Fact]
        public void SemNinguemConectadoAbreOLogin()
        {
            AbrirApp();

            Tela<PagLogin>();
        }

        [Fact]
        public void MenuLateralECoresSeguemAConfiguracao()
        {
            // Both keys are set before AbrirApp, so that start reads them. One is set to false and
            // the other to null, and the asserts check that each drops its item.
            Servidor.Memoria.configuracao["ExibeIr"] = false;
            Servidor.Memoria.configuracao["ExibeUtilitariosAppAssociado"] = null;

            AbrirApp();
            Tela<PagLogin>();

            var comandos = Na(() => BaseApp.configuracoes.aplicacao.menu.itens.Select(i => i.Comando).ToList());
            Assert.DoesNotContain("imposto", comandos);
            Assert.DoesNotContain("utilitarios", comandos);
            Assert.Contains("beneficio", comandos);
            // Skip(Count - 2) keeps only the last two commands, which must be Configurações then
            // Sair, whatever items come before them.
            Assert.Equal(new[] { "Configurações", "Sair" }, comandos.Skip(comandos.Count - 2));
            // The pages' DynamicResource colours come from the app's configuration.
            Assert.Equal(Color.FromHex("#282A62"), Na(() => Application.Current.Resources["corPadrao"]));
            Assert.Equal(Color.FromHex("#000000"), Na(() => Application.Current.Resources["menuTextoCor"]));
        }
    }
}
