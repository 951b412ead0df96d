/*
 * Builds the income tax detail page: the constructor creates a view model, binds the page to it,
 * passes it the requested year and then starts loading the PDF.
 */
using Torvorix.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Shapes;
using S4EMobile.Associado.ViewModels;

namespace Torvorix.Forms.Pages
{
    /// <summary>
    /// Detalha o planos do Imposto de renda
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagImpostoDetalhe : ContentPage
    {
        public ImpostoDetalhadoViewModel IrDetalheVielModel { get; set; }

        public int Ano { get; set; }

        public PagImpostoDetalhe( int ano)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            // The same instance becomes the binding context and stays reachable through
            // IrDetalheVielModel.
            BindingContext = IrDetalheVielModel = new ImpostoDetalhadoViewModel();
            IrDetalheVielModel.pagina = this;

            IrDetalheVielModel.Ano = ano;

            // Ano is assigned before this call, so the load starts after the year is set.
            IrDetalheVielModel.CarregarPdfAsync();
        }
    }
}
