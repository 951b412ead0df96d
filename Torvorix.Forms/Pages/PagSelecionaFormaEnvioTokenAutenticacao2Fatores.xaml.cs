/*
 * Lets the user pick a contact of a dependent and opens a confirmation page for it. The
 * constructor builds the view model, hands it this page and binds to it. The selection handler
 * then navigates through that page reference according to the contact's tteSequencial value.
 */
using Torvorix.Forms.ViewModels;
using S4EMobile.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PagSelecionaFormaEnvioTokenAutenticacao2Fatores : ContentPage
	{
        SelecionaFormaEnvioTokenAutenticacao2FatoresViewModel selecionaFormaEnvioTokenAutenticacao2Fatores;

        #region Atributos
        Dependente Dependente;
        #endregion

        public PagSelecionaFormaEnvioTokenAutenticacao2Fatores(Dependente dependente, System.Collections.Generic.List<ContatoDep> ListaContatos, bool carregaContatos = false)
		{
			InitializeComponent ();
            // Setting pagina lets the selection handler push pages and show alerts through the
            // view model's page reference.
            selecionaFormaEnvioTokenAutenticacao2Fatores = new SelecionaFormaEnvioTokenAutenticacao2FatoresViewModel(dependente,ListaContatos,carregaContatos) { pagina = this };
			Dependente = dependente;
			BindingContext = selecionaFormaEnvioTokenAutenticacao2Fatores;
            // The view model loads the contacts itself only when carregaContatos is true;
            // otherwise ListaContatos is what the constructor received.
            if (carregaContatos)
            {
                selecionaFormaEnvioTokenAutenticacao2Fatores.CarregaContatoDependente(dependente);
            }

        }

        private async void ClvContatos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection != null && e.CurrentSelection.Count > 0)
            {
                try
                {
                    // A selected item that is not a ContatoDep throws here, and the catch shows
                    // its message.
                    ContatoDep contatoDep = (ContatoDep)e.CurrentSelection[0];
                    if (contatoDep == null)
                    {
                        return;
                    }

                    // With tteSequencial 50 the phone goes in the second string argument; with 3
                    // to 10 it goes in the third. Any other value, such as 2 or 11, opens nothing.
                    if (contatoDep.tteSequencial == 50)
                    {
                        await selecionaFormaEnvioTokenAutenticacao2Fatores.pagina.Navigation.PushAsync(new PagConfirmaçãoDeContatoParaEnvioDeCodigo(Dependente, contatoDep.Telefone, ""));
                    }
                    else if (contatoDep.tteSequencial > 2 && contatoDep.tteSequencial <= 10)
                    {
                        await selecionaFormaEnvioTokenAutenticacao2Fatores.pagina.Navigation.PushAsync(new PagConfirmaçãoDeContatoParaEnvioDeCodigo(Dependente, "", contatoDep.Telefone));
                    }
                }
                catch (System.Exception ex)
                {
                    await selecionaFormaEnvioTokenAutenticacao2Fatores.pagina.DisplayAlert("", ex.Message, "Ok");
                }
                finally
                {
                    // Clearing the selection lets the same contact be tapped again. The event this
                    // raises has an empty selection, so the Count check skips it.
                    ClvContatos.SelectedItem = null;
                }
            }
        }
    }
}
