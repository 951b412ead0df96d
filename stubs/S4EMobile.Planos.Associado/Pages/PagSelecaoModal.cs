// Stand-in base for the maker's modal pickers UfPage, CidadePage, BairroPage and EspecialidadePage (written from the app's calls): a searchable list whose tapped item is reported through ModalHandler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    /// <summary>Common picker: loads the items, filters them by the search text and reports the tapped one.</summary>
    public abstract class PagSelecaoModal<T> : ContentPage where T : class
    {
        /// <summary>Raised with the chosen item as sender, just before the page closes.</summary>
        public event EventHandler ModalHandler;

        private readonly Func<T, string> texto;
        private readonly SearchBar txtBusca;
        private readonly ListView lstItens;
        private List<ItemLista> todos = new List<ItemLista>();

        protected PagSelecaoModal(string titulo, Func<Task<List<T>>> carregar, Func<T, string> texto)
        {
            this.texto = texto;
            Title = titulo;

            txtBusca = new SearchBar { Placeholder = "Buscar", AutomationId = "txtBusca" };
            txtBusca.TextChanged += (s, e) => Filtrar();

            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "Texto");

            lstItens = new ListView { ItemTemplate = template, AutomationId = "lstItens" };
            lstItens.ItemSelected += LstItens_ItemSelected;

            var btnFechar = new Button { Text = "Fechar", AutomationId = "btnFechar" };
            btnFechar.Clicked += async (s, e) => await Navigation.PopModalAsync();

            Content = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 0),
                Children =
                {
                    new Label { Text = titulo, FontSize = 18, FontAttributes = FontAttributes.Bold, Margin = new Thickness(10, 0) },
                    txtBusca,
                    lstItens,
                    btnFechar
                }
            };
            Carregar(carregar);
        }

        private async void Carregar(Func<Task<List<T>>> carregar)
        {
            try
            {
                var itens = await carregar() ?? new List<T>();
                todos = itens.Select(i => new ItemLista { Texto = texto(i), Item = i }).ToList();
                Filtrar();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }

        private void Filtrar()
        {
            string busca = txtBusca.Text?.Trim();
            lstItens.ItemsSource = string.IsNullOrEmpty(busca)
                ? todos
                : todos.Where(i => (i.Texto ?? "").IndexOf(busca, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        private async void LstItens_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is ItemLista linha))
            {
                return;
            }
            lstItens.SelectedItem = null;

            try
            {
                ModalHandler?.Invoke(linha.Item, EventArgs.Empty);
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
