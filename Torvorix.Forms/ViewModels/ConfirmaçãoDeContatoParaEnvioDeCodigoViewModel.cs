/*
 * Asks the user to retype the full cellphone or email behind a masked hint before a two-factor
 * code is sent. Only one channel is offered: the cellphone when one exists, otherwise the email. A
 * matching entry triggers the SMS or email request through `APITokenAutenticacao2Fatores`, which
 * then pushes the token validation page. Shared timers on `BaseApp` decide whether a new request
 * is made. While a timer is running, no request is sent but the user still reaches the validation
 * page. The raw `Email` and `Celular` values are kept private, and the view binds only to the
 * masked copies and the typed text.
 */
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using S4EMobile.Core;
using Torvorix.Forms.Pages;
using S4EMobile.Planos.Associado;
using S4EMobile.Planos.Associado.Apis;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Torvorix.Forms.ViewModels
{
    public class ConfirmaçãoDeContatoParaEnvioDeCodigoViewModel : PageViewModel
    {
        bool isVisibleConfirmarEmail;
        bool isVisibleConfirmarCelular;

        string textoCelularCompleto;
        string textoEmailCompleto;
        string celularMascarado;
        string emailMascarado;

        private string Email { get; set; }
        private string Celular { get; set; }
        public bool IsVisibleConfirmarEmail
        {
            get
            {
                return isVisibleConfirmarEmail;
            }
            set
            {
                isVisibleConfirmarEmail = value;
                OnPropertyChanged("IsVisibleConfirmarEmail");
            }
        }

        public bool IsVisibleConfirmarCelular
        {
            get
            {
                return isVisibleConfirmarCelular;
            }
            set
            {
                isVisibleConfirmarCelular = value;
                OnPropertyChanged("IsVisibleConfirmarCelular");
            }
        }

        public string TextoCelularCompleto
        {
            get
            {
                return textoCelularCompleto;
            }
            set
            {
                textoCelularCompleto = value;
                OnPropertyChanged("TextoCelularCompleto");
            }
        }

        public string TextoEmailCompleto
        {
            get
            {
                return textoEmailCompleto;
            }
            set
            {
                textoEmailCompleto = value;
                OnPropertyChanged("TextoEmailCompleto");
            }
        }

        public string CelularMascarado
        {
            get
            {
                return celularMascarado;
            }
            set
            {
                celularMascarado = value;
                OnPropertyChanged("CelularMascarado");
            }
        }

        public string EmailMascarado { get { return emailMascarado; } set { emailMascarado = value; OnPropertyChanged("EmailMascarado"); } }

        Dependente Dependente { get; set; }

        public ICommand ComandoCompararCelular { get; set; }
        public ICommand ComandoCompararEmail { get; set; }

        public ConfirmaçãoDeContatoParaEnvioDeCodigoViewModel(Dependente dependente, string email, string celular)
        {
            ComandoCompararCelular = new Command(CompararCelular);
            ComandoCompararEmail = new Command(CompararEmail);

            Email = email;
            Celular = celular;

            EmailMascarado = Utils.MascararEmail(email);
            CelularMascarado = Utils.MascararTelefone(celular);

            Dependente = dependente;

            // The email confirmation appears only when there is no cellphone. The two flags are
            // always opposite, even if the email is empty too.
            IsVisibleConfirmarCelular = !string.IsNullOrEmpty(Celular);
            IsVisibleConfirmarEmail = !IsVisibleConfirmarCelular;
        }

        async void CompararCelular()
        {
            // Parentheses and hyphens are stripped from both the stored and the typed number, so
            // "(11)91234-5678" becomes "11912345678"; spaces are never stripped on either side.
            if(string.IsNullOrEmpty(textoCelularCompleto) || !Celular.Replace("(", "").Replace(")", "").Replace("-", "").Equals(textoCelularCompleto.Replace("(", "").Replace(")", "").Replace("-", "")))
            {
                await pagina.DisplayAlert("", "O número digitado está inválido.", "OK");
            }
            else
            {
                // The send is not awaited, so this method returns before the request finishes. The
                // send method handles its own errors and processing box.
                EnviarCodigoPorSMS();
            }
        }

        async void CompararEmail()
        {
            // `string.Equals` compares ordinally, so case and surrounding spaces must match the
            // stored email exactly.
            if (string.IsNullOrEmpty(textoEmailCompleto) || !Email.Equals(textoEmailCompleto))
            {
                await pagina.DisplayAlert("", "O Email digitado está inválido", "OK");
            }
            else
            {
                EnviarCodigoPorEmail();
            }
        }

        async void EnviarCodigoPorEmail()
        {
            try
            {
                this.ExibirCaixaProcessamento();

                APITokenAutenticacao2Fatores aPITokenAutenticacao2Fatores = new APITokenAutenticacao2Fatores();

                bool enviou = false;

                // A request is made only when the shared email timer does not exist or is stopped.
                // While it is running, `enviou` stays false.
                if (BaseApp.cronometroGlobalEmail == null || (BaseApp.cronometroGlobalEmail != null && !BaseApp.cronometroGlobalEmail.Enabled))
                {
                    // Only the email argument is filled here; the phone argument is left empty.
                    enviou = await aPITokenAutenticacao2Fatores.enviarTokenAutenticacao2Fatores(Dependente.id, Dependente.cdAssociadoTitular, Email, "");

                    // This is set to 60 after every attempt, whether or not the send succeeded.
                    // The timer itself is not started here.
                    BaseApp.tempoCronometroGlobalEmail = 60;
                }


                // The validation page opens after a successful send or while the timer is running.
                // For example, with a running timer no request is made, `enviou` is false, and the
                // page still opens. A failed send with no running timer shows the retry alert
                // instead.
                if (enviou || (BaseApp.cronometroGlobalEmail != null && BaseApp.cronometroGlobalEmail.Enabled))
                {
                    await pagina.Navigation.PushAsync(new PagValidacaoTokenAutenticacao2Fatores(Dependente, Email, ""));
                }
                else
                    await pagina.DisplayAlert("", "Falha ao enviar token, tente novamente.", "OK");
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("", ex.Message, "OK");
            }
            finally
            {
                this.OcultarCaixaProcessamento();
            }
        }

        async void EnviarCodigoPorSMS()
        {
            try
            {
                this.ExibirCaixaProcessamento();

                APITokenAutenticacao2Fatores aPITokenAutenticacao2Fatores = new APITokenAutenticacao2Fatores();

                bool enviou = false;

                // This mirrors the email branch with the SMS timer, but it does not set any timer
                // time.
                if (BaseApp.cronometroGlobalSMS == null || (BaseApp.cronometroGlobalSMS != null && !BaseApp.cronometroGlobalSMS.Enabled))
                {
                    // Only the phone argument is filled; the email argument is empty.
                    enviou = await aPITokenAutenticacao2Fatores.enviarTokenAutenticacao2Fatores(Dependente.id, Dependente.cdAssociadoTitular, "", Celular);
                }

                if (enviou || (BaseApp.cronometroGlobalSMS != null && BaseApp.cronometroGlobalSMS.Enabled))
                {
                    // The validation page receives an empty email and the cellphone, matching the
                    // channel used to send the code.
                    await pagina.Navigation.PushAsync(new PagValidacaoTokenAutenticacao2Fatores(Dependente, "", Celular));
                }
                else
                    await pagina.DisplayAlert("", "Falha ao enviar token, tente novamente.", "OK");
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("", ex.Message, "OK");
            }
            finally
            {
                this.OcultarCaixaProcessamento();
            }
        }
    }
}
