/*
 * Builds, in code, two data templates for the tabbed menu page: a list row with a 29-unit icon
 * beside a title, and a banner image that raises Banner_Tapped when tapped. The banner's image
 * binding gets its converter from an "ImageConverter" resource, searched first on the page and
 * then in the application.
 */
using Torvorix.Forms.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    public partial class PagMenuPrincipal : TabbedPage {

        private DataTemplate CriarTemplateItemMenu()
        {
            // The factory runs once per created item, so each row gets its own grid, image and
            // label, bound to that item's BindingContext.
            return new DataTemplate(() =>
            {
                var grade = new Grid { Padding = new Thickness(20, 18) };
                grade.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(29) });
                grade.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grade.RowDefinitions.Add(new RowDefinition { Height = new GridLength(29) });

                var icone = new Image { Aspect = Aspect.Fill };
                Grid.SetRow(icone, 0);
                Grid.SetColumn(icone, 0);
                icone.SetBinding(Image.SourceProperty, "Icone");
                grade.Children.Add(icone);

                var titulo = new Label
                {
                    FontSize = 16,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(30, 0, 0, 0)
                };
                Grid.SetRow(titulo, 0);
                Grid.SetColumn(titulo, 1);
                titulo.SetBinding(Label.TextProperty, "Titulo");
                // A dynamic resource, so the text colour follows later changes to "menuTextoCor"
                // instead of being read once.
                titulo.SetDynamicResource(Label.TextColorProperty, "menuTextoCor");
                grade.Children.Add(titulo);

                return new ViewCell { View = grade };
            });
        }

        private DataTemplate CriarTemplateBanner()
        {
            return new DataTemplate(() =>
            {
                var imagem = new Image
                {
                    Aspect = Aspect.Fill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The converter is looked up each time a banner is built; if none is found the
                // binding passes "Imagem" through unconverted.
                imagem.SetBinding(Image.SourceProperty, new Binding("Imagem", converter: ObterConversorImagem()));

                var toque = new TapGestureRecognizer();
                // Every banner image shares this page's single handler.
                toque.Tapped += Banner_Tapped;
                imagem.GestureRecognizers.Add(toque);

                return imagem;
            });
        }

        private IValueConverter ObterConversorImagem()
        {
            object conversor;
            // Page resources win over application ones; a resource under this key that is not an
            // IValueConverter makes the cast throw.
            if (Resources != null && Resources.TryGetValue("ImageConverter", out conversor))
                return (IValueConverter)conversor;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue("ImageConverter", out conversor))
                return (IValueConverter)conversor;
            return null;
        }
    }
}
