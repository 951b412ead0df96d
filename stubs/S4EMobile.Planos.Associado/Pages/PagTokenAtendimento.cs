// Stand-in for the maker's PagTokenAtendimento (written from the app's calls): generates and shows a beneficiary's service token.
using System;
using S4EMobile.Associado.Apis;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagTokenAtendimento : ContentPage
    {
        private readonly int idDependente;
        private readonly Label lblToken;
        private readonly Label lblValidade;

        public PagTokenAtendimento(int idDependente)
        {
            this.idDependente = idDependente;
            Title = "Token de Atendimento";

            lblToken = new Label { FontSize = 40, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, AutomationId = "lblToken" };
            lblValidade = new Label { HorizontalTextAlignment = TextAlignment.Center, AutomationId = "lblValidade" };

            var btnGerar = new Button { Text = "Gerar novo token", AutomationId = "btnGerar" };
            btnGerar.Clicked += (s, e) => Gerar();

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 16,
                Children = { lblToken, lblValidade, btnGerar }
            };
            Gerar();
        }

        private async void Gerar()
        {
            try
            {
                var token = await new APITokenAtendimento().Gerar(idDependente);
                lblToken.Text = token?.token;
                lblValidade.Text = "Válido até " + token?.validade;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
