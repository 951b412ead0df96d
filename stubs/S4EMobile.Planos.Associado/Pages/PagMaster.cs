// Stand-in for the maker's PagMaster (written from the app's calls): master page whose side menu lists the configured items and opens them on the detail.
using System;
using S4EMobile.Planos.Associado;
using Xamarin.Forms;
using MenuItem = S4EMobile.Core.Configuracao.MenuItem;

namespace S4EMobile.Associado.Pages
{
#pragma warning disable CS0618 // MasterDetailPage is obsolete in Forms 5 but is what the app asks for
    public class PagMaster : MasterDetailPage
    {
        private readonly ListView lstMenu;

        public PagMaster()
        {
            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "Titulo");

            lstMenu = new ListView
            {
                ItemTemplate = template,
                ItemsSource = BaseApp.configuracoes?.aplicacao?.menu?.itens,
                AutomationId = "lstMenu"
            };
            lstMenu.ItemSelected += LstMenu_ItemSelected;

            // The app sets Detail itself.
            Master = new ContentPage { Title = "Menu", Content = lstMenu };
        }

        private async void LstMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is MenuItem item))
            {
                return;
            }
            lstMenu.SelectedItem = null;

            try
            {
                if (item.Tipo != null && Detail != null)
                {
                    await Detail.Navigation.PushAsync((Page)Activator.CreateInstance(item.Tipo));
                }
                IsPresented = false;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
#pragma warning restore CS0618
}
