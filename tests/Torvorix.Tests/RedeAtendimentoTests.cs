using System.Linq;
using Android.StandIn;
using S4EMobile.Associado.Pages;
using S4EMobile.Core.Models;
using Torvorix.Forms.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace Torvorix.Tests
{
    /// <summary>
    /// Searches for in-network providers. Each test logs in and opens the search page first.
    /// </summary>
    public class RedeAtendimentoTests : TesteApp
    {
        private PagBuscaDentista AbrirBusca()
        {
            Entrar();
            Aparelho.Tocar("Rede de Atendimento");
            var pagina = Tela<PagBuscaDentista>();
            Aguardar();
            return pagina;
        }

        /// <summary>Picks in the open PagLocalidade the state, then (if given) the city and the district.</summary>
        private void EscolherLocal(string uf, string cidade = null, string bairro = null)
        {
            Aparelho.Tocar("uf");
            Tela<UfPage>();
            Escolher(uf);
            // Only the fields given are filled, city before district, because the district list
            // depends on the city.
            foreach (var (campo, item) in new[] { ("cidade", cidade), ("bairro", bairro) }.Where(c => c.Item2 != null))
            {
                Tela<PagLocalidade>();
                Aparelho.Tocar(campo);
                Escolher(item);
            }
            Tela<PagLocalidade>();
            Aguardar();
        }

        /// <summary>Chooses the item in the picker on screen once its list has come from the server.</summary>
        private void Escolher(string item)
        {
            // Selecionar throws until the item is in the list, so selection is retried until the
            // server's list has arrived.
            Aparelho.Esperar(() =>
            {
                try
                {
                    Aparelho.Selecionar(item);
                    return true;
                }
                catch (System.InvalidOperationException)
                {
                    return false;
                }
            }, oQue: item);
            Aguardar();
        }

        private string Texto(Page pagina, string nome) => Na(() => pagina.FindByName<InputView>(nome).Text);

        [Fact]
        public void MapaMostraOsPrestadoresDoPlanoPertoDoAparelhoEAbreARota()
        {
            var pagina = AbrirBusca();

            var mapa = Na(() => pagina.FindByName<Map>("Mapa"));
            // Plan 1's providers within 50 km of the device, nearest first (Tatuapé is plan 2 only, Rio is far).
            Assert.Equal(new[] { "Clínica Sorriso Paulista", "Dra. Fernanda Costa Odontologia", "OdontoVida Pinheiros", "Sorria Mais Santana", "Centro Odontológico Moema" },
                Na(() => mapa.Pins.Select(p => p.Label).ToArray()));
            // The map is centred on the device's position.
            Assert.Equal(new Position(-23.5505, -46.6333), Na(() => mapa.VisibleRegion.Center));
            // Compared to three decimal places.
            Assert.Equal(50, Na(() => mapa.VisibleRegion.Radius.Kilometers), 3);

            // The answer for the action menu is queued before the tap so that the menu picks it.
            Aparelho.RespostasMenu.Enqueue("Rotas");
            Aparelho.Tocar("Clínica Sorriso Paulista");
            Aguardar();
            // The route opens as a geo URI with the address as its query.
            Assert.Equal("geo:0,0?q=Avenida+Paulista,+1578+Bela+Vista+São+Paulo+SP", DeviceState.OpenedUris.Single());

            Aparelho.RespostasMenu.Enqueue("Detalhes");
            Aparelho.Tocar("Sorria Mais Santana");
            Tela<RedeAtendimentoDetalhesPage>();
            Assert.Contains("(11) 2950-1010", Na(Aparelho.TextosNaTela));

            // A phone set to English (dot decimals) opens the map on the device too.
            Aparelho.Voltar();
            Aparelho.Voltar();
            // The main menu is the parent of the current page, so the wait ends once the user is
            // back there.
            Aparelho.Esperar(() => Aparelho.PaginaAtual()?.Parent is PagMenuPrincipal, oQue: "o menu principal");
            ComCultura("en-US", () =>
            {
                Aparelho.Tocar("Rede de Atendimento");
                var outra = Tela<PagBuscaDentista>();
                Aguardar();
                Assert.Equal(new Position(-23.5505, -46.6333), Na(() => outra.FindByName<Map>("Mapa").VisibleRegion.Center));
            });
        }

        [Fact]
        public void BuscaPorLocalEEspecialidadeListaOsPrestadoresEAbreOsDetalhes()
        {
            var busca = AbrirBusca();
            Aparelho.Tocar("localidade");
            Tela<PagLocalidade>();
            EscolherLocal("SP", "São Paulo", "Pinheiros");
            Aparelho.Tocar("Selecionar");
            Tela<PagBuscaDentista>();
            // The location reads as state, a hyphen, then district and city separated by a comma.
            Assert.Equal("SP - Pinheiros, São Paulo", Texto(busca, "localidade"));

            Aparelho.Tocar("especialidade");
            Tela<EspecialidadePage>();
            Escolher("Odontopediatria");
            Tela<PagBuscaDentista>();
            Assert.Equal("Odontopediatria", Texto(busca, "especialidade"));

            Aparelho.Tocar("Buscar");
            var resultado = Tela<RedeAtendimentoFiltroPage>();
            // The result page's content is the list itself.
            var lista = Na(() => ((ListView)resultado.Content).ItemsSource.Cast<RedeAtendimento>().Select(r => r.nomeFantasia).ToArray());
            Assert.Equal(new[] { "OdontoVida Pinheiros" }, lista);

            Aparelho.Selecionar("OdontoVida Pinheiros");
            Tela<RedeAtendimentoDetalhesPage>();
            var detalhes = Na(Aparelho.TextosNaTela);
            Assert.Contains("Rua dos Pinheiros, 870 - Pinheiros, São Paulo/SP", detalhes);
            Assert.Contains("Clínica geral, Periodontia, Odontopediatria", detalhes);
        }

        [Fact]
        public void EscolhaDoLocalEBuscaConferemOQueFalta()
        {
            var busca = AbrirBusca();
            // A search with nothing chosen stops at the missing state.
            Aparelho.Tocar("Buscar");
            EsperarAlerta("Estado não selecionado.");

            Aparelho.Tocar("localidade");
            var local = Tela<PagLocalidade>();
            Aparelho.Tocar("cidade");
            EsperarAlerta("Selecione um estado.");
            EscolherLocal("SP");
            Aparelho.Tocar("bairro");
            EsperarAlerta("Selecione uma cidade.");
            // The alerts leave the picker open.
            Assert.IsType<PagLocalidade>(Na(Aparelho.PaginaAtual));

            // A new state clears the city and the district chosen before.
            EscolherLocal("SP", "São Paulo", "Moema");
            EscolherLocal("RJ");
            Assert.Equal(new[] { "RJ", "", "" }, new[] { "uf", "cidade", "bairro" }.Select(n => Texto(local, n)));

            // Closing hands nothing back; confirming a state picked again hands back no earlier city or district.
            Aparelho.Tocar("Fechar");
            Tela<PagBuscaDentista>();
            Assert.True(string.IsNullOrEmpty(Texto(busca, "localidade")));
            Aparelho.Tocar("localidade");
            Tela<PagLocalidade>();
            EscolherLocal("SP", "São Paulo", "Bela Vista");
            EscolherLocal("RJ");
            Aparelho.Tocar("Selecionar");
            Tela<PagBuscaDentista>();
            // With city and district empty, the format still keeps its separators.
            Assert.Equal("RJ - , ", Texto(busca, "localidade"));
            Aparelho.Tocar("Buscar");
            EsperarAlerta("Cidade não selecionada.");

            // Nothing matches: Rio has no orthodontist.
            Aparelho.Tocar("localidade");
            Tela<PagLocalidade>();
            EscolherLocal("RJ", "Rio de Janeiro", "Copacabana");
            Aparelho.Tocar("Selecionar");
            Tela<PagBuscaDentista>();
            Aparelho.Tocar("especialidade");
            Tela<EspecialidadePage>();
            Escolher("Ortodontia");
            Tela<PagBuscaDentista>();
            Aparelho.Tocar("Buscar");
            EsperarAlerta("Não há resultados para a busca informada!");
            // When nothing matches, the user stays on the search page.
            Assert.IsType<PagBuscaDentista>(Na(Aparelho.PaginaAtual));
        }
    }
}
