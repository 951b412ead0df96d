// Stand-in for the maker's PagNotificacao (written from the app's calls): lists the notices sent to the member.
using System;
using System.Linq;
using S4EMobile.Associado.Apis;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagNotificacao : ContentPage
    {
        private readonly ListView lstAvisos;
        private readonly Label lblVazio;

        public PagNotificacao()
        {
            Title = "Avisos";

            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "Texto");
            template.SetBinding(TextCell.DetailProperty, "Detalhe");

            lstAvisos = new ListView { ItemTemplate = template, HasUnevenRows = true, AutomationId = "lstAvisos" };
            lstAvisos.ItemSelected += (s, e) =>
            {
                if (e.SelectedItem != null)
                {
                    lstAvisos.SelectedItem = null;
                }
            };

            lblVazio = new Label { Text = "Nenhum aviso.", IsVisible = false, Margin = 20, AutomationId = "lblVazio" };

            Content = new StackLayout { Children = { lblVazio, lstAvisos } };
            Carregar();
        }

        private async void Carregar()
        {
            try
            {
                var avisos = await new APINotificacao().Recuperar();
                var itens = (avisos ?? Enumerable.Empty<S4EMobile.Core.Models.Notificacao>())
                    .Select(n => new ItemLista { Texto = n.titulo, Detalhe = n.data + " - " + n.mensagem, Item = n })
                    .ToList();
                lstAvisos.ItemsSource = itens;
                lblVazio.IsVisible = itens.Count == 0;
                lstAvisos.IsVisible = itens.Count > 0;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
