/*
 * Collects a cellphone number and, when shown, an email for a dependent on first access, then
 * sends them to the authentication API. The command runs `Cadastrar`, which validates the input
 * before any network call. It then pushes the page that picks how the two-factor token is sent,
 * and removes the two pages below it from the stack. Validation failures are thrown as exceptions
 * and shown in the same alert as API or navigation errors. The processing box is hidden on every
 * path.
 */
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using S4EMobile.Core.Validacao;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Torvorix.Forms.ViewModels
{
    public class CadastroContatoPrimeiroAcessoViewModel : PageViewModel
    {
        public ICommand ComandoCadastrar { get; set; }
        Dependente Dependente { get; set; }
        private string celularText;

        public string CelularText
        {
            get { return celularText; }
            set { celularText = value; OnPropertyChanged("CelularText"); }
        }

        private string emailText;

        public string EmailText
        {
            get { return emailText; }
            set { emailText = value; OnPropertyChanged("EmailText"); }
        }

        private bool isVisibleEmail;
        public bool IsVisibleEmail
        {
            get { return isVisibleEmail; }
            set { isVisibleEmail = value; OnPropertyChanged("IsVisibleEmail"); }
        }

        public CadastroContatoPrimeiroAcessoViewModel(Dependente dependente, bool exibeEmail)
        {
            ComandoCadastrar = new Command(Cadastrar);
            Dependente = dependente;
            IsVisibleEmail = exibeEmail;
        }

        private async void Cadastrar()
        {
            try
            {
                ExibirCaixaProcessamento();

                // The cellphone is mandatory, so an empty value fails the same way as a malformed
                // one.
                if (string.IsNullOrEmpty(celularText) || !ValidacaoEmailTelefone.TelefoneValido(celularText))
                    throw new Exception("Número de celular inválido. Verifique o DDD e os dígitos.");

                // The email is checked only while its field is visible and something was typed. An
                // empty email passes and is sent as is.
                if (isVisibleEmail && !string.IsNullOrEmpty(emailText) && !ValidacaoEmailTelefone.EmailValido(emailText))
                    throw new Exception("E-mail inválido. Verifique se digitou corretamente.");
                
                var aPIContato = new APIContato();

                var api = new APIAutenticacao();

                // A record with `cdGrauParentesco` 1 is sent under the titular's id with a
                // dependent id of 0. For example, titular 500 gives `idAssociado` 500 and
                // dependent id 0. Any other value gives `idAssociado` 0 and sends `Dependente.id`.
                // The `<= 0` test also falls back to `Dependente.id` when the titular id is not
                // positive.
                int idAssociado = Dependente.cdGrauParentesco == 1 ? Dependente.cdAssociadoTitular : 0;

                await api.atualizarContato(emailText, celularText, idAssociado <= 0 ? Dependente.id : 0, "", "", "", "", idAssociado);

                await pagina.Navigation.PushAsync(new Torvorix.Forms.Pages.PagSelecionaFormaEnvioTokenAutenticacao2Fatores(Dependente, null, true));

                // After the push, the new page is last and `Count - 2` is the page beneath it.
                // Removing that index twice drops this page and then the one that was under it.
                // For example, [A, B, this, new] becomes [A, new].
                App.Current.MainPage.Navigation.RemovePage(App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count - 2]);
                App.Current.MainPage.Navigation.RemovePage(App.Current.MainPage.Navigation.NavigationStack[App.Current.MainPage.Navigation.NavigationStack.Count - 2]);
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Alerta", ex.Message, "OK");
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }
    }
}
