// Stand-in for the maker's PagAvaliacao (written from the app's calls): the member rates a procedure from 1 to 5 with a comment.
using System;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagAvaliacao : ContentPage
    {
        private readonly Procedimento procedimento;
        private int nota;
        private readonly Label lblNota;
        private readonly Editor txtComentario;

        public PagAvaliacao(Procedimento procedimento)
        {
            this.procedimento = procedimento;
            Title = "Avaliar atendimento";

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

            Content = new StackLayout
            {
                Padding = 20,
                Children =
                {
                    new Label { Text = procedimento?.Servico?.Nome, FontSize = 18, FontAttributes = FontAttributes.Bold, AutomationId = "lblProcedimento" },
                    new Label { Text = "Como foi o seu atendimento?" },
                    notas,
                    lblNota,
                    txtComentario,
                    btnEnviar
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
                await new APIAvaliacao().avaliarProcedimento(procedimento.Id, nota, txtComentario.Text ?? "");
                await DisplayAlert("", "Obrigado pela sua avaliação!", "OK");
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
