/*
 * Lists tax years bound to a view model that is given this page and loaded on construction;
 * tapping a year parses it as an integer and opens its detail page, with errors shown in an alert.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using S4EMobile.Associado.ViewModels;

namespace Torvorix.Forms.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagImposto : ContentPage {

        IrViewModel irViewModel { get; set; }

        public PagImposto() {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            BindingContext = irViewModel = new IrViewModel();
            // The page reference is assigned before loading starts, so the load can already use
            // it.
            irViewModel.pagina = this;
            irViewModel.CarregaIrImpostosAnos();
        }

        private async void Ir_Tapped(object sender, SelectedItemChangedEventArgs e) {
            // Clearing the selection in finally raises this event again with null, which this
            // check skips.
            if (e.SelectedItem != null) {
                try {
                    var d = (string)e.SelectedItem;
                    // A non-numeric item makes int.Parse throw, which the alert below reports.
                    await Navigation.PushAsync(new PagImpostoDetalhe(int.Parse(d)));

                } catch (Exception ex) {
                    await DisplayAlert("Erro", ex.Message, "OK");
                } finally {
                    ((ListView)sender).SelectedItem = null;
                }
            }
        }
    }
}
