/*
 * Shows the login screen, creating a LoginViewModelTorvoRix that points back to the page and
 * becomes its binding context. The constructor with login, senha and logar fills in the
 * credentials and, when logar is true, starts authentication through the view model. The
 * parameterless constructor leaves the credentials unset and adds a top margin on Android 14 and
 * later. Tap handlers open the password-recovery page or an external site in the system browser.
 */
using System;
using S4EMobile.Core.Configuracao;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Planos.Associado;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Torvorix.Forms.ViewModels;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagLogin : ContentPage
    {
        /// <summary>
        /// Created in either constructor, and its pagina field points back to this page.
        /// </summary>
        private LoginViewModelTorvoRix loginViewModel;

        /// <summary>
        /// With the defaults, the credentials stay empty and no automatic login happens.
        /// </summary>
        public PagLogin(string login = "", string senha = "", bool logar = false)
        {
            try
            {
                InitializeComponent();

                NavigationPage.SetBackButtonTitle(this, "");

                txtLogin.WidthRequest = txtSenha.Width;

                NavigationPage.SetHasNavigationBar(this, false);

                loginViewModel = new LoginViewModelTorvoRix();
                loginViewModel.pagina = this;
                loginViewModel.Login = login;
                loginViewModel.Senha = senha;
                // Whether password help is shown comes from the app-wide configuration and is read
                // once, here.
                loginViewModel.ExibirAjudaSenha = BaseApp.configuracoes.ConfigApp.exibirAjudaSenha;

                // login atuomatico
                LogarAutomatico(logar);
                // This runs after LogarAutomatico, so OnAutenticar starts before the view model is
                // the binding context.
                this.BindingContext = loginViewModel;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public PagLogin()
        {
            try
            {
                InitializeComponent();

                this.txtLogin.WidthRequest = txtSenha.WidthRequest;

                NavigationPage.SetHasNavigationBar(this, false);

                loginViewModel = new LoginViewModelTorvoRix();
                loginViewModel.pagina = this;
                loginViewModel.ExibirAjudaSenha = BaseApp.configuracoes.ConfigApp.exibirAjudaSenha;
                this.BindingContext = loginViewModel;

                // Android with major version 14 or higher gets a 16-unit top margin, while other
                // platforms keep the margin set in XAML.
                if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 14)
                {
                    this.GrdPagLogin.Margin = new Thickness(0, 16, 0, 0);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void LogarAutomatico(bool logar)
        {
            if (logar)
            {
                loginViewModel.OnAutenticar();
            }
        }

        private async void EsqueciMinhaSenha_Tapped(object sender, EventArgs e)
        {
            // Because pagina is this page, the recovery page goes onto this page's navigation
            // stack.
            await this.loginViewModel.pagina.Navigation.PushAsync(new PagEsqueciMinhaSenha());
        }

        private async void Link_Tapped(object sender, EventArgs e)
        {

            // Opens the first non-empty URL of conhecaoNosUrl, siteLogin and site, so when the
            // first two are empty, site opens.
            await Browser.OpenAsync(string.IsNullOrEmpty(BaseApp.configuracoes.conhecaoNosUrl) ? (!string.IsNullOrEmpty(BaseApp.configuracoes.aplicacao.siteLogin) ? BaseApp.configuracoes.aplicacao.siteLogin : BaseApp.configuracoes.aplicacao.site) : BaseApp.configuracoes.conhecaoNosUrl, BrowserLaunchMode.SystemPreferred);

        }
    }
}
