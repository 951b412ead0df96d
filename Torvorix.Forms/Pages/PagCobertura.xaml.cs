/*
 * Constructs the page, takes its CoberturaViewModel from BindingContext, links it back to the page
 * and has it load data for idDependente.
 */
using Torvorix.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagCobertura : ContentPage
    {
        public CoberturaViewModel coberturaViewModel { get; set; }
        public PagCobertura(int idDependente)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // Needs BindingContext to hold a CoberturaViewModel, or the cast yields null.
            coberturaViewModel = BindingContext as CoberturaViewModel;
            coberturaViewModel.pagina = this;
            coberturaViewModel.CarregaCoberturas(idDependente);
        }
    }
}
