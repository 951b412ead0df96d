/*
 * Page that binds to a new ConvenioViewModel, hands it this page, then asks it to load on
 * construction.
 */
using Torvorix.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagBeneficios : ContentPage
    {
        private ConvenioViewModel convenioViewModel { get; set; }

        public PagBeneficios()
        {
            InitializeComponent();

            // Empty title for the back button that pages pushed over this one show.
            NavigationPage.SetBackButtonTitle(this, "");

            BindingContext = convenioViewModel = new ConvenioViewModel();
            // Set before CarregaConvenios runs, so the view model already holds this page during
            // loading.
            convenioViewModel.pagina = this;

            convenioViewModel.CarregaConvenios();
        }
    }
}
