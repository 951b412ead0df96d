/*
 * Checks the profile tab and the main menu's data. It covers personal and address lines, savings
 * summed from the server's realised procedures, photo and banners, a banner opening its link,
 * postcode lookup, and social icons opened from configured addresses. The constructor turns the
 * rating prompt off for every test. Perfil switches to the tab and returns the texts on screen for
 * the assertions.
 */
using System.Globalization;
using System.Linq;
using Android.StandIn;
using S4EMobile.Planos.Associado;
using Xamarin.Essentials;
using Xunit;

namespace Torvorix.Tests
{
    public class PerfilTests : TesteApp
    {
        // The rating prompt may open late after signing in and cover the page; it is not these jobs'.
        public PerfilTests() => Servidor.Memoria.configuracao["ExibeAvaliacaoApp"] = false;

        private string Perfil()
        {
            Aparelho.Aba("Perfil");
            Aguardar();
            return Na(() => Aparelho.TextosNaTela());
        }

        [Fact]
        public void PerfilMostraDadosFotoEEconomiaDoServidor()
        {
            // The server data is edited before Entrar, so the app loads the changed district and a
            // coverage raised by 100.
            var maria = Servidor.Memoria.beneficiarios.First(b => b.id == 1);
            maria.endereco.bairro = "Jardim Paulista";
            maria.procedimentos.First(p => p.realizado).valorCoberto += 100;
            // The expected savings is the sum over realised procedures, formatted below as pt-BR
            // currency to match the app's text.
            var economia = maria.procedimentos.Where(p => p.realizado).Sum(p => p.valorCoberto);

            Entrar();
            var tela = Perfil();

            Assert.Contains("Maria da Silva Santos | CPF: 123.456.789-09 | Nascimento: 15/04/1982 | Plano: Torvorix Essencial", tela);
            Assert.Contains("Você economizou " + economia.ToString("C", new CultureInfo("pt-BR")) + " com o plano", tela);
            Assert.Contains("01310-100 | Avenida Paulista, 1000, apto 52 | Jardim Paulista | São Paulo | SP", tela);
            var menu = Tela<Torvorix.Forms.Pages.PagMenuPrincipal>();
            Assert.NotNull(Na(() => menu.dependenteViewModel.Foto));
            Assert.Equal(Servidor.Memoria.banners.Count, Na(() => menu.dependenteViewModel.Banners.Count));
        }

        [Fact]
        public void BannerAbreSeuLink()
        {
            Entrar();

            Aparelho.Tocar("crvBanners");
            Aguardar();

            // Exactly one URI is opened: the first banner's url.
            Assert.Equal(new[] { Servidor.Memoria.banners[0].url }, DeviceState.OpenedUris.Select(u => u.ToString()));
        }

        [Fact]
        public void CepDaTabelaPreencheOEnderecoEDesconhecidoNada()
        {
            Entrar();
            Perfil();

            Aparelho.Digitar("txt_cep", "04094050");
            Aguardar();
            // A postcode found in the table fills the street, district, city and state.
            Assert.Contains("04094050 | Avenida Ibirapuera | Moema | São Paulo | SP", Na(() => Aparelho.TextosNaTela()));

            Aparelho.Digitar("txt_cep", "99999999");
            Aguardar();
            // An unknown postcode changes only the postcode and leaves the fields filled before as
            // they were, with no alert.
            Assert.Contains("99999999 | Avenida Ibirapuera | Moema | São Paulo | SP", Na(() => Aparelho.TextosNaTela()));
            Assert.Empty(Aparelho.Alertas);
        }

        [Fact]
        public void IconesSociaisSeguemOsEnderecosConfigurados()
        {
            Servidor.Memoria.configuracao["instagram"] = "www.instagram.example.com/torvorix";
            Entrar();
            Perfil();

            // The twitter icon must not be on screen.
            Assert.Empty(Aparelho.Encontrar("twitter"));
            Aparelho.Tocar("linkedin");
            Aparelho.Tocar("instagram");
            Aguardar();
            // The instagram value has no scheme, so opening it ends in an error alert and only the
            // linkedin URI is recorded.
            Assert.Equal(new[] { "https://www.linkedin.example.com/company/torvorix" }, DeviceState.OpenedUris.Select(u => u.ToString()));
            EsperarAlerta("Erro : ");

            DeviceState.OpenedUris.Clear();
            // Each number is set straight on the loaded configuration. As the expected links show,
            // brackets, spaces, dots, dashes and the plus sign are dropped, and 55 is put in front
            // of a number without it.
            foreach (var numero in new[] { "(11) 99999-0000", "+55 11 3333.4444", "5521988887777" })
            {
                Na(() => BaseApp.configuracoes.ConfigApp.whatsapp = numero);
                Aparelho.Tocar("whatsapp");
                Aguardar();
            }
            Assert.Equal(new[] { "https://wa.me/5511999990000", "https://wa.me/551133334444", "https://wa.me/5521988887777" },
                DeviceState.OpenedUris.Select(u => u.ToString()));
        }
    }
}
