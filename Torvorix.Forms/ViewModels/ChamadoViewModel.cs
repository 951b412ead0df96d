/*
 * Opens this app's new-interaction page for the current `Chamado` when an interaction is added,
 * and shows any navigation error in an alert.
 */
using S4EMobile.Associado.ViewModels;
using Xamarin.Forms;

namespace Torvorix.Forms.ViewModels
{
    public class ChamadoViewModel : S4EMobile.Associado.ViewModels.ChamadoViewModel
    {
        public override async void OnIncluirInteracao()
        {
            try
            {
                await pagina.Navigation.PushAsync(new Torvorix.Forms.Pages.PagNovaInteracao(this.Chamado));
            }
            catch (System.Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
