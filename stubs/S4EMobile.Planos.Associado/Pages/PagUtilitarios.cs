// Stand-in for the maker's PagUtilitarios (written from the app's calls): lists the plan's useful links and opens the tapped one in the browser.
using System;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace S4EMobile.Planos.Associado.Pages
{
    public class PagUtilitarios : ContentPage
    {
        private readonly ListView lstUtilitarios;

        public PagUtilitarios()
        {
            Title = "Utilitários";

            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "titulo");

            lstUtilitarios = new ListView { ItemTemplate = template, AutomationId = "lstUtilitarios" };
            lstUtilitarios.ItemSelected += LstUtilitarios_ItemSelected;

            Content = lstUtilitarios;
            Carregar();
        }

        private async void Carregar()
        {
            try
            {
                lstUtilitarios.ItemsSource = await new APIUtilitarios().Recuperar();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }

        private async void LstUtilitarios_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is Utilitario item))
            {
                return;
            }
            lstUtilitarios.SelectedItem = null;

            try
            {
                await Browser.OpenAsync(item.url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
