using System.Threading.Tasks;
using S4EMobile.Planos.Associado;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagModalAtivarDesbloqueioPorBiometriaOuSenha : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PagModalAtivarDesbloqueioPorBiometriaOuSenha()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The offer is marked as shown before authentication, so it counts even if the member
        /// cancels or fails the prompt.
        /// </summary>
        private void Ativar_Clicked(object sender, System.EventArgs e)
        {
            // Marca que o usuário visualizou o modal (mesmo que escolha ativar)
            BaseApp.exibiuAtivacaoBiometriaOuSenha = true;

            solicitarSenhaOuBiometria();
        }

        private async void FazerDepois_Clicked(object sender, System.EventArgs e)
        {
            // Marca que o usuário visualizou o modal
            BaseApp.exibiuAtivacaoBiometriaOuSenha = true;

            // O usuário decidiu não ativar agora
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// On failure or cancellation the popup stays open, so the member can try again or
        /// postpone.
        /// </summary>
        private async void solicitarSenhaOuBiometria()
        {
            // Solicita autenticação com biometria ou senha do S.O.
            if (await AutenticarUsuarioAsync())
            {
                // Usuário autenticado com sucesso, pode-se realizar a ação desejada
                BaseApp.solicitaBiometriaOuSenha = true;
                // The popup closes before the confirmation alert is shown.
                await PopupNavigation.Instance.PopAsync();
                
                // Exibe mensagem de confirmação
                await Application.Current.MainPage.DisplayAlert("", "Autenticação ativada com sucesso! ✅", "OK");
            }
            else
            {
                // Usuário não autenticado
                BaseApp.solicitaBiometriaOuSenha = false;
            }
        }

        public static async Task<bool> AutenticarUsuarioAsync()
        {
            // AllowAlternativeAuthentication lets the device passcode stand in for biometrics.
            var request = new AuthenticationRequestConfiguration(
                "Autenticação Necessária",
                "Confirme sua identidade usando biometria ou senha")
            {
                AllowAlternativeAuthentication = true
            };

            var result = await CrossFingerprint.Current.AuthenticateAsync(request);
            // Only a successful authentication returns true. Every other outcome returns false.
            return result.Authenticated;
        }


    }
}
