/*
 * Builds a Xamarin.Forms page for confirming an email or phone number, passing the dependent and
 * both contacts to a view model that holds a reference back to this page.
 */
using Torvorix.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagConfirmaçãoDeContatoParaEnvioDeCodigo : ContentPage
    {
        #region .: Propriedades :.
        ConfirmaçãoDeContatoParaEnvioDeCodigoViewModel confirmaçãoDeContatoParaEnvioDeCodigoViewModel { get; set; }
        #endregion
        #region .: Construtor :.
        public PagConfirmaçãoDeContatoParaEnvioDeCodigo(S4EMobile.Core.Models.Dependente dependente, string email, string celular)
        {
            InitializeComponent();
            confirmaçãoDeContatoParaEnvioDeCodigoViewModel = new ConfirmaçãoDeContatoParaEnvioDeCodigoViewModel(dependente, email, celular)
            {
                pagina = this
            };
            // A null or empty celular selects the email title; any non-empty phone selects the
            // number title, even when email is also given.
            Title = string.IsNullOrEmpty(celular)?"Confirme o Email":"Confirme o número";
            BindingContext = confirmaçãoDeContatoParaEnvioDeCodigoViewModel;
        }
        #endregion
    }
}
