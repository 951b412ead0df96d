/*
 * Loads the page's compiled XAML, builds its view model from the given Dependente and e-mail flag,
 * hands that view model a reference back to the page, and binds the page to it.
 */
using Torvorix.Forms.ViewModels;
using S4EMobile.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagCadastroContatosPrimeiroAcesso : ContentPage
    {
        CadastroContatoPrimeiroAcessoViewModel cadastroContatoPrimeiroAcessoViewModel { get; set; }


        public PagCadastroContatosPrimeiroAcesso(Dependente dependente, bool exibeEmail = true)
        {
            InitializeComponent();

            // The pagina reference is set in the initializer, so it is in place before the view
            // model becomes the binding context.
            cadastroContatoPrimeiroAcessoViewModel = new CadastroContatoPrimeiroAcessoViewModel(
                                dependente, exibeEmail)
            {
                pagina = this
            };

            BindingContext = cadastroContatoPrimeiroAcessoViewModel;
        }
    }

}
