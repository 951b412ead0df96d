/*
 * Shows a lock screen with the given logo and background colour and immediately asks for biometric
 * or device-passcode authentication. Success pops the modal without animation; otherwise a retry
 * button appears, and the back button cannot leave the page.
 */
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagSplashScreen : ContentPage
    {
        public PagSplashScreen(string nomeLogo, string backgroudColor)
        {
            InitializeComponent();
            ImgLogo.Source = nomeLogo;
            BackgroundColor = ColorConverters.FromHex(backgroudColor);

            solicitarSenhaOuBiometria();
        }

        /// <summary>
        /// Returning true consumes the back press, so authenticating is the only way off this
        /// screen.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            return true;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            solicitarSenhaOuBiometria();
        }

        /// <summary>
        /// Shared by the constructor and the retry button; any non-authenticated result makes
        /// BtnUsarSenha visible again.
        /// </summary>
        async void solicitarSenhaOuBiometria() {
            // Tentar autenticar pelo plugin biometria
            var authenticated = await AutenticarUsuarioAsync();

            // Define visibilidade botão
            BtnUsarSenha.IsVisible = !authenticated;

            // Se estiver autenticado continua o bloqueio
            if (authenticated)
                await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        public static async Task<bool> AutenticarUsuarioAsync() {
            var request = new AuthenticationRequestConfiguration("Autenticação Necessária", "Confirme sua identidade usando biometria ou senha")
            {
                AllowAlternativeAuthentication = true // Permitir senha como alternativa
            };
            var result = await CrossFingerprint.Current.AuthenticateAsync(request);

            // Only the success flag is returned, so the failure reason is dropped.
            return result.Authenticated;
        }

	}
}
