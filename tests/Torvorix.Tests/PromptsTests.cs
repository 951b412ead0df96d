/*
 * Tests the popups that can follow login: the contacts update and the app rating. Logar signs in
 * from the login page. EsperarPopups waits until the popup stack holds exactly the given types in
 * order. AoEntrarEAoReabrir checks that stack after a fresh sign-in and again after a restart with
 * the saved session. The rules tests change the server configuration between calls, so each case
 * depends on the settings left by the one before it.
 */
using System;
using System.Linq;
using Android.StandIn;
using AssociadoServer;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using S4EMobile.Associado.Pages;
using S4EMobile.Planos.Associado;
using Torvorix.Forms.Pages;
using Xunit;

namespace Torvorix.Tests
{
    public class PromptsTests : TesteApp
    {
        private const string CpfJoao = "707.415.382-61";

        [Fact]
        public void PrimeiroAcessoPedeContatosEOServidorGuarda()
        {
            Servidor.Memoria.configuracao["ExibeAvaliacaoApp"] = false;
            Logar(CpfJoao, "1357");
            EsperarPopups(typeof(PagAtualizarContato));

            // A number too short is rejected, and the contacts popup stays as the only one on the
            // stack.
            Aparelho.Digitar("Celular com DDD", "(21) 1234");
            Aparelho.Tocar("Salvar");
            EsperarAlerta("Número de celular inválido");
            Assert.Equal(new[] { typeof(PagAtualizarContato) }, Popups());

            Aparelho.Digitar("Celular com DDD", "(21) 98888-7777");
            Aparelho.Digitar("E-mail", "joao.novo@example.com");
            Aparelho.Tocar("Salvar");
            EsperarAlerta("Contatos atualizados com sucesso.");
            Assert.Empty(Popups());
            // The server holds both new contacts for beneficiary 4.
            var joao = Servidor.Memoria.beneficiarios.Single(b => b.id == 4);
            Assert.Contains(joao.contatos, c => c.valor == "(21) 98888-7777");
            Assert.Contains(joao.contatos, c => c.valor == "joao.novo@example.com");

            // After a successful update, a restart does not ask again.
            AbrirApp();
            Tela<PagMenuPrincipal>();
            Aguardar();
            Assert.Empty(Popups());
        }

        [Fact]
        public void AvaliacaoEnviadaNaoEPedidaDeNovo()
        {
            Logar(CpfMaria, "1234");
            EsperarPopups(typeof(PagAvaliacaoApp));
            Assert.Contains("Avalie o aplicativo", Na(Aparelho.TextosNaTela));

            Aparelho.Tocar("4");
            Aparelho.Digitar("Comentário (opcional)", "Muito bom");
            Aparelho.Tocar("Enviar");
            EsperarAlerta("Obrigado pela sua avaliação!");
            Assert.Empty(Popups());
            var avaliacao = Servidor.Memoria.avaliacoesApp.Single();
            // The rating is saved under beneficiary 1 with the chosen score and comment.
            Assert.Equal((1, 4, "Muito bom"), (avaliacao.beneficiarioId, avaliacao.nota, avaliacao.comentario));

            AbrirApp();
            Tela<PagMenuPrincipal>();
            Aguardar();
            Assert.Empty(Popups());
            // Neither a restart nor signing out and in again brings the prompt back.
            Sair();
            Logar(CpfMaria, "1234");
            Assert.Empty(Popups());
        }

        [Fact]
        public void PedidoDeContatosSegueAsRegras()
        {
            var config = Servidor.Memoria.configuracao;
            config["ExibeAvaliacaoApp"] = false;
            config["ExigeAtualizacaoContatosAppAssociado"] = false;
            // With the requirement off, no popup comes for this member.
            AoEntrarEAoReabrir(CpfJoao, "1357");

            config["ExigeAtualizacaoContatosAppAssociado"] = true;
            // Titular only: one member is not asked, while the CpfJoao member is.
            config["AtualizacaoContatosApenasTitular"] = true;
            AoEntrarEAoReabrir("418.371.956-92", "4321");
            AoEntrarEAoReabrir(CpfJoao, "1357", typeof(PagAtualizarContato));

            config["AtualizacaoContatosApenasTitular"] = false;
            // With a 30-day interval one member is asked and another is not; with 0 days the
            // member asked before is not asked.
            config["DiasIntervaloAtualizacaoContatos"] = 30;
            AoEntrarEAoReabrir("529.982.247-25", "2468", typeof(PagAtualizarContato));
            AoEntrarEAoReabrir(CpfMaria, "1234");
            config["DiasIntervaloAtualizacaoContatos"] = 0;
            AoEntrarEAoReabrir("529.982.247-25", "2468");

            // The app is signed out and restarted before the popup type is swapped, and abrir set
            // to false skips another AbrirApp after the swap, so the login that follows shows the
            // replaced type.
            Na(() => BaseApp.usuarioLogado = null);
            AbrirApp();
            Na(() => BaseApp.configuracoes.pagAtualizarContato = typeof(ContatoDoOperador));
            Logar(CpfJoao, "1357", false);
            EsperarPopups(typeof(ContatoDoOperador));
        }

        [Fact]
        public void PedidoDeAvaliacaoSegueAsRegras()
        {
            var config = Servidor.Memoria.configuracao;
            config["ExibeAvaliacaoApp"] = false;
            AoEntrarEAoReabrir(CpfMaria, "1234");

            config["ExibeAvaliacaoApp"] = true;
            // With a null month count the prompt comes while no rating exists, and a rating two
            // months old stops it.
            config["QtdMesesEnvioAvaliacaoApp"] = null;
            AoEntrarEAoReabrir(CpfMaria, "1234", typeof(PagAvaliacaoApp));
            Servidor.Memoria.avaliacoesApp.Add(new AvaliacaoAppDado { beneficiarioId = 1, data = DateTime.Now.AddMonths(-2), nota = 3 });
            AoEntrarEAoReabrir(CpfMaria, "1234");

            // Six months: the rating from two months ago still holds. One month: it is old enough
            // to ask again, and the repeat wording appears.
            config["QtdMesesEnvioAvaliacaoApp"] = 6;
            AoEntrarEAoReabrir(CpfMaria, "1234");
            config["QtdMesesEnvioAvaliacaoApp"] = 1;
            AoEntrarEAoReabrir(CpfMaria, "1234", typeof(PagAvaliacaoApp));
            Assert.Contains("Avalie novamente o aplicativo", Na(Aparelho.TextosNaTela));
        }

        /// <summary>Signs in from a signed-out phone, then starts the app again with the saved session: both show these prompts.</summary>
        private void AoEntrarEAoReabrir(string cpf, string senha, params Type[] esperados)
        {
            Na(() => BaseApp.usuarioLogado = null);
            Logar(cpf, senha);
            EsperarPopups(esperados);
            AbrirApp();
            Tela<PagMenuPrincipal>();
            EsperarPopups(esperados);
        }

        private void EsperarPopups(params Type[] esperados)
        {
            // SequenceEqual needs the same types in the same order, so calling with no arguments
            // waits for an empty stack.
            Aparelho.Esperar(() => PopupNavigation.Instance.PopupStack.Select(p => p.GetType()).SequenceEqual(esperados), oQue: string.Join(", ", esperados.Select(t => t.Name)));
            Aguardar();
            // The stack is checked again after Aguardar, so a popup that arrives late fails the
            // test.
            Assert.Equal(esperados, Popups());
        }

        private void Logar(string cpf, string senha, bool abrir = true)
        {
            if (abrir)
                AbrirApp();
            Tela<PagLogin>();
            Aparelho.Digitar("txtLogin", cpf);
            Aparelho.Digitar("txtSenha", senha);
            Aparelho.Tocar("ACESSAR");
            Tela<PagMenuPrincipal>();
            Aguardar();
        }

        private void Sair()
        {
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Sair");
            Tela<PagLogin>();
        }

        /// <summary>
        /// An empty PopupPage subclass. The stack check can only see it if the type set in the
        /// configuration is the one pushed.
        /// </summary>
        private class ContatoDoOperador : PopupPage
        {
        }

        private Type[] Popups() => Na(() => PopupNavigation.Instance.PopupStack.Select(p => p.GetType()).ToArray());
    }
}
