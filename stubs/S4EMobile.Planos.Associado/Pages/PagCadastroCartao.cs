// Stand-in for the maker's PagCadastroCartao (written from the app's calls): adds a credit card for paying the plan.
using System;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagCadastroCartao : ContentPage
    {
        private readonly Entry txtNumero;
        private readonly Entry txtNome;
        private readonly Entry txtValidade;
        private readonly Entry txtCodigo;

        public PagCadastroCartao()
        {
            Title = "Adicionar cartão";

            txtNumero = new Entry { Placeholder = "Número do cartão", Keyboard = Keyboard.Numeric, AutomationId = "txtNumero" };
            txtNome = new Entry { Placeholder = "Nome impresso no cartão", AutomationId = "txtNome" };
            txtValidade = new Entry { Placeholder = "Validade (MM/AA)", AutomationId = "txtValidade" };
            txtCodigo = new Entry { Placeholder = "Código de segurança", Keyboard = Keyboard.Numeric, IsPassword = true, AutomationId = "txtCodigo" };

            var btnSalvar = new Button { Text = "Salvar", AutomationId = "btnSalvar" };
            btnSalvar.Clicked += Salvar_Clicked;

            Content = new StackLayout
            {
                Padding = 20,
                Children = { txtNumero, txtNome, txtValidade, txtCodigo, btnSalvar }
            };
        }

        private async void Salvar_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtNumero.Text) || string.IsNullOrWhiteSpace(txtNome.Text) ||
                string.IsNullOrWhiteSpace(txtValidade.Text) || string.IsNullOrWhiteSpace(txtCodigo.Text))
            {
                await DisplayAlert("Alerta", "Preencha todos os campos do cartão.", "OK");
                return;
            }

            try
            {
                // The server checks the number, the date and the code.
                await new APIPagamentoCartao().AdicionarCartao(new Cartao
                {
                    Numero = txtNumero.Text.Trim(),
                    Nome = txtNome.Text.Trim(),
                    Validade = txtValidade.Text.Trim(),
                    CodigoSeguranca = txtCodigo.Text.Trim()
                });
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
