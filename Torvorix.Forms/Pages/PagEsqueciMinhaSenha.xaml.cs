/*
 * Builds the page's controls from compiled XAML, then creates an EsqueciMinhaSenhaViewModel that
 * holds a reference back to this page and makes it the page's binding context.
 */
using S4EMobile.Core.Controls;
using Torvorix.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagEsqueciMinhaSenha : ContentPage
    {
        private readonly EsqueciMinhaSenhaViewModel esqueciMinhaSenhaViewModel;

        public PagEsqueciMinhaSenha()
        {
            InitializeComponent();

            esqueciMinhaSenhaViewModel = new EsqueciMinhaSenhaViewModel
            {
                pagina = this
            };

            // Bindings declared in the page's XAML resolve against this view model.
            BindingContext = esqueciMinhaSenhaViewModel;
        }
    }
}
