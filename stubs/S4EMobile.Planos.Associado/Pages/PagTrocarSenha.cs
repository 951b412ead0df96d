// Stand-in for the maker's PagTrocarSenha (written from the app's calls): changes the member's password, then signs out to the login.
using System;
using S4EMobile.Associado.Apis;
using S4EMobile.Core;
using S4EMobile.Planos.Associado;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagTrocarSenha : ContentPage
    {
        private readonly string cpf;
        private readonly string senhaAtual;
        private readonly bool obrigatorio;
        private readonly Entry txtSenhaAtual;
        private readonly Entry txtNovaSenha;
        private readonly Entry txtConfirmacao;

        // From the side menu: the signed-in member types the current password.
        public PagTrocarSenha()
            : this(BaseApp.usuarioLogado?.cpf, null, false, false)
        {
        }

        // After first access / two-factor check: the temporary password is already known.
        public PagTrocarSenha(string cpf, string senha, bool primeiroAcesso, bool obrigatorio)
        {
            this.cpf = cpf;
            this.senhaAtual = senha;
            this.obrigatorio = obrigatorio;
            Title = "Trocar senha";

            txtSenhaAtual = new Entry
            {
                Placeholder = "Senha atual",
                IsPassword = true,
                AutomationId = "txtSenhaAtual",
                IsVisible = senha == null
            };
            txtNovaSenha = new Entry { Placeholder = "Nova senha", IsPassword = true, AutomationId = "txtNovaSenha" };
            txtConfirmacao = new Entry { Placeholder = "Confirme a nova senha", IsPassword = true, AutomationId = "txtConfirmacao" };

            var btnSalvar = new Button { Text = "Salvar", AutomationId = "btnSalvar" };
            btnSalvar.Clicked += Salvar_Clicked;

            var layout = new StackLayout { Padding = 20 };
            if (primeiroAcesso)
            {
                layout.Children.Add(new Label { Text = "Crie uma nova senha para continuar." });
            }
            layout.Children.Add(txtSenhaAtual);
            layout.Children.Add(txtNovaSenha);
            layout.Children.Add(txtConfirmacao);
            layout.Children.Add(btnSalvar);
            Content = layout;
        }

        // A required change cannot be left with the back button.
        protected override bool OnBackButtonPressed()
        {
            return obrigatorio || base.OnBackButtonPressed();
        }

        private async void Salvar_Clicked(object sender, EventArgs e)
        {
            string atual = senhaAtual ?? txtSenhaAtual.Text;
            string nova = txtNovaSenha.Text;

            if (string.IsNullOrEmpty(atual))
            {
                await DisplayAlert("Alerta", "Informe a senha atual.", "OK");
                return;
            }
            if (string.IsNullOrEmpty(nova))
            {
                await DisplayAlert("Alerta", "Informe a nova senha.", "OK");
                return;
            }
            if (nova != txtConfirmacao.Text)
            {
                await DisplayAlert("Alerta", "As senhas não conferem.", "OK");
                return;
            }

            try
            {
                await new APIAutenticacao().trocarSenha(cpf, Criptografia.EncriptarInterno(atual), Criptografia.EncriptarInterno(nova));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
                return;
            }

            await DisplayAlert("", "Senha alterada com sucesso. Entre com a nova senha.", "OK");

            // Sign out and go back to the login.
            BaseApp.usuarioLogado = null;
            Application.Current.MainPage = new NavigationPage((Page)Activator.CreateInstance(BaseApp.configuracoes.paginaLogin));
        }
    }
}
