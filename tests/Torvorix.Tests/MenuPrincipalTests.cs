/*
 * Exercises the main menu page. Every side-menu entry, every home-tab tile and every messages-tab
 * item must open its page and come back. Switching plans goes through a chooser and updates the
 * server and the profile. Leaving returns to the login even after a restart, and the dentist
 * search needs location on and a known position. Abrir is the shared step: it taps, waits for the
 * page type, closes popups, goes back and waits for the menu again, so each check starts from the
 * same state.
 */
using System;
using System.Linq;
using Android.StandIn;
using S4EMobile.Associado.Pages;
using S4EMobile.Planos.Associado;
using S4EMobile.Planos.Associado.Pages;
using Torvorix.Forms.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ItemMenu = S4EMobile.Core.Configuracao.MenuItem;

namespace Torvorix.Tests
{
    public class MenuPrincipalTests : TesteApp
    {
        [Fact]
        public void CadaItemDoMenuDasPecasEDasMensagensAbreSuaPagina()
        {
            Entrar();
            Assert.Equal("Início", Na(() => Tela<PagMenuPrincipal>().CurrentPage.Title));
            Assert.Equal(new[] { "Maria da Silva Santos", "1" }, new[] { Texto("lbl_nome"), Texto("lbl_codigo") });

            // These are pairs of visible title and expected page type. Carteirinha Digital and
            // Cobertura both lead to PagDependentes for this member.
            var menu = new (string, Type)[]
            {
                ("Carteirinha Digital", typeof(PagDependentes)), ("Encontrar Dentista", typeof(PagBuscaDentista)),
                ("Pagamentos", typeof(PagPagamento)), ("Procedimentos", typeof(PagProcedimentos)),
                ("Imposto de Renda", typeof(PagImposto)), ("Rede de descontos", typeof(PagBeneficios)),
                ("Fale conosco (CRM)", typeof(PagFaleConosco)), ("Fale conosco", typeof(PagContato)),
                ("Troca Senha", typeof(PagTrocarSenha)), ("Cobertura", typeof(PagDependentes)),
                ("Utilitários", typeof(PagUtilitarios)), ("Configurações", typeof(PagConfiguracoes)),
            };
            // The ListView items must be exactly Planos Contratados, then these titles in this
            // order, then Sair. A missing, extra or reordered item fails the test.
            Assert.Equal(new[] { "Planos Contratados" }.Concat(menu.Select(m => m.Item1)).Append("Sair"), Na(() => Itens("ltvItens").Select(i => i.Titulo)));
            foreach (var (titulo, pagina) in menu)
                Abrir(() => { Aparelho.Aba("Menu"); Aparelho.Selecionar(titulo); }, pagina);

            var blocos = new (string, Type)[]
            {
                ("Carteirinha", typeof(PagDependentes)), ("Rede de Atendimento", typeof(PagBuscaDentista)),
                ("Pagamento", typeof(PagPagamento)), ("Procedimentos", typeof(PagProcedimentos)),
                ("Rede de Descontos", typeof(PagBeneficios)), ("Fale Conosco (CRM)", typeof(PagFaleConosco)),
                ("Cobertura", typeof(PagDependentes)), ("Utilitários", typeof(PagUtilitarios)),
            };
            foreach (var (titulo, pagina) in blocos)
                Abrir(() => { Aparelho.Aba("Início"); Aparelho.Tocar(titulo); }, pagina);

            // Avisos appears twice, so the notifications page is opened a second time after coming
            // back from it.
            foreach (var (titulo, pagina) in new[] { ("Abrir CRM", typeof(PagNovoChamado)), ("CRM Abertos", typeof(PagFaleConosco)), ("Avisos", typeof(PagNotificacao)), ("Avisos", typeof(PagNotificacao)) })
                Abrir(() => { Aparelho.Aba("Mensagens"); Aparelho.Selecionar(titulo); }, pagina);
            // Pages may raise alerts of their own; only alerts that begin with Erro fail the test.
            Assert.DoesNotContain(Aparelho.Alertas, a => a.StartsWith("Erro"));
        }

        [Fact]
        public void TrocaDePlanoMudaOPlanoMostrado()
        {
            Entrar();
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Planos Contratados");
            // No answer is queued yet, so the chooser is expected to appear as this alert text
            // listing both plans.
            EsperarAlerta("Selecione o plano:: [101] Torvorix Essencial, [102] Torvorix Orto Plus");
            // Picking the plan already in use must not report a change.
            Aparelho.RespostasMenu.Enqueue("[101] Torvorix Essencial");
            Aparelho.Selecionar("Planos Contratados");
            Aguardar();
            Assert.DoesNotContain(Aparelho.Alertas, a => a.Contains("Plano alterado"));

            Aparelho.RespostasMenu.Enqueue("[102] Torvorix Orto Plus");
            Aparelho.Selecionar("Planos Contratados");
            EsperarAlerta("Troca de Plano: Plano alterado com sucesso!");
            // After the switch the logged user carries member code 102 and plan 2, and the server
            // beneficiary with id 1 holds plan 2 as well.
            Assert.Equal((102, 2), (BaseApp.usuarioLogado.codigoUsuario, BaseApp.usuarioLogado.idPlano));
            Assert.Equal(2, Servidor.Memoria.beneficiarios.Single(b => b.id == 1).idPlano);
            Aparelho.Aba("Perfil");
            Assert.Contains("Plano: Torvorix Orto Plus", Aparelho.TextosNaTela());
        }

        [Fact]
        public void SairVoltaAoLoginTambemAoReabrir()
        {
            Entrar();
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Sair");
            Tela<PagLogin>();
            // Restarting after Sair must not bring back a saved session.
            AbrirApp();
            Tela<PagLogin>();
            Assert.Null(BaseApp.usuarioLogado);
        }

        [Fact]
        public void RedeSoComGpsEPosicaoECarteirinhaConformeOVinculo()
        {
            Entrar("529.982.247-25", "2468");
            // This member's menu has no troca_plano item.
            Assert.DoesNotContain(Na(() => Itens("ltvItens")), i => i.Comando == "troca_plano");
            // With GpsOn false, the dentist search must give an alert and open the location
            // settings instead of the search page.
            DeviceState.GpsOn = false;
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Encontrar Dentista");
            EsperarAlerta("Atenção: Ative a localização para utilizar a Rede de Atendimento.");
            Assert.Contains("android.settings.LOCATION_SOURCE_SETTINGS", DeviceState.OpenedUris.Select(u => u.ToString()));
            DeviceState.GpsOn = true;
            // With GPS on but no known position, the search page must still not open.
            DeviceState.Position = null;
            Aparelho.Aba("Início");
            Aparelho.Tocar("Rede de Atendimento");
            EsperarAlerta("Atenção: O seu dispositivo ainda não definiu sua localização");
            Assert.IsNotType<PagBuscaDentista>(Aparelho.PaginaAtual());

            // José answers for Ana, so his card starts at the list of dependants; Ana sees her own card.
            Abrir(() => Aparelho.Tocar("Carteirinha"), typeof(PagDependentes));
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Sair");
            Entrar("418.371.956-92", "4321");
            Abrir(() => Aparelho.Tocar("Carteirinha"), typeof(PagCarteiraDigital));
            Abrir(() => { Aparelho.Aba("Menu"); Aparelho.Selecionar("Carteirinha Digital"); }, typeof(PagCarteiraDigital));
            Assert.DoesNotContain(Aparelho.Alertas, a => a.StartsWith("Erro"));
        }

        /// <summary>Does what opens a page from the main menu, checks the page that came, and goes back.</summary>
        void Abrir(Action toque, Type pagina)
        {
            toque();
            // The current page's exact type is compared with ==, so a subclass of the expected
            // page would not match.
            Aparelho.Esperar(() => Aparelho.PaginaAtual()?.GetType() == pagina, oQue: pagina.Name);
            FecharPopups();
            Aparelho.Voltar();
            // Coming back is recognised when the current page's Parent is PagMenuPrincipal, that
            // is, when one of its tabs is showing.
            Aparelho.Esperar(() => Aparelho.PaginaAtual()?.Parent is PagMenuPrincipal, oQue: "o menu principal");
            Aguardar();
        }

        /// <summary>
        /// Takes the first view Encontrar returns for the name, casts it to ListView and casts its
        /// items to the configuration MenuItem; another view or item type throws.
        /// </summary>
        ItemMenu[] Itens(string lista) => ((ListView)Aparelho.Encontrar(lista)[0]).ItemsSource.Cast<ItemMenu>().ToArray();

        string Texto(string nome) => Na(() => ((Label)Aparelho.Encontrar(nome)[0]).Text);
    }
}
