/*
 * Drives a six-box, two-factor token screen for a dependent, sending and checking the code by SMS
 * when a phone number is given and by email otherwise. The countdown lives in static BaseApp
 * counters and timers, so a page opened again resumes the remaining time instead of starting over.
 * Timer handlers on this class decrement those counters, while a separate async loop polls them
 * each second to refresh the on-screen text and, once they reach zero, swaps the timer for the
 * resend button. Validar looks up, checks and validates the typed code, then signs the user in and
 * replaces the root page; Reenviar sends a new code and restarts both the global and local
 * countdowns.
 */
using S4EMobile.Core;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado;
using S4EMobile.Planos.Associado.Apis;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.Pages;

namespace Torvorix.Forms.ViewModels
{
    public class ValidacaoTokenAutenticacao2FatoresViewModel : PageViewModel
    {
        /// <summary>
        /// Start value written into the global counters; each Elapsed tick in the handlers below
        /// subtracts one, so a fresh countdown takes 60 ticks to reach zero.
        /// </summary>
        private readonly int minutosCronometro = 60;

        #region Propriedades de binding

        public string Email { get; set; }
        public string Celular { get; set; }

        private string digito1;
        public string Digito1
        {
            get { return digito1; }
            set
            {
                digito1 = value;
                OnPropertyChanged("Digito1");
            }
        }

        private string digito2;
        public string Digito2
        {
            get { return digito2; }
            set
            {
                digito2 = value;
                OnPropertyChanged("Digito2");
            }
        }

        private string digito3;
        public string Digito3
        {
            get { return digito3; }
            set
            {
                digito3 = value;
                OnPropertyChanged("Digito3");
            }
        }

        private string digito4;
        public string Digito4
        {
            get { return digito4; }
            set
            {
                digito4 = value;
                OnPropertyChanged("Digito4");
            }
        }

        private string digito5;
        public string Digito5
        {
            get { return digito5; }
            set
            {
                digito5 = value;
                OnPropertyChanged("Digito5");
            }
        }

        private string digito6;
        public string Digito6
        {
            get { return digito6; }
            set
            {
                digito6 = value;
                OnPropertyChanged("Digito6");
            }
        }

        private int tempoRestante { get; set; }
        public int TempoRestante
        {
            get => tempoRestante;
            set
            {
                tempoRestante = value;
                OnPropertyChanged("TempoRestante");
            }
        }

        private string textoTempoRestante { get; set; }
        public string TextoTempoRestante
        {
            get => textoTempoRestante;
            set
            {
                textoTempoRestante = value;
                OnPropertyChanged("TextoTempoRestante");
            }
        }

        /// <summary>
        /// Starts hidden and the timer starts visible; IniciarTemporizadorLocal flips both once the
        /// countdown ends.
        /// </summary>
        private bool isVisibleBtnReenviar = false;
        public bool IsVisibleBtnReenviar
        {
            get => isVisibleBtnReenviar;
            set
            {
                isVisibleBtnReenviar = value;
                OnPropertyChanged("IsVisibleBtnReenviar");
            }
        }

        private bool isVisibleTemporizador = true;
        public bool IsVisibleTemporizador
        {
            get => isVisibleTemporizador;
            set
            {
                isVisibleTemporizador = value;
                OnPropertyChanged("IsVisibleTemporizador");
            }
        }

        private bool isVisibleCelular = false;
        public bool IsVisibleCelular
        {
            get => isVisibleCelular;
            set
            {
                isVisibleCelular = value;
                OnPropertyChanged("IsVisibleCelular");
            }
        }

        private bool isVisibleEmail = false;
        public bool IsVisibleEmail
        {
            get => isVisibleEmail;
            set
            {
                isVisibleEmail = value;
                OnPropertyChanged("IsVisibleEmail");
            }
        }

        private string celularFormatado;
        public string CelularFormatado
        {
            get => celularFormatado;
            set
            {
                celularFormatado = value;
                OnPropertyChanged("CelularFormatado");
            }
        }

        private string emailFormatado;
        public string EmailFormatado
        {
            get => emailFormatado;
            set
            {
                emailFormatado = value;
                OnPropertyChanged("EmailFormatado");
            }
        }

        public ICommand ComandoValidar { get; set; }
        public ICommand ComandoReenviar { get; set; }

        #endregion

        /// <summary>
        /// Supplies id, cpf, nome and cdAssociadoTitular to the token APIs, the sign-in call and
        /// the password page.
        /// </summary>
        private Dependente Dependente { get; set; }

        public ValidacaoTokenAutenticacao2FatoresViewModel(Dependente dependente, string email, string celular)
        {
            ComandoValidar = new Command(Validar);
            ComandoReenviar = new Command(Reenviar);

            Dependente = dependente;
            Email = email;
            Celular = celular;

            // A non-empty phone selects the SMS channel; otherwise the email label is shown, even
            // when the email is also empty.
            IsVisibleCelular = !string.IsNullOrEmpty(celular) ? true : false;
            IsVisibleEmail = !IsVisibleCelular;
            EmailFormatado = email;
            CelularFormatado = Utils.FormatarTelefone(celular);

            // Resumes a countdown still running from an earlier page. The SMS counter is used when
            // a phone exists and it is positive, otherwise the email counter; for example SMS = 0,
            // email = 25 and a phone present gives 25.
            if (BaseApp.tempoCronometroGlobalSMS > 0 || BaseApp.tempoCronometroGlobalEmail > 0)
                TempoRestante = !string.IsNullOrEmpty(Celular) && BaseApp.tempoCronometroGlobalSMS > 0 ? BaseApp.tempoCronometroGlobalSMS : BaseApp.tempoCronometroGlobalEmail;
            else
            {
                // Both counters are zero, so the chosen channel's counter is reset to the full 60.
                if (!string.IsNullOrEmpty(celular))
                    TempoRestante = BaseApp.tempoCronometroGlobalSMS = minutosCronometro;
                else
                    TempoRestante = BaseApp.tempoCronometroGlobalEmail = minutosCronometro;
            }

            // A global timer is started only when none exists or it is stopped, so reopening the
            // page does not restart a running countdown. The email branch is reached only when the
            // SMS condition is false.
            if (!string.IsNullOrEmpty(celular) && (BaseApp.cronometroGlobalSMS == null || (BaseApp.cronometroGlobalSMS != null && !BaseApp.cronometroGlobalSMS.Enabled)))
            {
                IniciarTemporizadorGlobalSMS();
            }
            else if (!string.IsNullOrEmpty(email))
            {
                if (BaseApp.cronometroGlobalEmail == null || (BaseApp.cronometroGlobalEmail != null && !BaseApp.cronometroGlobalEmail.Enabled))
                    IniciarTemporizadorGlobalEmail();
            }

            // Always started, because the on-screen text is refreshed only by this loop and never
            // by the timers.
            IniciarTemporizadorLocal();
        }

        /// <summary>
        /// Setting the static handler to null drops any handler left by an earlier view model
        /// before this one is added, so each tick decrements the counter once. BaseApp then starts
        /// the SMS timer.
        /// </summary>
        private void IniciarTemporizadorGlobalSMS()
        {
            BaseApp.tempoCronometroGlobalSMS = minutosCronometro;
            BaseApp.CronometroSMS_Elapsed = null;
            BaseApp.CronometroSMS_Elapsed += new ElapsedEventHandler(CronometroSMS_Elapsed);
            BaseApp.IniciarTemporizadorSMS();
        }
        
        /// <summary>
        /// Same sequence as the SMS version, applied to the email counter, handler and timer.
        /// </summary>
        private void IniciarTemporizadorGlobalEmail()
        {
            BaseApp.tempoCronometroGlobalEmail = minutosCronometro;
            BaseApp.CronometroEmail_Elapsed = null;
            BaseApp.CronometroEmail_Elapsed += new ElapsedEventHandler(CronometroEmail_Elapsed);
            BaseApp.IniciarTemporizadorEmail();
        }

        /// <summary>
        /// Async void, so it returns to its caller at the first await and keeps polling in the
        /// background; no caller waits for it, and nothing cancels it.
        /// </summary>
        private async void IniciarTemporizadorLocal()
        {
            IsVisibleBtnReenviar = false;
            IsVisibleTemporizador = true;

            if (!String.IsNullOrEmpty(Celular))
            {
                // Re-reads the static counter on every pass, picking up the timer handler's
                // decrements. The loop exits before a zero is ever displayed, so the last text
                // shown is the final positive value.
                while (BaseApp.tempoCronometroGlobalSMS > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        TextoTempoRestante = BaseApp.tempoCronometroGlobalSMS.ToString();
                    });
                    await Task.Delay(1000);
                }
            }
            else if (!String.IsNullOrEmpty(Email))
            {
                while (BaseApp.tempoCronometroGlobalEmail > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        TextoTempoRestante = BaseApp.tempoCronometroGlobalEmail.ToString();
                    });

                    await Task.Delay(1000);
                }
            }

            // Reached once the counter is zero or below, which lets the user ask for a new code.
            IsVisibleBtnReenviar = true;
            IsVisibleTemporizador = false;
        }

        async void Validar()
        {
            // A null box adds nothing, so one empty box makes the string shorter than 6; text that
            // is not numeric fails TryParse. Both cases only show the alert.
            string digitos = Digito1 + Digito2 + Digito3 + Digito4 + Digito5 + Digito6;

            if (digitos.Length < 6 || !int.TryParse(digitos, out int digitosInt))
            {
                await pagina.DisplayAlert("", "Por favor, preencha todos os dígitos corretamente.", "OK");
                return;
            }

            try
            {
                // Shown before any API call; the finally block hides it on every exit, including
                // the early returns.
                base.ExibirCaixaProcessamento();

                var apiTokenAutenticacao2Fatores = new APITokenAutenticacao2Fatores();

                // Null means the typed code matched no token for this dependent.
                var token = await apiTokenAutenticacao2Fatores.buscaTokenAutenticacao2Fatores(Dependente.id, digitos);

                if (token == null)
                {
                    await pagina.DisplayAlert("", "O token informado está inválido.", "OK");
                    return;
                }

                // A null expirado is treated as not expired.
                if (token.expirado.GetValueOrDefault())
                {
                    await pagina.DisplayAlert("", "O token expirou, por favor enviar novamente.", "OK");
                    return;
                }

                // Uses the idToken from the lookup, not the typed digits.
                if (await apiTokenAutenticacao2Fatores.validarTokenAutenticacao2Fatores(Dependente.id, token.idToken, Dependente.cpf))
                {
                    // The credential is the first letter of nome plus the first three characters
                    // of cpf after removing everything except digits and commas, e.g. "Ana" and
                    // "123.456.789-00" give "A123". It is encrypted, and any "+" becomes "%2B" so
                    // it survives URL encoding.
                    await new APIAutenticacao().autenticarUsuario(Dependente.cpf, Criptografia.EncriptarInterno(Dependente.nome.Substring(0, 1) + Regex.Replace(Dependente.cpf, "[^0-9,]", "").Substring(0, 3)).Replace("+", "%2B"), "", 0);

                    // Replacing MainPage discards the current navigation stack, so Back cannot
                    // return here. The same plain "A123"-style value is passed to the password
                    // page.
                    Application.Current.MainPage = new NavigationPage(new PagTrocarSenha(Dependente.cpf, Dependente.nome.Substring(0, 1) + Regex.Replace(Dependente.cpf, "[^0-9,]", "").Substring(0, 3), true, true));
                }
                else
                    await pagina.DisplayAlert("", "O token informado está inválido.", "OK");
            }
            catch (Exception ex)
            {
                // Any failure from the APIs or the page is shown to the user as its raw exception
                // message.
                await pagina.DisplayAlert("", ex.Message, "OK");
            }
            finally
            {
                base.OcultarCaixaProcessamento();
            }
        }

        /// <summary>
        /// Sends a fresh code over the same channel chosen in the constructor.
        /// </summary>
        async void Reenviar()
        {
            try
            {
                base.ExibirCaixaProcessamento();

                var apiTokenAutenticacao2Fatores = new APITokenAutenticacao2Fatores();

                if(await apiTokenAutenticacao2Fatores.enviarTokenAutenticacao2Fatores(Dependente.id, Dependente.cdAssociadoTitular, Email, Celular))
                {
                    // Cleared only after the send succeeds, so a failed send keeps what the user
                    // typed.
                    Digito6 = "";
                    Digito5 = "";
                    Digito4 = "";
                    Digito3 = "";
                    Digito2 = "";
                    Digito1 = "";

                    IsVisibleBtnReenviar = false;
                    IsVisibleTemporizador = true;

                    // Unlike the constructor, this always resets the global counter to 60 and
                    // restarts the timer, even if one is running.
                    if (!string.IsNullOrEmpty(Celular))
                        IniciarTemporizadorGlobalSMS();
                    else if (!string.IsNullOrEmpty(Email))
                        IniciarTemporizadorGlobalEmail();

                    // Restarts the polling loop, which hides the resend button again until the new
                    // countdown reaches zero.
                    IniciarTemporizadorLocal();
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
                base.OcultarCaixaProcessamento();
            }
        }

        /// <summary>
        /// Registered by IniciarTemporizadorGlobalSMS as BaseApp's Elapsed handler. It stops the
        /// shared timer at zero, which lets the constructor's Enabled check start it again later.
        /// </summary>
        void CronometroSMS_Elapsed(object sender, ElapsedEventArgs e)
        {
            BaseApp.tempoCronometroGlobalSMS--;

            if (BaseApp.tempoCronometroGlobalSMS <= 0)
                BaseApp.cronometroGlobalSMS.Stop();
        }

        /// <summary>
        /// Email counterpart of CronometroSMS_Elapsed, acting on the email counter and timer.
        /// </summary>
        void CronometroEmail_Elapsed(object sender, ElapsedEventArgs e)
        {
            BaseApp.tempoCronometroGlobalEmail--;

            if (BaseApp.tempoCronometroGlobalEmail <= 0)
                BaseApp.cronometroGlobalEmail.Stop();
        }
    }
}
