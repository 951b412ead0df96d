/*
 * Code-behind for a page that lists invoices as cards. Each card button hands its own Pagamento
 * item to a handler. The copy, e-mail and SMS handlers pass the invoice code and due date to the
 * view model's OnCarregarLinhaDigitavel. The card handler builds a Fatura and opens the card
 * payment page. The constructor links the view model back to this page through its pagina field
 * before loading the items.
 */
using Torvorix.Forms.Model;
using Torvorix.Forms.ViewModels;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Torvorix.Forms.ViewModels.PagamentoViewModel;
namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagPagamento : ContentPage
    {
        public PagamentoViewModel pagamentoViewModel { get; set; }
        public S4EMobile.Associado.ViewModels.FaturaViewModel faturaViewModel { get; set; }
        public PagPagamento()
        {
            InitializeComponent();

            // The empty title is shown on the back button of pages pushed on top of this one, such
            // as the card payment page.
            NavigationPage.SetBackButtonTitle(this, "");

            // The XAML sets the binding context to a new PagamentoViewModel, so this cast only
            // works after InitializeComponent has run.
            this.pagamentoViewModel = (PagamentoViewModel)BindingContext;
            // PagarComCartaoTapped navigates through this back-reference, so it must be set before
            // any button can be tapped.
            pagamentoViewModel.pagina = this;
            pagamentoViewModel.OnCarregarItens();
        }

        public void CopiarCodigoTapped(object sender, EventArgs args)
        {
            // CommandParameter is bound to the card's own item, so it carries that invoice's code
            // and due date.
            var pagamento = (Pagamento)((Button)sender).CommandParameter;
            // The three flags pick the action: copy, e-mail or SMS. Each handler sets exactly one
            // of them.
            pagamentoViewModel.OnCarregarLinhaDigitavel(pagamento.CodigoFatura, pagamento.Vencimento, true, false, false);
        }

        private async void PagarComCartaoTapped(object sender, EventArgs args)
        {
            var pagamento = (Pagamento)((Button)sender).CommandParameter;
 
            // Builds the Fatura from the card's text fields only, without a server call.
            var fat = new Fatura()
            {
                id = pagamento.CodigoFatura,
                vencimento = pagamento.Vencimento,
                vencimentoExtenso = DiaMesAnoExtenso(pagamento.Vencimento),
                valorFinal = pagamento.Valor,
                valorTitulo = double.Parse(pagamento.Valor.Replace("R$ ", ""), new CultureInfo("pt-BR"))
            };

            await pagamentoViewModel.pagina.Navigation.PushAsync(new PagPagamentoCartao(fat));
        }

        /// <summary>
        /// Expects day at positions 0–1, month at 3–4 and year from 6 on. A month outside 01–12
        /// leaves the month name empty.
        /// </summary>
        public string DiaMesAnoExtenso(string data)
        {
            string mes = "";
            // A string shorter than five characters makes Substring throw
            // ArgumentOutOfRangeException before the switch runs.
            switch (data.Substring(3, 2))
            {
                case "01":
                    mes = "Jan";
                    break;
                case "02":
                    mes = "Fev";
                    break;
                case "03":
                    mes = "Mar";
                    break;
                case "04":
                    mes = "Abr";
                    break;
                case "05":
                    mes = "Mai";
                    break;
                case "06":
                    mes = "Jun";
                    break;
                case "07":
                    mes = "Jul";
                    break;
                case "08":
                    mes = "Ago";
                    break;
                case "09":
                    mes = "Set";
                    break;
                case "10":
                    mes = "Out";
                    break;
                case "11":
                    mes = "Nov";
                    break;
                case "12":
                    mes = "Dez";
                    break;
            }
            // The month name is upper-cased under the current culture, and everything from
            // position 6 on is appended unchanged as the year.
            return "Vencimento " + data.Substring(0, 2) + " " + mes.ToUpper() + " " + data.Substring(6);
        }

        private void EnviarEmailTapped(object sender, EventArgs args)
        {
            var pagamento = (Pagamento)((Button)sender).CommandParameter;
            // Same lookup as the copy handler, with only the e-mail flag set.
            pagamentoViewModel.OnCarregarLinhaDigitavel(pagamento.CodigoFatura, pagamento.Vencimento, false, true, false);
        }

        private void EnviarSMSTapped(object sender, EventArgs args)
        {
            var pagamento = (Pagamento)((Button)sender).CommandParameter;
            // Same lookup again, with only the SMS flag set.
            pagamentoViewModel.OnCarregarLinhaDigitavel(pagamento.CodigoFatura, pagamento.Vencimento, false, false, true);
        }
    }

}
