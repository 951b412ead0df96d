/*
 * Covers the discount-network list and the support-ticket flows: listing, filtering, opening,
 * replying with an attachment, creating a ticket, and the form checks. The helpers wait for each
 * view model to finish loading before the test reads it. Arquivo and Anexar put a file on the
 * simulated device and answer the attachment menu, and Enviar clears earlier alerts before tapping
 * send. Results are checked both on screen and in Servidor.Memoria, which also shows that rejected
 * forms sent nothing.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Torvorix.Forms.Pages;
using Torvorix.Forms.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Torvorix.Tests
{
    public class ChamadosTests : TesteApp
    {
        // The prompts after login come from requests still in flight when Entrar closes popups; these jobs don't need them.
        public ChamadosTests()
        {
            Servidor.Memoria.configuracao["ExibeAvaliacaoApp"] = false;
            Servidor.Memoria.configuracao["ExigeAtualizacaoContatosAppAssociado"] = false;
        }

        /// <summary>
        /// Waits both before and after switching to the Menu tab and picking the entry, so the page
        /// the entry opens is on top when the caller looks for it.
        /// </summary>
        private void AbrirMenu(string item)
        {
            Aguardar();
            Aparelho.Aba("Menu");
            Aparelho.Selecionar(item);
            Aguardar();
        }

        /// <summary>
        /// Waits until the ticket list has items and no refresh is running. Called again after a
        /// pull-to-refresh, it returns the reloaded list.
        /// </summary>
        private ChamadosViewModel Chamados()
        {
            var vm = Na(() => (ChamadosViewModel)Tela<PagFaleConosco>().BindingContext);
            Aparelho.Esperar(() => vm.Itens != null && !vm.AtualizandoItens, oQue: "os chamados");
            Aguardar();
            return vm;
        }

        private string[] Protocolos(ChamadosViewModel vm) => Na(() => vm.Itens.Select(c => c.protocolo).ToArray());

        /// <summary>
        /// Applies the same wait to the open ticket's messages before returning its view model.
        /// </summary>
        private ChamadoViewModel Chamado()
        {
            var vm = Na(() => (ChamadoViewModel)Tela<PagChamado>().BindingContext);
            Aparelho.Esperar(() => vm.Mensagens != null && !vm.AtualizandoMensagens, oQue: "as mensagens");
            Aguardar();
            return vm;
        }

        /// <summary>
        /// Writes a file that starts with a PDF header, then sets its length to tamanho. For
        /// example, 25 * 1024 * 1024 + 1 gives 26214401 bytes, one byte over 25 MB. A tamanho below
        /// the header's nine bytes cuts the header short.
        /// </summary>
        private string Arquivo(string nome, long tamanho = 300)
        {
            Directory.CreateDirectory(DeviceState.Storage);
            var caminho = Path.Combine(DeviceState.Storage, nome);
            using (var arquivo = File.Create(caminho))
            {
                arquivo.Write(System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n"));
                arquivo.SetLength(tamanho);
            }
            return caminho;
        }

        /// <summary>
        /// The menu answer must be queued before the tap, because tapping Anexo opens the choice
        /// that the queued Documentos entry answers, and the picker then returns PickedFile.
        /// </summary>
        private void Anexar(string caminho)
        {
            DeviceState.PickedFile = caminho;
            Aparelho.RespostasMenu.Enqueue("📁 Documentos");
            Aparelho.Tocar("Anexo");
            Aguardar();
        }

        /// <summary>
        /// Clearing the recorded alerts first keeps EsperarAlerta from matching an earlier alert
        /// with the same text, as when the empty-message warning appears twice in one test.
        /// </summary>
        private void Enviar(string alerta)
        {
            Aparelho.Executar(() => Aparelho.Alertas.Clear());
            Aparelho.Tocar("Enviar");
            EsperarAlerta(alerta);
        }

        [Fact]
        public void RedeDeDescontosListaOsConveniosComImagem()
        {
            Entrar();
            AbrirMenu("Rede de descontos");
            var pagina = Tela<PagBeneficios>();
            Aparelho.Esperar(() => !pagina.IsBusy, oQue: "os convênios");

            var convenios = Na(() => ((ConvenioViewModel)pagina.BindingContext).Convenio.Select(c => (c.Titulo, c.DescricaoConvenio, c.ImageBase64)).ToList());
            // Title, description and image are compared pair by pair, in the server's order.
            Assert.Equal(Servidor.Memoria.convenios.Select(c => (c.titulo, c.descricao, c.imagem)), convenios);

            // While an image is on its way (held here), the screen still answers.
            var pedida = new ManualResetEventSlim();
            var solta = new ManualResetEventSlim();
            // On the first RecuperarImagem request, the server thread signals pedida and then
            // blocks until solta is set.
            Servidor.AoReceber = rota => { if (rota.EndsWith("RecuperarImagem")) { pedida.Set(); solta.Wait(); } };
            Aparelho.Voltar();
            Aparelho.Selecionar("Rede de descontos");
            // Allows up to 15 seconds for the image request to arrive, then 3 seconds for a
            // trivial call run from another thread to return. A blocked screen makes responde
            // false.
            Assert.True(pedida.Wait(15000));
            var responde = Task.Run(() => Na(() => true)).Wait(3000);
            // The hook is cleared before the release so later requests pass through. The release
            // comes before the assert so that a failure does not leave the server thread blocked.
            Servidor.AoReceber = null;
            solta.Set();
            Assert.True(responde, "a tela parou enquanto as imagens chegavam");
            Tela<PagBeneficios>();
        }

        [Fact]
        public void ChamadosListaFiltraEAbreComMensagens()
        {
            Entrar();
            AbrirMenu("Fale conosco (CRM)");
            var lista = Chamados();
            // The list is expected newest protocol first.
            Assert.Equal(new[] { "2026000002", "2026000001" }, Protocolos(lista));

            // Queues two answers for the prompts that Busca raises: the field to filter on, then
            // its value. The test then waits for the list to shrink to one ticket.
            Aparelho.RespostasMenu.Enqueue("Situação");
            Aparelho.RespostasMenu.Enqueue("Fechado");
            Aparelho.Tocar("Busca");
            Aparelho.Esperar(() => lista.Itens.Count == 1, oQue: "o filtro");
            Assert.Equal(new[] { "2026000001" }, Protocolos(lista));

            Aparelho.Selecionar("2026000001");
            var chamado = Chamado();
            Assert.Equal("Fechado", Na(() => chamado.Chamado.situacao));
            Assert.Contains(Na(() => chamado.Mensagens.ToList()), m => m.mensagem.StartsWith("Olá, Maria. Reenviamos o boleto"));
        }

        [Fact]
        public void RespostaComAnexoApareceNoChamadoEOServidorGuardaOArquivo()
        {
            Entrar();
            AbrirMenu("Fale conosco (CRM)");
            Chamados();
            Aparelho.Selecionar("2026000002");
            var chamado = Chamado();

            Aparelho.Tocar("Interação");
            Tela<PagNovaInteracao>();
            Aparelho.Digitar("txtMensagem", "Segue o laudo pedido.");
            Anexar(Arquivo("laudo.pdf"));
            Aparelho.Tocar("Enviar");
            Tela<PagChamado>();
            Aparelho.Esperar(() => chamado.Mensagens.Any(m => m.mensagem == "Segue o laudo pedido."), oQue: "a resposta");

            // The latest attachment on ticket 2 must be the uploaded 300-byte file. Its stored
            // name only has to end in .pdf.
            var anexo = Servidor.Memoria.chamados.First(c => c.id == 2).anexos.Last();
            Assert.EndsWith(".pdf", anexo.nome);
            Assert.Equal(300, anexo.tamanho);
        }

        [Fact]
        public void NovoChamadoComAssuntosEMensagemEhCriadoEListado()
        {
            Entrar();
            AbrirMenu("Fale conosco (CRM)");
            var lista = Chamados();

            Aparelho.Tocar("Novo");
            Tela<PagNovoChamado>();
            Aguardar();
            Aparelho.Selecionar("Cadastro");
            Aguardar();
            Aparelho.Selecionar("Atualização de dados");
            Aparelho.Digitar("txtMensagem", "Mudei de endereço.");
            Enviar("Chamado aberto com sucesso");
            Tela<PagFaleConosco>();
            // Pulls to refresh the page's only ListView, so Chamados waits for a reload that
            // includes the new ticket, which is expected first in the list.
            Aparelho.Executar(() => Aparelho.PaginaAtual().Descendants().OfType<ListView>().Single().BeginRefresh());
            lista = Chamados();

            var novo = Na(() => lista.Itens.First());
            Assert.Equal(("Cadastro", "Atualização de dados", "Aberto"), (novo.assunto, novo.assuntoDetalhado, novo.situacao));
            Assert.Equal("Mudei de endereço.", Servidor.Memoria.chamados.Last().mensagens.Single().mensagem);
        }

        [Fact]
        public void ValidacoesDeAssuntoMensagemEAnexos()
        {
            Entrar();
            AbrirMenu("Fale conosco (CRM)");
            Chamados();
            // Counted here so the last check can show that no rejected form created a ticket.
            var abertos = Servidor.Memoria.chamados.Count;

            Aparelho.Tocar("Novo");
            var novo = Tela<PagNovoChamado>();
            Aguardar();
            // Each send names the first missing field in turn: the subject, then the detailed
            // subject, then the message.
            Enviar("Selecione o assunto");
            Aparelho.Selecionar("Financeiro");
            Aguardar();
            Enviar("Selecione o assunto detalhado");
            Aparelho.Selecionar("Segunda via de boleto");
            Enviar("Por favor, digite a mensagem");

            // An .exe is refused by type and a PDF one byte over 25 MB by size. Only the small PDF
            // joins the list, shown without its extension, and the clear icon removes it again.
            Anexar(Arquivo("programa.exe"));
            EsperarAlerta("O tipo de arquivo não é permitido");
            Anexar(Arquivo("grande.pdf", 25 * 1024 * 1024 + 1));
            EsperarAlerta("O tamanho do arquivo excedeu 25MB");
            Anexar(Arquivo("boleto.pdf"));
            var vm = Na(() => (NovoChamadoViewModel)novo.BindingContext);
            Assert.Equal(new[] { "boleto" }, Na(() => vm.ArquivosCollection.Select(a => a.nomeExibido).ToArray()));
            Aparelho.Tocar("outline_clear_black_24");
            Assert.True(Na(() => vm.ArquivosCollection.Count == 0 && vm.IsNotArquivo));
            Assert.Equal(abertos, Servidor.Memoria.chamados.Count);

            Aparelho.Voltar();
            Aparelho.Selecionar("2026000002");
            Chamado();
            Aparelho.Tocar("Interação");
            Tela<PagNovaInteracao>();
            // An empty reply is refused, so ticket 2 keeps its two messages.
            Enviar("Por favor, digite a mensagem");
            Assert.Equal(2, Servidor.Memoria.chamados.First(c => c.id == 2).mensagens.Count);
        }
    }
}
