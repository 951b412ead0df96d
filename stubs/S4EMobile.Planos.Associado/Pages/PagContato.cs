// Stand-in for the maker's PagContato (written from the app's calls): lists the plan's contact channels and opens the tapped one.
using System;
using System.Text.RegularExpressions;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagContato : ContentPage
    {
        private readonly ListView lstCanais;

        public PagContato()
        {
            Title = "Fale conosco";

            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "descricao");
            template.SetBinding(TextCell.DetailProperty, "valor");

            lstCanais = new ListView { ItemTemplate = template, AutomationId = "lstCanais" };
            lstCanais.ItemSelected += LstCanais_ItemSelected;

            Content = lstCanais;
            Carregar();
        }

        private async void Carregar()
        {
            try
            {
                lstCanais.ItemsSource = await new APIContato().CanaisAtendimento();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }

        private async void LstCanais_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is CanalAtendimento canal))
            {
                return;
            }
            lstCanais.SelectedItem = null;

            try
            {
                string valor = canal.valor ?? "";
                // E-mail, web address or phone number.
                if (valor.Contains("@"))
                {
                    await Launcher.OpenAsync("mailto:" + valor.Trim());
                }
                else if (valor.Trim().StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    await Launcher.OpenAsync(valor.Trim());
                }
                else
                {
                    await Launcher.OpenAsync("tel:" + Regex.Replace(valor, "[^0-9]", ""));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
