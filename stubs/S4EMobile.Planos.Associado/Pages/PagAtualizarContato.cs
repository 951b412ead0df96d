// Stand-in for the maker's PagAtualizarContato (written from the app's calls): popup asking the member to update mobile and e-mail.
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Validacao;
using S4EMobile.Planos.Associado;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagAtualizarContato : PopupPage
    {
        private readonly Entry txtCelular;
        private readonly Entry txtEmail;

        public PagAtualizarContato()
        {
            // The session holds no mobile or e-mail, so both entries start empty.
            txtCelular = new Entry { Placeholder = "Celular com DDD", Keyboard = Keyboard.Telephone, AutomationId = "txtCelular" };
            txtEmail = new Entry { Placeholder = "E-mail", Keyboard = Keyboard.Email, AutomationId = "txtEmail" };

            var btnSalvar = new Button { Text = "Salvar", AutomationId = "btnSalvar" };
            btnSalvar.Clicked += Salvar_Clicked;

            var btnAgoraNao = new Button { Text = "Agora não", AutomationId = "btnAgoraNao" };
            btnAgoraNao.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();

            Content = new StackLayout
            {
                Padding = 20,
                Children =
                {
                    new Label { Text = "Atualize seus contatos", FontSize = 20, FontAttributes = FontAttributes.Bold },
                    txtCelular,
                    txtEmail,
                    btnSalvar,
                    btnAgoraNao
                }
            };
        }

        private async void Salvar_Clicked(object sender, EventArgs e)
        {
            string celular = txtCelular.Text;
            string email = txtEmail.Text;

            // Same checks as the first-access contact form: mobile required, e-mail optional.
            if (string.IsNullOrEmpty(celular) || !ValidacaoEmailTelefone.TelefoneValido(celular))
            {
                await DisplayAlert("Alerta", "Número de celular inválido. Verifique o DDD e os dígitos.", "OK");
                return;
            }

            if (!string.IsNullOrEmpty(email) && !ValidacaoEmailTelefone.EmailValido(email))
            {
                await DisplayAlert("Alerta", "E-mail inválido. Verifique se digitou corretamente.", "OK");
                return;
            }

            try
            {
                int idDependente = BaseApp.usuarioLogado?.codigoDependente ?? 0;
                await new APIAutenticacao().atualizarContato(email, celular, idDependente, "", "", "", "", 0);
                // The saved session follows the server: no longer a first access, so a later start does not ask again.
                var usuario = BaseApp.usuarioLogado;
                if (usuario != null)
                {
                    usuario.primeiroAcessoApp = false;
                    usuario.telefone = celular;
                    usuario.email = string.IsNullOrEmpty(email) ? usuario.email : email;
                    BaseApp.usuarioLogado = usuario;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
                return;
            }

            await PopupNavigation.Instance.PopAsync();
            await Application.Current.MainPage.DisplayAlert("", "Contatos atualizados com sucesso.", "OK");
        }
    }
}
