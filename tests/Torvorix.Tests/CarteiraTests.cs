/*
 * Drives the member-card, coverage and dependent-action flows through the simulated device, and
 * checks the outcome on screen, in the view models and in the in-memory server data. Most tests
 * sign in, tap a menu entry, and then pick a dependent by name through Escolher, which expects the
 * dependents list to be the page on top. Some tests change Servidor.Memoria between steps so the
 * next request sees different data, which forces the no-dependents, access-denied and
 * empty-coverage paths.
 */
using System.IO;
using System.Linq;
using Android.StandIn;
using S4EMobile.Core.Models;
using Torvorix.Forms.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Torvorix.Tests
{
    public class CarteiraTests : TesteApp
    {
        // The rating prompt may open late after signing in and cover the page; it is not these jobs'.
        public CarteiraTests() => Servidor.Memoria.configuracao["ExibeAvaliacaoApp"] = false;

        /// <summary>
        /// Returns the page of type T that opens after tapping the named row on the dependents
        /// list. It first waits until that list's view model holds items and has finished
        /// refreshing, so the tap never lands on an empty list.
        /// </summary>
        private T Escolher<T>(string nome) where T : Page
        {
            // The list loads without an awaited handler, so it is waited for itself.
            var pagina = Tela<PagDependentes>();
            var lista = Na(() => (Torvorix.Forms.ViewModels.DependentesViewModel)pagina.BindingContext);
            Aparelho.Esperar(() => lista.Itens != null && !lista.AtualizandoItens, oQue: "os dependentes");
            Aguardar();
            Aparelho.Selecionar(nome);
            var escolhida = Tela<T>();
            Aguardar();
            return escolhida;
        }

        /// <summary>
        /// Pushes a dependents list set to one action straight onto the current page's navigation,
        /// so each dependent action is reached without going through the menu.
        /// </summary>
        private void Abrir(AcoesDependente acao)
        {
            Aparelho.Executar(() => Aparelho.PaginaAtual().Navigation.PushAsync(new PagDependentes(acao)));
        }

        [Fact]
        public void TitularAbreACarteiraDoDependenteViraECompartilha()
        {
            Entrar();
            Aparelho.Tocar("Carteirinha");
            var carteira = Escolher<PagCarteiraDigital>("Ana Clara");

            var vm = carteira.CarteiraViewModel;
            Assert.NotNull(Na(() => vm.CarteiraFrenteVerso?.ImageFrente));
            Assert.NotNull(Na(() => vm.CarteiraFrenteVerso.ImageVerso));
            Assert.True(Na(() => carteira.FindByName<Image>("imgFrente").IsVisible));
            Aparelho.Tocar("Verso");
            // Tapping Verso swaps the two images: the front becomes hidden and the back shown, and
            // both flags are read in one call as a tuple.
            Assert.Equal((false, true), Na(() => (carteira.FindByName<Image>("imgFrente").IsVisible, carteira.FindByName<Image>("imgVerso").IsVisible)));

            Aparelho.Tocar("ic_compartilhar");
            Aguardar();
            var arquivo = Path.Combine(FileSystem.CacheDirectory, "carteira.jpg");
            // The shared list must hold exactly this one file, the card saved under the cache
            // directory. The next check reads its first four bytes, so the file must also have
            // been written, not just named.
            Assert.Equal(new[] { arquivo }, DeviceState.SharedFiles);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(arquivo).Take(4));
        }

        [Fact]
        public void ResponsavelEscolheQuemENaoTitularAbreAPropria()
        {
            // Signs in as a different account. The two Voltar taps that follow leave the card and
            // then the dependents list, which returns to the main menu.
            Entrar("529.982.247-25", "2468");
            Aparelho.Tocar("Carteirinha");
            Escolher<PagCarteiraDigital>("Ana Clara");
            Aparelho.Voltar();
            Aparelho.Voltar();
            Tela<PagMenuPrincipal>();

            // With beneficiary 2's responsavelPor list emptied on the server, the next Carteirinha
            // tap is expected to open the card directly, with no dependents list anywhere in the
            // visible chain and no alert.
            Servidor.Memoria.beneficiarios.First(b => b.id == 2).responsavelPor.Clear();
            Aparelho.Tocar("Carteirinha");
            Tela<PagCarteiraDigital>();
            Aguardar();
            Assert.DoesNotContain(Aparelho.CadeiaVisivel(), p => p is PagDependentes);
            Assert.Empty(Aparelho.Alertas);
        }

        [Fact]
        public void AcoesDoDependenteAbremSuasPaginasComDadosDoServidor()
        {
            Entrar();

            // For each action, Abrir pushes the list, a dependent is chosen and its page checked,
            // and Voltar then returns to the page Abrir pushed from before the next action starts.
            Abrir(AcoesDependente.DADOS_CADASTRAIS);
            Escolher<S4EMobile.Associado.Pages.PagDependente>("Ana Clara");
            Assert.Contains("CPF: 418.371.956-92 | Nascimento: 03/02/2012 | Parentesco: Filho(a) | Plano: Torvorix Orto Plus", Na(() => Aparelho.TextosNaTela()));
            Aparelho.Voltar();

            Abrir(AcoesDependente.TOKEN_ATENDIMENTO);
            Assert.Equal("Token de Atendimento", Tela<PagDependentes>().Title);
            Escolher<S4EMobile.Associado.Pages.PagTokenAtendimento>("Ana Clara");
            var token = Servidor.Memoria.tokensAtendimento.Single();
            // The single token on the server must belong to dependent id 3, the row picked. Its
            // validity is expected in day/month/year hour:minute form, built here with the
            // invariant culture so the expected text does not depend on the machine's culture.
            Assert.Equal(3, token.idDependente);
            Assert.Contains(token.token + " | Válido até " + token.validade.ToString("dd/MM/yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture), Na(() => Aparelho.TextosNaTela()));
            Aparelho.Voltar();

            Abrir(AcoesDependente.FICHA_CLINICA);
            Escolher<S4EMobile.Associado.Pages.PagFichaClinica>("Ana Clara");
            var pendentes = (ListView)Aparelho.Encontrar("lstPendentes").Single();
            // The pending list must hold exactly one item, and that item's rendered text is
            // compared as a whole.
            Assert.Equal("Documentação ortodôntica 20/10/2026 Dra. Paula Menezes", Na(() => Aparelho.TextoDoItem(pendentes, pendentes.ItemsSource.Cast<object>().Single())));
        }

        [Fact]
        public void CoberturaMostraAsCarenciasDoPlanoDoDependente()
        {
            Entrar();
            Aparelho.Tocar("Cobertura");
            Assert.Equal("Cobertura", Tela<PagDependentes>().Title);
            var cobertura = Escolher<PagCobertura>("Ana Clara");

            var itens = Na(() => cobertura.coberturaViewModel.Cobertura.Select(c => c.Nome).ToList());
            // The screen shows one line per waiting period of plan 2. Reading itens[5] needs at
            // least six lines, and only the first and the sixth are checked for wording.
            Assert.Equal(Servidor.Memoria.planos.First(p => p.id == 2).carencias.Count, itens.Count);
            Assert.Equal("Urgência e emergência - liberado", itens[0]);
            Assert.StartsWith("Ortodontia - liberado em ", itens[5]);
        }

        [Fact]
        public void FalhasAvisamECarteiraQueNaoCarregaFecha()
        {
            Entrar();
            Aparelho.Tocar("Carteirinha");
            Tela<PagDependentes>();
            Aguardar();
            // Moving dependent 3 under holder 4 after the list has loaded makes the server refuse
            // the choice. The app must warn and stay on the dependents list instead of opening the
            // card.
            Servidor.Memoria.beneficiarios.First(b => b.id == 3).cdAssociadoTitular = 4;
            Aparelho.Selecionar("Ana Clara");
            EsperarAlerta("Acesso não permitido");
            Aguardar();
            Assert.IsType<PagDependentes>(Aparelho.PaginaAtual());

            // With plan 1's waiting periods cleared, the coverage of the next beneficiary picked
            // comes back empty, and Cobertura is expected to stay null rather than become an empty
            // list.
            Servidor.Memoria.planos.First(p => p.id == 1).carencias.Clear();
            Aparelho.Voltar();
            Aparelho.Tocar("Cobertura");
            var cobertura = Escolher<PagCobertura>("Maria");
            Assert.Null(Na(() => cobertura.coberturaViewModel.Cobertura));
        }
    }
}
