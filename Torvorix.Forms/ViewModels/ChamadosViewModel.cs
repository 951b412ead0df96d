/*
 * Opens this app's new-ticket page, passing whichever subject selections are set. Navigation
 * errors are shown in an alert.
 */
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using System;
using Xamarin.Forms;

namespace Torvorix.Forms.ViewModels
{
    public class ChamadosViewModel : S4EMobile.Associado.ViewModels.ChamadosViewModel
    {
        public override async void OnCriarChamado()
        {
            try
            {
                // A subject alone passes only its id, and a subject with detail passes both ids.
                // Every other case, including a detail id without a subject, opens the page with
                // no preselection.
                if (AssuntoId.HasValue && !AssuntoDetalhadoId.HasValue)
                    await pagina.Navigation.PushAsync(new Torvorix.Forms.Pages.PagNovoChamado(AssuntoId.Value));
                else if (AssuntoId.HasValue && AssuntoDetalhadoId.HasValue)
                    await pagina.Navigation.PushAsync(new Torvorix.Forms.Pages.PagNovoChamado(AssuntoId.Value, AssuntoDetalhadoId.Value));
                else
                    await pagina.Navigation.PushAsync(new Torvorix.Forms.Pages.PagNovoChamado());
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
