/*
 * Tests the invoice list and the payment flows against the server's in-memory data. It covers
 * colours, statuses and buttons per invoice, and copying and sending the payable line by e-mail
 * and SMS. It also covers paying an overdue invoice with a stored card, adding a new card the
 * gateway refuses, and the rules for which invoices offer card, SMS and e-mail. The constructor
 * sets the due dates of invoices 7 and 8 relative to today, so the overdue and future cases hold
 * on any run date. Tests change the same server records before Entrar and read them back
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using AssociadoServer;
using S4EMobile.Associado.Pages;
using Torvorix.Forms.Model;
using Torvorix.Forms.Pages;
using Xamarin.Essentials;
using Xunit;

namespace Torvorix.Tests
{
    public class PagamentoTests : TesteApp
    {
        public PagamentoTests()
        {
            // Invoice 7 overdue by five days, invoice 8 due in twenty, whatever today is.
            Fatura(7).vencimento = DateTime.Today.AddDays(-5).ToString("dd/MM/yyyy");
            Fatura(8).vencimento = DateTime.Today.AddDays(20).ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// This is the live list of the CpfMaria beneficiary's invoices on the server. Edits here,
        /// Clear included, are what the app loads next time.
        /// </summary>
        private List<FaturaDado> Faturas => Servidor.Memoria.beneficiarios.First(b => b.cpf == CpfMaria).faturas;

        private FaturaDado Fatura(int id) => Faturas.First(f => f.id == id);

        /// <summary>
        /// Opens the page from the home tile, waits for it and returns a copy of the view model's
        /// list, or null if the list has not been set.
        /// </summary>
        private List<Pagamento> AbrirPagamentos()
        {
            Aparelho.Tocar("Pagamento");
            var pagina = Tela<PagPagamento>();
            Aguardar();
            return Na(() => pagina.pagamentoViewModel.Pagamentos?.ToList());
        }

        /// <summary>Opens the invoice's card (its header shows the month and due date).</summary>
        private void Expandir(Pagamento fatura)
        {
            Aparelho.Tocar(fatura.DataExtenso);
        }

        [Fact]
        public void PagamentosListaAsFaturasComCoresEBotoes()
        {
            Entrar();
            var faturas = AbrirPagamentos();

            // Invoices are listed newest first, by code from 8 down to 1.
            Assert.Equal(new[] { 8, 7, 6, 5, 4, 3, 2, 1 }, faturas.Select(f => f.CodigoFatura));
            // Index 0 is invoice 8, due in 20 days; index 1 is invoice 7, 5 days overdue; index 3
            // is invoice 5, already paid.
            var (futura, vencida, paga) = (faturas[0], faturas[1], faturas[3]);
            // The amounts carry a leading space. Colour, status and icon are what set the future,
            // overdue and paid invoices apart.
            Assert.Equal((" R$ 180,40", "#008A25", "Em aberto"), (futura.Valor, futura.Color, futura.StatusParcela));
            Assert.Equal(("#FF0000", "Em aberto", "ic_interrogacaoVermelho"), (vencida.Color, vencida.StatusParcela, vencida.Informacao));
            Assert.Equal((" R$ 189,90", "#000000", "Pago"), (paga.Valor, paga.Color, paga.StatusParcela));

            Expandir(futura);
            Assert.Single(Aparelho.Encontrar("Copiar código de barras"));
            Assert.Single(Aparelho.Encontrar("Enviar código de barras por SMS"));
            Assert.Single(Aparelho.Encontrar("Enviar código de barras por e-mail"));
            // Pagar agora is absent on the future invoice and appears once the overdue one is
            // expanded.
            Assert.Empty(Aparelho.Encontrar("Pagar agora"));
            Expandir(vencida);
            Assert.Single(Aparelho.Encontrar("Pagar agora"));
        }

        [Fact]
        public void LinhaDigitavelVaiParaAreaDeTransferenciaEmailESms()
        {
            Entrar();
            Expandir(AbrirPagamentos()[1]);

            Aparelho.Tocar("Copiar código de barras");
            EsperarAlerta("✔ Código copiado");
            // The clipboard is read back directly and must hold exactly 47 digits with no
            // separators.
            string linha = Clipboard.GetTextAsync().Result;
            Assert.Matches("^[0-9]{47}$", linha);

            Aparelho.Tocar("Enviar código de barras por e-mail");
            EsperarAlerta("Linha digitável enviada para m***@example.com.");
            Aparelho.Tocar("Enviar código de barras por SMS");
            EsperarAlerta("SMS enviado com sucesso");
            Aguardar();
            string vencimento = Fatura(7).vencimento;
            // The server outbox keeps the messages in send order. The last two name the contact
            // and the due date in the dd/MM/yyyy form the constructor wrote.
            Assert.Equal(new[]
            {
                "E-mail para maria.santos@example.com: Linha digitável da fatura com vencimento em " + vencimento + ": " + linha,
                "SMS para (11) 98765-4321: Código de barras da fatura com vencimento em " + vencimento + ": " + linha
            }, Servidor.CaixaDeSaida.TakeLast(2));
        }

        /// <summary>
        /// Opens invoice 7, goes to the card payment page and taps Pagar. The caller waits for the
        /// confirmation and result alerts, which depend on the gateway setting.
        /// </summary>
        private Pagamento PagarAFaturaVencida()
        {
            var vencida = AbrirPagamentos()[1];
            Expandir(vencida);
            Aparelho.Tocar("Pagar agora");
            Tela<PagPagamentoCartao>();
            Aguardar();
            Aparelho.Tocar("Pagar");
            return vencida;
        }

        [Fact]
        public void PagamentoComCartaoAprovadoQuitaAFatura()
        {
            // GatewayAprova makes the charge succeed; the test with the refused card leaves it
            // unset.
            Servidor.GatewayAprova = true;
            // A day of 25 cannot be read as a month, so under en-US a parse that swaps day and
            // month would fail on this date.
            Fatura(8).vencimento = "25/01/" + (DateTime.Today.Year + 1);
            Entrar();

            // On a phone set to English (dot decimals, month first) the list still reads the due dates (the
            // 25th too) and the card is charged the invoice's amount.
            Pagamento vencida = null;
            ComCultura("en-US", () =>
            {
                vencida = PagarAFaturaVencida();
                EsperarAlerta("com o cartão VISA **** **** **** 1111?");
                EsperarAlerta("Pagamento efetuado com sucesso.");
                Tela<PagMenuPrincipal>();
            });
            Assert.True(Fatura(7).paga);
            // The amount charged, once formatted by Datas.Reais and given the same leading space,
            // must equal the value the list showed.
            Assert.Equal(vencida.Valor, " " + Datas.Reais(Fatura(7).valorPago));

            // A fresh load now shows invoice 7 as paid.
            Assert.Equal("Pago", AbrirPagamentos()[1].StatusParcela);
        }

        [Fact]
        public void PagamentoComCartaoNovoRecusadoPeloGateway()
        {
            Entrar();
            Expandir(AbrirPagamentos()[1]);
            Aparelho.Tocar("Pagar agora");
            Tela<PagPagamentoCartao>();
            Aguardar();
            Aparelho.Tocar("Adicionar Cartão");
            Tela<PagCadastroCartao>();
            Aparelho.Digitar("txtNumero", "5555 4444 3333 2222");
            Aparelho.Digitar("txtNome", "Maria S Santos");
            // An expiry three years ahead, written as MM/yy, keeps the card valid on any run date.
            Aparelho.Digitar("txtValidade", DateTime.Today.AddYears(3).ToString("MM/yy"));
            Aparelho.Digitar("txtCodigo", "123");
            Aparelho.Tocar("Salvar");
            Tela<PagPagamentoCartao>();
            Aguardar();
            var salvo = Servidor.Memoria.beneficiarios.First(b => b.cpf == CpfMaria).cartoes.Last();
            // The server keeps the card's brand and a masked number showing only the last four
            // digits.
            Assert.Equal(("MASTERCARD", "**** **** **** 2222"), (salvo.Bandeira, salvo.NumeroOfuscado));

            // Index 1 picks the second Pagar button, the new card's; the confirmation naming
            // MASTERCARD shows which card was used.
            Aparelho.Tocar("Pagar", 1);
            EsperarAlerta("com o cartão MASTERCARD **** **** **** 2222?");
            EsperarAlerta("Erro ao processar o pagamento.");
            Aguardar();
            Assert.IsType<PagPagamentoCartao>(Na(Aparelho.PaginaAtual));
            // The refusal leaves the user on the card page and the invoice unpaid.
            Assert.False(Fatura(7).paga);

            // Index 0 deletes the first card in the list, and the server is left with only the new
            // one.
            Aparelho.Tocar("Excluir", 0);
            Aguardar();
            Assert.Equal(new[] { "**** **** **** 2222" }, Servidor.Memoria.beneficiarios.First(b => b.cpf == CpfMaria).cartoes.Select(c => c.NumeroOfuscado));
        }

        [Fact]
        public void RegrasDaListaBotaoDeCartaoSmsEmailEListaVazia()
        {
            // Open and overdue too: 6 by automatic debit, 5 by card; 4 is a boleto not yet due.
            Fatura(6).tipoPagamento = "DEBITO AUTOMATICO";
            Fatura(5).tipoPagamento = "CARTAO";
            foreach (var f in new[] { 6, 5 })
                (Fatura(f).paga, Fatura(f).vencimento) = (false, DateTime.Today.AddDays(-40).ToString("dd/MM/yyyy"));
            Fatura(4).vencimento = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy");
            Entrar();

            var faturas = AbrirPagamentos().ToDictionary(f => f.CodigoFatura);
            // An overdue automatic-debit invoice offers the card only. An overdue card invoice
            // offers nothing. A boleto not yet due offers SMS and e-mail but no card.
            Assert.Equal((true, false, false), (faturas[6].PagamentoCartao, faturas[6].IsSMS, faturas[6].IsEmail));
            Assert.Equal((false, false, false), (faturas[5].PagamentoCartao, faturas[5].IsSMS, faturas[5].IsEmail));
            Assert.Equal((false, true, true), (faturas[4].PagamentoCartao, faturas[4].IsSMS, faturas[4].IsEmail));
            Assert.True(faturas[7].PagamentoCartao);

            // Without ExibeCartao in the configuration no invoice offers the card.
            Servidor.Memoria.configuracao["ExibeCartao"] = false;
            // The app is restarted so it reads the changed configuration; the saved session lands
            // on the menu.
            AbrirApp();
            Tela<PagMenuPrincipal>();
            FecharPopups();
            Assert.DoesNotContain(AbrirPagamentos(), f => f.PagamentoCartao);

            // With the server list emptied, the next opening alerts and stays on the menu instead
            // of showing the page.
            Faturas.Clear();
            Aparelho.Voltar();
            Tela<PagMenuPrincipal>();
            Aparelho.Tocar("Pagamento");
            EsperarAlerta("Nenhuma informação para listagem");
            Tela<PagMenuPrincipal>();
        }
    }
}
