// Stand-in for the maker's PagInicial (written from the app's calls): the home page with a welcome to the signed-in member.
using S4EMobile.Planos.Associado;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagInicial : ContentPage
    {
        public PagInicial()
        {
            Title = "Início";
            Content = new StackLayout
            {
                Padding = 20,
                Children =
                {
                    new Label { Text = "Olá, " + BaseApp.usuarioLogado?.nome, FontSize = 20, AutomationId = "lblBoasVindas" }
                }
            };
        }
    }
}
