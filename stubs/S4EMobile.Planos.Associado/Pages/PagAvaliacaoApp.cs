// Stand-in for the maker's PagAvaliacaoApp (written from the app's calls): popup where the member rates the app from 1 to 5 with a comment.
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using S4EMobile.Associado.Apis;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagAvaliacaoApp : PopupPage
    {
        private readonly SeletorNota seletor = new SeletorNota();

        public PagAvaliacaoApp(bool jaAvaliou)
        {
            var btnEnviar = new Button { Text = "Enviar", AutomationId = "btnEnviar" };
            btnEnviar.Clicked += Enviar_Clicked;

            var btnAgoraNao = new Button { Text = "Agora não", AutomationId = "btnAgoraNao" };
            btnAgoraNao.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();

            Content = new StackLayout
            {
                Padding = 20,
                Children =
                {
                    new Label
                    {
                        Text = jaAvaliou ? "Avalie novamente o aplicativo" : "Avalie o aplicativo",
                        FontSize = 20,
                        FontAttributes = FontAttributes.Bold
                    },
                    seletor,
                    btnEnviar,
                    btnAgoraNao
                }
            };
        }

        private async void Enviar_Clicked(object sender, EventArgs e)
        {
            if (seletor.Nota < 1)
            {
                await DisplayAlert("Alerta", "Escolha uma nota de 1 a 5.", "OK");
                return;
            }

            try
            {
                await new APIAvaliacao().enviarAvaliacaoApp(seletor.Nota, seletor.Comentario);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
                return;
            }

            await PopupNavigation.Instance.PopAsync();
            await Application.Current.MainPage.DisplayAlert("", "Obrigado pela sua avaliação!", "OK");
        }
    }
}
