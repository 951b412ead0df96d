// The stand-in device's touch screen: finds what a person sees on the current page (by x:Name,
// AutomationId, text, placeholder or icon) and raises the events a renderer raises when it is touched.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Android.StandIn
{
    public static partial class Aparelho
    {
        /// <summary>The elements on screen that answer to the name, AutomationId, text, placeholder, icon or kind of view.</summary>
        public static List<object> Encontrar(string alvo)
        {
            return Executar(() =>
            {
                var achados = new List<object>();
                var pagina = PaginaAtual();
                if (pagina == null)
                    return achados;
                var escopos = PopupNavigation.Instance.PopupStack.Count > 0 ? new List<Page> { pagina } : CadeiaVisivel();
                foreach (var escopo in escopos)
                {
                    if (escopo.FindByName(alvo) is object nomeado && !achados.Contains(nomeado))
                        achados.Add(nomeado);
                    achados.AddRange(escopo.ToolbarItems.Where(t => t.Text == alvo));
                }
                foreach (var elemento in new Element[] { pagina }.Concat(pagina.Descendants()))
                {
                    if (elemento is Map mapa && Visivel(mapa))
                        achados.AddRange(mapa.Pins.Where(p => p.Label == alvo));
                    if (achados.Contains(elemento) || (elemento is VisualElement v && !Visivel(v)))
                        continue;
                    // A field with no name, text or placeholder is reached by its kind and place ("S4EEntry", index n).
                    if (Responde(elemento, alvo) || elemento.GetType().Name == alvo)
                        achados.Add(elemento);
                }
                achados.AddRange(ItensDesenhados(pagina).Concat(Celulas(pagina)).Where(e => !achados.Contains(e) && Responde(e, alvo)));
                return achados;
            });
        }

        /// <summary>The items of the page's collections (not carousels), each drawn from the template as the renderer draws it.</summary>
        private static IEnumerable<Element> ItensDesenhados(Page pagina)
        {
            foreach (var colecao in pagina.Descendants().OfType<ItemsView>().Where(c => !(c is CarouselView) && c.ItemTemplate != null && c.ItemsSource != null && Visivel(c)).ToList())
                foreach (var item in colecao.ItemsSource.Cast<object>().ToList())
                {
                    var modelo = colecao.ItemTemplate is DataTemplateSelector seletor ? seletor.SelectTemplate(item, colecao) : colecao.ItemTemplate;
                    var vista = (View)modelo.CreateContent();
                    vista.BindingContext = item;
                    vista.Parent = colecao;
                    foreach (var elemento in new Element[] { vista }.Concat(vista.Descendants()).Where(e => !(e is VisualElement v) || Visivel(v)))
                        yield return elemento;
                }
        }

        /// <summary>The rows of the page's lists: the cells Xamarin.Forms makes from the template, with the list as their parent.</summary>
        private static IEnumerable<Element> Celulas(Page pagina)
        {
            foreach (var lista in pagina.Descendants().OfType<ListView>().Where(l => l.ItemsSource != null && Visivel(l)).ToList())
            {
                var celulas = ((ITemplatedItemsView<Cell>)lista).TemplatedItems;
                for (int i = 0; i < celulas.Count; i++)
                    if (celulas[i] is ViewCell celula && celula.View != null)
                        foreach (var elemento in new Element[] { celula.View }.Concat(celula.View.Descendants()).Where(e => !(e is VisualElement v) || Visivel(v)))
                            yield return elemento;
            }
        }

        /// <summary>Whether a person finds the element by this AutomationId, text, placeholder or icon.</summary>
        private static bool Responde(Element elemento, string alvo)
        {
            return (elemento as VisualElement)?.AutomationId == alvo || Texto(elemento) == alvo
                || (((elemento as Image)?.Source ?? (elemento as Button)?.ImageSource) as FileImageSource)?.File == alvo;
        }

        private static bool Visivel(VisualElement elemento)
        {
            for (Element e = elemento; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        private static string Texto(Element elemento)
        {
            switch (elemento)
            {
                case Button botao: return botao.Text;
                case Label rotulo: return rotulo.Text ?? rotulo.FormattedText?.ToString();
                case Entry entrada: return entrada.Placeholder;
                case Editor editor: return editor.Placeholder;
                case SearchBar busca: return busca.Placeholder;
                default: return null;
            }
        }

        private static object Um(string alvo, int indice)
        {
            var achados = Encontrar(alvo);
            if (achados.Count <= indice)
                throw new InvalidOperationException($"Não há '{alvo}' na tela ({Descrever(PaginaAtual())}).");
            return achados[indice];
        }

        /// <summary>Types into an entry, editor or search bar.</summary>
        public static void Digitar(string alvo, string texto, int indice = 0)
        {
            var campo = Um(alvo, indice);
            Executar(() =>
            {
                switch (campo)
                {
                    case InputView entrada: entrada.Text = texto; break;
                    default: throw new InvalidOperationException($"'{alvo}' não recebe texto.");
                }
            });
        }

        /// <summary>Touches a button, toolbar item, switch, a carousel's shown item, or anything with a tap gesture (on it or around it).</summary>
        public static void Tocar(string alvo, int indice = 0)
        {
            var elemento = Um(alvo, indice);
            Executar(() =>
            {
                switch (elemento)
                {
                    case ToolbarItem item: ((IMenuItemController)item).Activate(); return;
                    case Pin pino: pino.SendInfoWindowClick(); return;
                    case Button botao: ((IButtonController)botao).SendClicked(); return;
                    case ImageButton imagem when imagem.IsEnabled && !imagem.InputTransparent: ((IButtonController)imagem).SendClicked(); return;
                    case Switch chave: chave.IsToggled = !chave.IsToggled; return;
                    case CarouselView carrossel when carrossel.CurrentItem != null && carrossel.ItemTemplate != null:
                        // The shown item's view, as the renderer draws it from the template.
                        var vista = (View)carrossel.ItemTemplate.CreateContent();
                        vista.BindingContext = carrossel.CurrentItem;
                        vista.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(toque => toque.SendTapped(vista));
                        return;
                }
                for (var e = elemento as Element; e != null; e = e.Parent)
                {
                    var toques = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (toques?.Count > 0)
                    {
                        toques.ForEach(toque => toque.SendTapped((View)e));
                        return;
                    }
                }
                throw new InvalidOperationException($"'{alvo}' não responde ao toque.");
            });
        }

        /// <summary>Chooses the item whose shown text is (else contains) the given text, in a list, collection or picker on screen.</summary>
        public static void Selecionar(string textoDoItem)
        {
            Executar(() =>
            {
                var pagina = PaginaAtual();
                foreach (var lista in new Element[] { pagina }.Concat(pagina.Descendants()).OfType<VisualElement>().Where(Visivel))
                {
                    var itens = (lista as ListView)?.ItemsSource ?? (lista as ItemsView)?.ItemsSource ?? (lista as Picker)?.ItemsSource;
                    // A row that reads exactly the text wins over one that only contains it ("Fale conosco" / "Fale conosco (CRM)").
                    var item = itens?.Cast<object>().FirstOrDefault(i => TextoDoItem(lista, i).Trim() == textoDoItem)
                        ?? itens?.Cast<object>().FirstOrDefault(i => TextoDoItem(lista, i).Contains(textoDoItem));
                    if (item == null)
                        continue;
                    switch (lista)
                    {
                        case ListView listView: listView.SelectedItem = item; break;
                        case SelectableItemsView colecao: colecao.SelectedItem = item; break;
                        case Picker picker: picker.SelectedItem = item; break;
                    }
                    return;
                }
                throw new InvalidOperationException($"Nenhum item '{textoDoItem}' na tela ({Descrever(pagina)}).");
            });
        }

        /// <summary>The texts a person reads in a list item, as its template shows it.</summary>
        public static string TextoDoItem(VisualElement lista, object item)
        {
            if (item is string texto)
                return texto;
            if (lista is Picker picker)
                return (picker.ItemDisplayBinding as Binding)?.Path is string caminho ? item.GetType().GetProperty(caminho)?.GetValue(item)?.ToString() ?? "" : item.ToString();
            var modelo = (lista as ListView)?.ItemTemplate ?? (lista as ItemsView)?.ItemTemplate;
            if (modelo is DataTemplateSelector seletor)
                modelo = seletor.SelectTemplate(item, lista);
            var conteudo = modelo?.CreateContent();
            if (conteudo is BindableObject vinculavel)
                vinculavel.BindingContext = item;
            switch (conteudo)
            {
                case TextCell celula: return celula.Text + " " + celula.Detail;
                case ViewCell celula: return TextosDe(celula.View);
                case View vista: return TextosDe(vista);
                default: return item.ToString();
            }
        }

        private static string TextosDe(View raiz)
        {
            return string.Join(" ", new Element[] { raiz }.Concat(raiz.Descendants()).Select(Texto).Where(t => !string.IsNullOrEmpty(t)));
        }

        /// <summary>The texts on the current page, as a person reads them.</summary>
        public static string TextosNaTela()
        {
            var pagina = PaginaAtual();
            return pagina == null ? "" : string.Join(" | ", pagina.Descendants().Concat(ItensDesenhados(pagina)).OfType<VisualElement>().Where(Visivel).Select(e =>
                e is InputView i && !string.IsNullOrEmpty(i.Text) ? i.Text
                : e is Map m ? string.Join(" | ", m.Pins.Select(p => p.Label))
                : e is ListView lista && lista.ItemsSource != null ? string.Join(" | ", lista.ItemsSource.Cast<object>().Select(item => "[" + TextoDoItem(lista, item).Trim() + "]"))
                : Texto(e)).Where(t => !string.IsNullOrEmpty(t)));
        }

        /// <summary>Shows the tab with this title.</summary>
        public static void Aba(string titulo)
        {
            Executar(() =>
            {
                var abas = CadeiaVisivel().OfType<TabbedPage>().Last();
                abas.CurrentPage = abas.Children.First(p => p.Title == titulo);
            });
        }

        /// <summary>The phone's back button.</summary>
        public static void Voltar()
        {
            Executar(() =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAsync();
                    return;
                }
                var modais = Application.Current.MainPage.Navigation.ModalStack;
                var pagina = modais.Count > 0 ? modais[modais.Count - 1] : Application.Current.MainPage;
                pagina.SendBackButtonPressed();
            });
        }
    }
}
