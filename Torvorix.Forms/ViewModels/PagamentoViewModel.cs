/*
 * Loads the member's invoices into a bindable list of payment rows and handles the typeable-line
 * actions for one invoice. OnCarregarItens fetches invoices through APIFaturas and maps each one
 * into a Pagamento, deriving its color, status and which actions are offered.
 * OnCarregarLinhaDigitavel fetches the typeable line for an invoice, stores it with its due date,
 * and then copies, emails or texts it depending on its flags. The email path reads the vencimento
 * field and LinhaDigitavel that this call sets, so it relies on OnCarregarLinhaDigitavel having
 * run first. Failures are reported through an alert on the inherited pagina.
 */
using Torvorix.Forms.Model;
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using static S4EMobile.Planos.Associado.BaseApp;

namespace Torvorix.Forms.ViewModels
{
    public class PagamentoViewModel : FaturasViewModel
    {
        /// <summary>
        /// Backing store for Pagamentos; each load replaces it with a new collection instead of
        /// clearing it.
        /// </summary>
        ObservableCollection<Pagamento> pagamentos { get; set; }
        /// <summary>
        /// Due date of the last invoice whose typeable line was fetched; OnCarregarLinhaDigitavel
        /// sets it and OnEnviarEmailLinhaDigitavel reads it.
        /// </summary>
        private string vencimento;
        private string linhaDigitavel;
        public string LinhaDigitavel
        {
            get { return linhaDigitavel; }
            set
            {
                linhaDigitavel = value;
                OnPropertyChanged("LinhaDigitavel");
            }
        }

        public ObservableCollection<Pagamento> Pagamentos
        {
            get { return pagamentos; }
            set
            {
                pagamentos = value;
                OnPropertyChanged("Pagamentos");
            }
        }
        public PagamentoViewModel() : base()
        {
        }
        public PagamentoViewModel(ContentPage pagina) : base(pagina)
        {
        }
        /// <summary>
        /// Because this override is async void, callers cannot await it and errors reach the user
        /// only through the catch alert. The processing box shown first is hidden in finally on
        /// every path, including the no-data pop.
        /// </summary>
        public override async void OnCarregarItens()
        {
            try
            {
                ExibirCaixaProcessamento();
                APIFaturas apiFatura = new APIFaturas();
                List<Fatura> lista = await apiFatura.recuperar();
                // A null result and an empty result are handled the same way: alert, then leave
                // the page, and Pagamentos keeps whatever it held before.
                if (lista != null && lista.Count > 0)
                {
                    // The new collection is bound before it is filled, so if a row throws midway,
                    // the rows added so far stay bound while the catch alerts and pops the page.
                    Pagamentos = new ObservableCollection<Pagamento>();
                    foreach (Fatura item in lista)
                    {
                        // Valor keeps the text after the last colon in valores, so "Total: 10,00"
                        // gives " 10,00". The card option needs ExibeCartao, a boleto or debit
                        // payment type, and a due date already past; that date must parse as a
                        // pt-BR date or the whole load fails.
                        Pagamentos.Add(new Pagamento
                        {
                            Valor = item.valores.Split(':').LastOrDefault(),
                            Vencimento = item.vencimento,
                            CodigoFatura = item.id,
                            IsBoleto = item.IsBoleto,
                            PagamentoCartao = S4EMobile.Planos.Associado.BaseApp.configuracoes.ConfigApp.ExibeCartao &&
                            ((item.IsBoleto || item.tipoPagamento.ToUpper().Contains("DEBITO")) && (DateTime.Parse(item.vencimento, new CultureInfo("pt-BR")) < DateTime.Now)),
                            Color = VerificaCor(item.valores),
                            StatusParcela = item.tipoRecebimento.Contains("ABERTO") ? "Em aberto" : "Pago",
                            Informacao = VerificaCor(item.valores).Equals("#FF0000") ? "ic_interrogacaoVermelho" : "ic_interrogacaoVerde",
                            ValorFormatado = item.ValorFormatado,
                            IsSMS = item.IsBoleto && !string.IsNullOrEmpty(S4EMobile.Planos.Associado.BaseApp.Telefone),
                            IsEmail = item.IsBoleto && !string.IsNullOrEmpty(S4EMobile.Planos.Associado.BaseApp.Email),
                            Telefone = S4EMobile.Planos.Associado.BaseApp.Telefone,
                            Email = S4EMobile.Planos.Associado.BaseApp.Email
                        });
                    }
                }
                else
                {
                    await pagina.DisplayAlert("", "Nenhuma informação para listagem", "Ok");
                    await pagina.Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("", ex.Message, "OK");
                await pagina.Navigation.PopAsync();
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }
        /// <summary>
        /// The three flags are tested in order, so copiarCodigo wins over enviarEmail, which wins
        /// over enviaSMS. With all three false, the line is only fetched and bound to
        /// LinhaDigitavel.
        /// </summary>
        public async void OnCarregarLinhaDigitavel(int faturaId, string vencimento, bool copiarCodigo, bool enviarEmail = false, bool enviaSMS = false)
        {
            try
            {
                ExibirCaixaProcessamento();
                APIFaturas apiFatura = new APIFaturas();
                LinhaDigitavel = await apiFatura.recuperarLinhaDigitavel(faturaId, vencimento);
                // Stored because OnEnviarEmailLinhaDigitavel takes no arguments and reads this
                // field together with LinhaDigitavel.
                this.vencimento = vencimento;
                if (copiarCodigo)
                {
                    await Clipboard.SetTextAsync(LinhaDigitavel);
                    await pagina.DisplayAlert("", "✔ Código copiado", "OK");
                }
                else if (enviarEmail)
                {
                    // This call is not awaited, so the finally below can hide the processing box
                    // while the email request is still running; that method's own catch alerts on
                    // failure.
                    OnEnviarEmailLinhaDigitavel();
                }
                else if (enviaSMS)
                {
                    // The phone number comes from BaseApp rather than from the invoice. It is sent
                    // with the line just fetched and the due date the caller passed.
                    OnEnviarSmsLinhaDigitavel(S4EMobile.Planos.Associado.BaseApp.Telefone, LinhaDigitavel, vencimento);
                }
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("", ex.Message, "OK");
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }
        /// <summary>
        /// Sends the stored line and due date by email and shows the text the API returns as the
        /// alert message. If OnCarregarLinhaDigitavel has not run yet, both stored values are still
        /// null when they are sent.
        /// </summary>
        public async void OnEnviarEmailLinhaDigitavel()
        {
            try
            {
                APIFaturas apiFatura = new APIFaturas();
                string retornoEnvioEmail = await apiFatura.enviarEmailLinhaDigitavel(vencimento, LinhaDigitavel);
                await pagina.DisplayAlert("Linha Digitável", retornoEnvioEmail, "OK");
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Shows a fixed success message once the API call completes without throwing; unlike the
        /// loaders, it shows no processing box.
        /// </summary>
        public async void OnEnviarSmsLinhaDigitavel(string telefone, string linhaDigitavel, string dataVencimento)
        {
            try
            {
                APIFaturas apiFatura = new APIFaturas();
                await apiFatura.enviarSmsCodigoDeBarras(telefone, linhaDigitavel, dataVencimento);
                await pagina.DisplayAlert("", "SMS enviado com sucesso", "OK");

            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Maps markers in an invoice's valores text to a hex color, with green as the default. The
        /// checks run in sequence and a later match overwrites an earlier one, so (+) beats (-),
        /// which beats (=). For example, a text holding both (=) and (+) gives #FF0000, which
        /// OnCarregarItens turns into the red question-mark icon.
        /// </summary>
        private string VerificaCor(string valor)
        {
            string color = "#008000";
            if (valor.Contains("(=)"))
                color = "#000000";

            if (valor.Contains("(-)"))
                color = "#008A25";

            if (valor.Contains("(+)"))
                color = "#FF0000";

            return color;
        }

    }
}
