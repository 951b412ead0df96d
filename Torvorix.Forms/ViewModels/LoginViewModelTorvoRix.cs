/*
 * Finishes a successful login. liberarUsuario stores the user in BaseApp and replaces the
 * application's main page according to configuration. It may then push, in order, a
 * biometric-unlock offer, a contact-update popup and an app-rating popup. Page types come from
 * BaseApp.configuracoes and are built by reflection. Afterwards it sends the push token through
 * MessagingCenter under "token", raises BaseApp.LoginRealizado and rethrows any exception to the
 * caller.
 */
using System;

using S4EMobile.Associado.ViewModels;
using S4EMobile.Planos.Associado;
using S4EMobile.Associado.Pages;
using S4EMobile.Associado.Apis;

using Xamarin.Forms;

using Rg.Plugins.Popup.Services;
using Torvorix.Forms.Pages;
using Plugin.Fingerprint;

namespace Torvorix.Forms.ViewModels
{
    public class LoginViewModelTorvoRix : LoginViewModel
    {
        public override async void liberarUsuario(S4EMobile.Core.Models.Usuario usuario)
        {
            try
            {
                // Stored first because the contact-update check below reads codigoDependente from
                // BaseApp.usuarioLogado.
                BaseApp.usuarioLogado = usuario;

                var apiConfiguracaoApp = new APIConfiguracaoApp();

                if (BaseApp.configuracoes.usarMasterPage)
                {
                    // paginaMaster and paginaInicial are created through their parameterless
                    // constructors; the start page is wrapped in a NavigationPage as the Detail,
                    // and setting IsPresented to false keeps the menu closed.
                    var page = (Xamarin.Forms.MasterDetailPage)Activator.CreateInstance(BaseApp.configuracoes.paginaMaster);
                    page.Detail = new Xamarin.Forms.NavigationPage((Page)Activator.CreateInstance(BaseApp.configuracoes.paginaInicial));
                    page.IsPresented = false;

                    Xamarin.Forms.Application.Current.MainPage = page;
                }
                else if (BaseApp.configuracoes.usarTabbedPage)
                {
                    // If both flags are set, usarMasterPage takes precedence; a tabbed main page
                    // is used as it is, without a NavigationPage wrapper.
                    Xamarin.Forms.Application.Current.MainPage = (Page)Activator.CreateInstance(BaseApp.configuracoes.paginaPrincipal);
                }
                else
                {
                    Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage((Page)Activator.CreateInstance(BaseApp.configuracoes.paginaPrincipal));
                }

                // solicitaBiometriaOuSenha is nullable, so both null and false lead to the
                // availability check.
                if (BaseApp.solicitaBiometriaOuSenha == null || BaseApp.solicitaBiometriaOuSenha == false)
                {
                    // The true argument lets the plugin count alternative authentication as
                    // available, so the popup appears when either biometrics or that fallback can
                    // be used.
                    if (await CrossFingerprint.Current.IsAvailableAsync(true))
                        await PopupNavigation.Instance.PushAsync(new PagModalAtivarDesbloqueioPorBiometriaOuSenha());
                }

                //executa evento de atualizar contatos
                if (BaseApp.configuracoes.ConfigApp.ExigeAtualizacaoContatosAppAssociado == true &&
                    (!BaseApp.configuracoes.AtualizacaoContatosApenasTitular || usuario.codigoGrauParentesco == 1))
                {
                    // This block runs only when contact updates are required and, if
                    // AtualizacaoContatosApenasTitular is set, the user's codigoGrauParentesco is
                    // 1. On first access the popup shows at once, using the configured popup type
                    // if there is one and otherwise PagAtualizarContato.
                    if (usuario.primeiroAcessoApp == true)
                    {
                        await PopupNavigation.Instance.PushAsync(BaseApp.configuracoes.pagAtualizarContato != null ? (Rg.Plugins.Popup.Pages.PopupPage)Activator.CreateInstance(BaseApp.configuracoes.pagAtualizarContato) : new PagAtualizarContato());
                    }
                    else if (BaseApp.configuracoes.ConfigApp.DiasIntervaloAtualizacaoContatos != null && BaseApp.configuracoes.ConfigApp.DiasIntervaloAtualizacaoContatos > 0 && await new APIAutenticacao().exigeAtualizacaoContato(BaseApp.usuarioLogado.codigoDependente.Value))
                    {
                        // Otherwise the server is asked only when DiasIntervaloAtualizacaoContatos
                        // is a positive number; the && chain skips the call when it is null or
                        // zero.
                        await PopupNavigation.Instance.PushAsync(BaseApp.configuracoes.pagAtualizarContato != null ? (Rg.Plugins.Popup.Pages.PopupPage)Activator.CreateInstance(BaseApp.configuracoes.pagAtualizarContato) : new PagAtualizarContato());
                    }
                }

                //verificar exigencia de envio de avaliacao entre períodos
                if(BaseApp.configuracoes.ConfigApp.ExibeAvaliacaoApp == true)
                {
                    // A missing month count is sent as -1; otherwise it is converted to int.
                    int qtdMeses = BaseApp.configuracoes.ConfigApp.QtdMesesEnvioAvaliacaoApp == null ? -1 : System.Convert.ToInt32(BaseApp.configuracoes.ConfigApp.QtdMesesEnvioAvaliacaoApp);

                    var apiAvaliacao = new APIAvaliacao();

                    var retorno = await apiAvaliacao.exigeEnvioAvaliacaoApp(qtdMeses);

                    // PagAvaliacaoApp is told whether a previous rating date exists.
                    if(retorno.liberarEnvio == true)
                        await PopupNavigation.Instance.PushAsync(new PagAvaliacaoApp(retorno.dataUltimoEnvio != null));
                }

                //solicita o publish apos o login
                MessagingCenter.Send<object, string>(this, "token", BaseApp.configuracoes.pushToken);

                //dispara evento login realizado
                BaseApp.LoginRealizado?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
