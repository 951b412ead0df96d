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
        private int nota;
        private readonly Label lblNota;
        private readonly Editor txtComentario;

        public PagAvaliacaoApp(bool jaAvaliou)
        {
            lblNota = new Label { Text = "Nota: -", AutomationId = "lblNota" };
            txtComentario = new Editor { Placeholder = "Comentário (opcional)", HeightRequest = 100, AutomationId = "txtComentario" };

            // One button per score.
            var notas = new StackLayout { Orientation = StackOrientation.Horizontal };
            for (int i = 1; i <= 5; i++)
            {
                int valor = i;
                var btn = new Button { Text = valor.ToString(), AutomationId = "btnNota" + valor };
                btn.Clicked += (s, e) =>
                {
                    nota = valor;
                    lblNota.Text = "Nota: " + valor;
                };
                notas.Children.Add(btn);
            }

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
                    notas,
                    lblNota,
                    txtComentario,
                    btnEnviar,
                    btnAgoraNao
                }
            };
        }

        private async void Enviar_Clicked(object sender, EventArgs e)
        {
            if (nota < 1)
            {
                await DisplayAlert("Alerta", "Escolha uma nota de 1 a 5.", "OK");
                return;
            }

            try
            {
                await new APIAvaliacao().enviarAvaliacaoApp(nota, txtComentario.Text ?? "");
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
