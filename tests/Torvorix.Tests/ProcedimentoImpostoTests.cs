/*
 * Covers the procedures list and the income-tax statement. It checks the pending and realised
 * lists from the server, rating a realised procedure, and opening a year's statement PDF and
 * saving it to device storage. It also checks the alerts for a hidden list, a non-numeric code,
 * empty or null data, storage that cannot be written and a member with no paid invoice. AbrirMenu
 * clears alerts and opens a side-menu item. Carregada waits for a page to stop being busy, and
 * Procedimentos builds on it to return the view model.
 */
using System.IO;
using System.Linq;
using System.Text;
using Android.StandIn;
using S4EMobile.Associado.Pages;
using S4EMobile.Associado.ViewModels;
using Torvorix.Forms.Pages;
using Torvorix.Forms.ViewModels;
using Xamarin.Essentials;
using Xunit;

namespace Torvorix.Tests
{
    public class ProcedimentoImpostoTests : TesteApp
    {
        // The prompts after login come from requests still in flight when Entrar closes popups; these jobs don't need them.
        public ProcedimentoImpostoTests()
        {
            Servidor.Memoria.configuracao["ExibeAvaliacaoApp"] = false;
            Servidor.Memoria.configuracao["ExigeAtualizacaoContatosAppAssociado"] = false;
        }

        private void AbrirMenu(string item)
        {
            Aguardar();
            // Alerts are cleared before the item is opened, so earlier ones do not count for the
            // checks that follow.
            Aparelho.Executar(() => Aparelho.Alertas.Clear());
            Aparelho.Aba("Menu");
            Aparelho.Selecionar(item);
            Aguardar();
        }

        // The pages show their busy indicator while they load.
        private T Carregada<T>() where T : Xamarin.Forms.Page
        {
            var pagina = Tela<T>();
            // Waiting for IsBusy to fall means the collections are read once loading has ended.
            Aparelho.Esperar(() => !pagina.IsBusy, oQue: typeof(T).Name + " carregada");
            Aguardar();
            return pagina;
        }

        private ProcedimentoViewModel Procedimentos()
        {
            var pagina = Carregada<PagProcedimentos>();
            return Na(() => (ProcedimentoViewModel)pagina.BindingContext);
        }

        private void TocarRealizados()
        {
            Aparelho.Tocar("Realizados");
            // Waits for the page to be idle again after the tab switch before the next step.
            Procedimentos();
        }

        /// <summary>
        /// Latin-1 maps each byte to one character, so the text inside the PDF can be searched as a
        /// plain string.
        /// </summary>
        private static string Texto(string arquivo) => Encoding.Latin1.GetString(File.ReadAllBytes(arquivo));

        [Fact]
        public void ProcedimentosMostraPendentesERealizadosDoServidor()
        {
            Entrar();
            AbrirMenu("Procedimentos");
            var vm = Procedimentos();

            Assert.True(Na(() => vm.IsProcedimentosPendentesVisible && vm.IsProcedimentosRealizadosVisible));
            Assert.False(Na(() => vm.IsProcedimentosEmAnaliseVisible));
            // Codes are sorted before the comparison, so the order in the app does not matter.
            Assert.Equal(new[] { "1004", "1005" }, Na(() => vm.ProcedimentosPendentesCollection.Select(u => u.codigoConsulta).OrderBy(c => c).ToArray()));
            Assert.Equal(new[] { "1001", "1002", "1003" }, Na(() => vm.ProcedimentosRealizadosCollection.Select(u => u.codigoConsulta).OrderBy(c => c).ToArray()));
        }

        [Fact]
        public void AvaliarProcedimentoRealizadoGuardaNotaNoServidor()
        {
            Entrar();
            AbrirMenu("Procedimentos");
            Procedimentos();

            TocarRealizados();
            // GTO 12388 is the realised item with code 1003, and its rating is stored under that
            // numeric id.
            Aparelho.Selecionar("GTO 12388");
            Tela<PagAvaliacao>();
            Assert.NotEmpty(Aparelho.Encontrar("Restauração em resina (1 face)"));
            Aparelho.Tocar("btnNota4");
            Aparelho.Digitar("txtComentario", "Ótimo atendimento");
            Aparelho.Tocar("Enviar");
            EsperarAlerta("Obrigado pela sua avaliação");
            Tela<PagProcedimentos>();

            var avaliacao = Assert.Single(Servidor.Memoria.avaliacoesProcedimento);
            Assert.Equal((1003, 4, "Ótimo atendimento"), (avaliacao.idProcedimento, avaliacao.nota, avaliacao.comentario));

            // The row's own button opens the rating of that row's procedure.
            var vm = Procedimentos();
            var servico = Na(() => vm.ProcedimentosRealizadosCollection[0].Servico.Nome);
            // Index 0 taps the first row's button, and that row's service name must then appear on
            // the rating page.
            Aparelho.Tocar("Clique aqui para validar e avaliar esse atendimento", 0);
            Tela<PagAvaliacao>();
            Assert.NotEmpty(Aparelho.Encontrar(servico));
        }

        [Fact]
        public void ImpostoDeRendaAbreODemonstrativoDoAnoESalvaNoAparelho()
        {
            Entrar();
            AbrirMenu("Imposto de Renda");
            Carregada<PagImposto>();

            Aparelho.Selecionar("2026");
            var detalhe = Carregada<PagImpostoDetalhe>();
            var mostrado = Na(() => ((ImpostoDetalhadoViewModel)detalhe.BindingContext).PdfWebView.Uri);
            // The statement shown in the web view is a file under Download in the device storage.
            Assert.StartsWith(Path.Combine(DeviceState.Storage, "Download"), mostrado);
            Assert.Contains("Total pago no ano: R$ 754,38", Texto(mostrado));

            Aparelho.Tocar("Salvar");
            EsperarAlerta("Demonstrativo salvo em");
            // Saving writes a file whose name is built from the year.
            var salvo = Path.Combine(DeviceState.Storage, "Download", "Demonstrativo_IR_2026.pdf");
            Assert.Contains("Ano-calendário: 2026", Texto(salvo));
            Assert.Contains("Total pago no ano: R$ 754,38", Texto(salvo));
        }
    

        [Fact]
        public void ListasVaziasErrosEItemInvalidoAvisamEVoltam()
        {
            // A list the configuration hides stays hidden; an item without a numeric code cannot be rated.
            Servidor.Memoria.configuracao["ExibeProcedimentosPendentes"] = false;
            Entrar();
            var maria = Servidor.Memoria.beneficiarios.First(b => b.id == 1);
            // The code is changed after Entrar, so the procedures page loads it. Opening an item
            // whose code is not numeric must fail with an alert.
            maria.procedimentos.First(x => x.codigoConsulta == "1003").codigoConsulta = "A-17";
            AbrirMenu("Procedimentos");
            var vm = Procedimentos();
            Assert.False(Na(() => vm.IsProcedimentosPendentesVisible));
            Assert.True(Na(() => vm.IsProcedimentosRealizadosVisible));
            TocarRealizados();
            Aparelho.Selecionar("GTO 12388");
            EsperarAlerta("Erro ao tentar abrir o procedimento");
            Aparelho.Voltar();
            Tela<Torvorix.Forms.Pages.PagMenuPrincipal>();

            // An empty list gives the no-data alert and a null list gives Erro interno; in both
            // cases the user stays on the main menu.
            maria.procedimentos = new System.Collections.Generic.List<AssociadoServer.ProcedimentoDado>();
            AbrirMenu("Procedimentos");
            EsperarAlerta("Nenhuma informação para listagem.");
            Tela<Torvorix.Forms.Pages.PagMenuPrincipal>();

            maria.procedimentos = null;
            AbrirMenu("Procedimentos");
            EsperarAlerta("Erro interno");
            Tela<Torvorix.Forms.Pages.PagMenuPrincipal>();

            // A phone that cannot store the statement says so; a member with no paid invoice has no year.
            AbrirMenu("Imposto de Renda");
            Carregada<PagImposto>();
            Directory.CreateDirectory(DeviceState.Storage);
            // A plain file named Download, where the folder should be, stops the statement from
            // being written.
            File.WriteAllText(Path.Combine(DeviceState.Storage, "Download"), "");
            Aparelho.Selecionar("2026");
            Tela<PagImpostoDetalhe>();
            EsperarAlerta("não foi possivel encontrar o arquivo");
            // The first Voltar leaves the detail page and the second leaves the year list.
            Aparelho.Voltar();
            Aparelho.Voltar();
            Tela<Torvorix.Forms.Pages.PagMenuPrincipal>();

            // With every invoice unpaid there is no year to list.
            maria.faturas.ForEach(f => f.paga = false);
            AbrirMenu("Imposto de Renda");
            EsperarAlerta("Nenhuma informação para listagem.");
            Tela<Torvorix.Forms.Pages.PagMenuPrincipal>();
        }
    }
}
