// Stand-in for the maker's RedeAtendimentoFiltroPage (written from the app's calls): lists the network search results; a tap opens the details.
using System;
using System.Collections.Generic;
using S4EMobile.Core.Models;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class RedeAtendimentoFiltroPage : ContentPage
    {
        private readonly ListView lstRede;

        public RedeAtendimentoFiltroPage(List<RedeAtendimento> lista)
        {
            Title = "Resultado da busca";

            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "nomeFantasia");
            template.SetBinding(TextCell.DetailProperty, "EnderecoCompleto");

            lstRede = new ListView { ItemTemplate = template, ItemsSource = lista, AutomationId = "lstRede" };
            lstRede.ItemSelected += LstRede_ItemSelected;

            Content = lstRede;
        }

        private async void LstRede_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is RedeAtendimento item))
            {
                return;
            }
            lstRede.SelectedItem = null;

            try
            {
                await Navigation.PushAsync(new RedeAtendimentoDetalhesPage(item));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
