/*
 * Builds a PagamentoCartaoViewModel from the given Fatura, links it back to this page, and binds
 * the page to it. Each time the page appears, it awaits the view model's CarregaCartoes.
 */
using Torvorix.Forms.ViewModels;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagPagamentoCartao : ContentPage
    {
        public PagamentoCartaoViewModel pagamentoCartaoViewModel { get; set; }

        public PagPagamentoCartao(Fatura fatura)
        {
            InitializeComponent();


            // An empty title leaves the back button of pages pushed from here without text.
            NavigationPage.SetBackButtonTitle(this, "");

            pagamentoCartaoViewModel = new PagamentoCartaoViewModel(fatura);
            pagamentoCartaoViewModel.pagina = this;
            BindingContext = pagamentoCartaoViewModel;
        }

     

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, including on return from pages pushed on top.
            await pagamentoCartaoViewModel.CarregaCartoes();
        }
    }
}
