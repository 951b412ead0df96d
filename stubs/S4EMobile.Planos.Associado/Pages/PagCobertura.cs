// Stand-in for the maker's PagCobertura (written from the app's calls): the signed-in member's waiting periods.
using System;
using S4EMobile.Associado.Apis;
using Xamarin.Forms;

namespace S4EMobile.Planos.Associado.Pages
{
    public class PagCobertura : ContentPage
    {
        private readonly ListView lstCarencias;

        public PagCobertura()
        {
            Title = "Cobertura";

            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "Nome");

            lstCarencias = new ListView { ItemTemplate = template, AutomationId = "lstCarencias" };
            lstCarencias.ItemSelected += (s, e) =>
            {
                if (e.SelectedItem != null)
                {
                    lstCarencias.SelectedItem = null;
                }
            };

            Content = lstCarencias;
            Carregar();
        }

        private async void Carregar()
        {
            try
            {
                lstCarencias.ItemsSource = await new ApiCarencia().Carencia(BaseApp.usuarioLogado?.codigoDependente ?? 0);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
