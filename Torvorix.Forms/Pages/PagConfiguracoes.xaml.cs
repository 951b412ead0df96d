/*
 * Settings page that lets the user turn on a biometric-or-passcode check. Turning the switch on
 * first checks that the device supports authentication, then prompts for it. Only on success does
 * it set the app-wide BaseApp.solicitaBiometriaOuSenha flag; any failure turns the bound
 * view-model option back off. Turning the switch off clears the app-wide flag without prompting.
 */
using Torvorix.Forms.ViewModels;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagConfiguracoes : ContentPage
    {
        private ConfiguracoesViewModel configuracoesViewModel;
        bool paginaCarregada;

        public PagConfiguracoes()
        {
            InitializeComponent();
            configuracoesViewModel = new ConfiguracoesViewModel { pagina = this };
            BindingContext = configuracoesViewModel;
            // Set after BindingContext so that the switch taking a true value from the view model
            // during setup does not open an authentication prompt. Turning the switch off is
            // handled either way.
            paginaCarregada = true;
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            var toggled = e.Value;
            if (paginaCarregada || toggled == false)
            {
                alteraConfiguracao(toggled);
            }
        }

        /// <summary>
        /// Passing true to IsAvailableAsync also counts the device passcode as usable, not only
        /// biometrics. If nothing is usable, the option is reset and the user is told why.
        /// </summary>
        private async Task<bool> verificaCompatibilidadeDoDispositivo()
        {
            var isAvailable = await CrossFingerprint.Current.IsAvailableAsync(true);
            if (!isAvailable)
            {
                configuracoesViewModel.BiometriaOuSenhaAtiva = false;
                await configuracoesViewModel.pagina.DisplayAlert("", "Seu dispositivo não suporta essa funcionalidade ou é necessário ativá-la nas configurações do dispositivo.", "Ok");
            }
            return isAvailable;
        }

        private async void alteraConfiguracao(bool valor)
        {
            if (valor == false)
            {
                // Only a true value is changed, to false; any other value is kept as it is.
                S4EMobile.Planos.Associado.BaseApp.solicitaBiometriaOuSenha = S4EMobile.Planos.Associado.BaseApp.solicitaBiometriaOuSenha == true ? valor : S4EMobile.Planos.Associado.BaseApp.solicitaBiometriaOuSenha;
                return;
            }

            if (await verificaCompatibilidadeDoDispositivo())
            {
                solicitarSenhaOuBiometria();
            }
        }

        private async void solicitarSenhaOuBiometria()
        {
            if (await AutenticarUsuarioAsync())
            {
                S4EMobile.Planos.Associado.BaseApp.solicitaBiometriaOuSenha = true;
                await Application.Current.MainPage.DisplayAlert("", "Autenticação ativada com sucesso! ✅", "OK");
            }
            else
            {
                // A cancelled or failed prompt leaves the option off both app-wide and in the view
                // model.
                S4EMobile.Planos.Associado.BaseApp.solicitaBiometriaOuSenha = false;
                configuracoesViewModel.BiometriaOuSenhaAtiva = false;
            }
        }

        public static async Task<bool> AutenticarUsuarioAsync()
        {
            // AllowAlternativeAuthentication lets the user fall back to the device passcode
            // instead of biometrics.
            var authConfig = new AuthenticationRequestConfiguration("Autenticação Necessária", "Confirme sua identidade usando biometria ou senha")
            {
                AllowAlternativeAuthentication = true
            };

            var result = await CrossFingerprint.Current.AuthenticateAsync(authConfig);
            return result.Authenticated;
        }
    }
}
