/*
 * Page for a new interaction on a Chamado: the constructor takes the view model built by the XAML
 * and gives it this page and the Chamado.
 */
using Torvorix.Forms.ViewModels;
using S4EMobile.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagNovaInteracao : ContentPage
    {
        NovaInteracaoViewModel novaInteracaoViewModel;
        public PagNovaInteracao(Chamado chamado)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // Runs after InitializeComponent, which sets BindingContext; before that it is null
            // and the next line would throw.
            novaInteracaoViewModel = (NovaInteracaoViewModel)BindingContext;
            novaInteracaoViewModel.pagina = this;
            novaInteracaoViewModel.Chamado = chamado;
        }
    }
}
