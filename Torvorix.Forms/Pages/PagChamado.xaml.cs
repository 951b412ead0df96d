/*
 * Shows one Chamado through a ChamadoViewModel taken from the XAML binding context, loading its
 * messages once on construction and again on reappearing only when atualizarMensagens is set.
 */
using Torvorix.Forms.ViewModels;
using S4EMobile.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagChamado : ContentPage
    {
        ChamadoViewModel chamadoViewModel;
        public bool atualizarMensagens { get; set; }
        public PagChamado(Chamado chamado)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this,"");

            // The cast throws if the XAML's BindingContext is not a ChamadoViewModel.
            chamadoViewModel =  (ChamadoViewModel)BindingContext;

            // The XAML must declare at least one toolbar item, or this index throws.
            ToolbarItems[0].Command = chamadoViewModel.IncluirInteracao;

            chamadoViewModel.pagina = this;

            chamadoViewModel.Chamado = chamado;

            chamadoViewModel.OnCarregarMensagens();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (atualizarMensagens)
            {
                chamadoViewModel.OnCarregarMensagens();
                // Clearing the flag makes later appearances skip the reload until it is set again.
                atualizarMensagens = false;
            }
        }
    }
}
