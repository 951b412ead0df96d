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
        private readonly SeletorNota seletor = new SeletorNota();

        public PagAvaliacao(Procedimento procedimento)
        {
            this.procedimento = procedimento;
            Title = "Avaliar atendimento";

            var btnEnviar = new Button { Text = "Enviar", AutomationId = "btnEnviar" };
            btnEnviar.Clicked += Enviar_Clicked;

            Content = new StackLayout
            {
                Padding = 20,
                Children =
                {
                    new Label { Text = procedimento?.Servico?.Nome, FontSize = 18, FontAttributes = FontAttributes.Bold, AutomationId = "lblProcedimento" },
                    new Label { Text = "Como foi o seu atendimento?" },
                    seletor,
                    btnEnviar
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
                await new APIAvaliacao().avaliarProcedimento(procedimento.Id, seletor.Nota, seletor.Comentario);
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
