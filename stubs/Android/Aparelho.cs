// The stand-in device: plays an Android phone for the app. It runs the UI thread, plays the renderer's part
// in the pages' lifecycle (appearing, focus, alerts and action sheets, drawing a view to an image), prints
// what comes on screen, and lets a person (the launcher) or a test touch the screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using S4EMobile.Core.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    public static partial class Aparelho
    {
        /// <summary>The phone's screen, in device-independent units.</summary>
        public static readonly Rectangle Tela = new Rectangle(0, 0, 411, 891);

        private static readonly PropertyInfo plataformaHabilitada = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        private static readonly BlockingCollection<(SendOrPostCallback, object)> fila = new BlockingCollection<(SendOrPostCallback, object)>();
        private static Thread threadUi;
        private static ContextoUi contexto;
        private static List<Page> telaAnterior = new List<Page>();
        private static Page popupAnterior;

        /// <summary>Every alert and action sheet shown, as "título: mensagem".</summary>
        public static List<string> Alertas { get; } = new List<string>();
        /// <summary>Answers for the next alerts (true = accept button); without one, the accept button is pressed.</summary>
        public static ConcurrentQueue<bool> RespostasAlerta { get; } = new ConcurrentQueue<bool>();
        /// <summary>Buttons to press on the next action sheets; without one, Cancel is pressed.</summary>
        public static ConcurrentQueue<string> RespostasMenu { get; } = new ConcurrentQueue<string>();
        /// <summary>Exceptions that reached the UI thread unhandled (the app would have crashed).</summary>
        public static List<Exception> Erros { get; } = new List<Exception>();
        /// <summary>Where the device prints what comes on screen.</summary>
        public static Action<string> Saida { get; set; } = Console.WriteLine;

        public static bool NaThreadUi => Thread.CurrentThread == threadUi;

        /// <summary>Switches the phone on: the UI thread, the pt-BR culture of the app's users, the printers.</summary>
        public static void Ligar()
        {
            if (threadUi != null)
                return;
            var cultura = CultureInfo.GetCultureInfo("pt-BR");
            CultureInfo.DefaultThreadCurrentCulture = cultura;
            CultureInfo.DefaultThreadCurrentUICulture = cultura;
            CultureInfo.CurrentCulture = cultura;
            var pronto = new ManualResetEventSlim();
            threadUi = new Thread(() =>
            {
                NovoContexto();
                pronto.Set();
                foreach (var (acao, estado) in fila.GetConsumingEnumerable())
                {
                    try
                    {
                        acao(estado);
                        AtualizarTela();
                    }
                    catch (Exception ex)
                    {
                        Erros.Add(ex);
                        Saida("[erro] " + ex);
                    }
                }
            }) { IsBackground = true, Name = "UI" };
            threadUi.Start();
            pronto.Wait();

            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Aparelho), Page.AlertSignalName, (pagina, args) => ResponderAlerta(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Aparelho), Page.ActionSheetSignalName, (pagina, args) => ResponderMenu(args));
            DeviceState.UriOpened += uri => Saida("[abre] " + uri);
            CrossFingerprint.Device.Prompted += titulo => Saida("[biometria] " + titulo);
            PopupNavigation.Instance.Pushed += (s, e) => Habilitar(e.Page);
        }

        /// <summary>Launches the app as Android does: the activity marked MainLauncher in the installed head.</summary>
        public static void AbrirApp(Assembly cabeca)
        {
            Ligar();
            var tipo = cabeca.GetTypes().Single(t => t.GetCustomAttribute<App.ActivityAttribute>()?.MainLauncher == true);
            Executar(() =>
            {
                NovoContexto();
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync(false);
                telaAnterior = new List<Page>();
                ((App.Activity)Activator.CreateInstance(tipo)).Lancar(null);
            });
        }

        /// <summary>Each run of the app gets its own UI context, so handlers left running by an earlier run don't count as its work.</summary>
        private static void NovoContexto()
        {
            contexto = new ContextoUi();
            SynchronizationContext.SetSynchronizationContext(contexto);
            DeviceState.MainThreadContext = contexto;
        }

        /// <summary>Called by LoadApplication: the device follows the application's pages from now on.</summary>
        internal static void Conectar(Application aplicacao)
        {
            aplicacao.DescendantAdded += (s, e) => Habilitar(e.Element);
            aplicacao.ModalPushing += (s, e) => Habilitar(e.Modal);
            aplicacao.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && aplicacao.MainPage != null)
                    Habilitar(aplicacao.MainPage);
            };
        }

        /// <summary>Runs on the UI thread and waits for it; exceptions come back to the caller.</summary>
        public static T Executar<T>(Func<T> funcao)
        {
            if (NaThreadUi)
                return funcao();
            var resultado = default(T);
            Exception erro = null;
            using (var feito = new ManualResetEventSlim())
            {
                Postar(() =>
                {
                    try { resultado = funcao(); }
                    catch (Exception ex) { erro = ex; }
                    finally { feito.Set(); }
                });
                feito.Wait();
            }
            if (erro != null)
                throw erro;
            return resultado;
        }

        public static void Executar(Action acao) => Executar(() => { acao(); return 0; });

        internal static void Postar(Action acao) => fila.Add((_ => acao(), null));

        /// <summary>Waits until the condition (checked on the UI thread) holds, or fails with what is on screen.</summary>
        public static void Esperar(Func<bool> condicao, int milissegundos = 15000, string oQue = null)
        {
            var limite = DateTime.UtcNow.AddMilliseconds(milissegundos);
            while (!Executar(condicao))
            {
                if (DateTime.UtcNow > limite)
                    throw new TimeoutException($"Esperou {oQue ?? "a condição"}; na tela: {Descrever(PaginaAtual())}; alertas: {string.Join(" | ", Alertas)}");
                Thread.Sleep(20);
            }
        }

        /// <summary>Waits until the UI thread has had nothing to do for a moment.</summary>
        /// <remarks>Handlers still awaiting (async void) count as work, up to a second, since a countdown's loop runs on.</remarks>
        public static void Aguardar(int quietoMs = 150)
        {
            var quieto = 0;
            var limite = DateTime.UtcNow.AddSeconds(1);
            while (quieto < quietoMs)
            {
                Executar(() => { });
                Thread.Sleep(25);
                quieto = fila.Count == 0 && (contexto.Operacoes == 0 || DateTime.UtcNow > limite) ? quieto + 25 : 0;
            }
        }

        /// <summary>The page the member sees: the top popup, else the top modal, else the main page, down to the shown child.</summary>
        public static Page PaginaAtual()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
                return popups[popups.Count - 1];
            var cadeia = CadeiaVisivel();
            return cadeia.Count == 0 ? null : cadeia[cadeia.Count - 1];
        }

        /// <summary>The pages shown, from the main page (or top modal) down to the shown child.</summary>
        public static List<Page> CadeiaVisivel()
        {
            var cadeia = new List<Page>();
            var app = Application.Current;
            var pagina = app?.MainPage;
            if (pagina == null)
                return cadeia;
            var modais = pagina.Navigation.ModalStack;
            if (modais.Count > 0)
                pagina = modais[modais.Count - 1];
            while (pagina != null)
            {
                cadeia.Add(pagina);
                pagina = pagina is NavigationPage navegacao ? navegacao.CurrentPage
                    : pagina is TabbedPage abas ? abas.CurrentPage
                    : pagina is MasterDetailPage mestre ? mestre.Detail
                    : null;
            }
            return cadeia;
        }

        /// <summary>Sends Appearing/Disappearing as a renderer does, and prints each page that comes on screen.</summary>
        private static void AtualizarTela()
        {
            var cadeia = CadeiaVisivel();
            if (!cadeia.SequenceEqual(telaAnterior))
            {
                foreach (var pagina in telaAnterior.Where(p => !cadeia.Contains(p)).Reverse())
                    pagina.SendDisappearing();
                var novas = cadeia.Where(p => !telaAnterior.Contains(p)).ToList();
                telaAnterior = cadeia;
                foreach (var pagina in novas)
                {
                    Habilitar(pagina);
                    if (pagina.Bounds.Width <= 0)
                        pagina.Layout(Tela);
                    pagina.SendAppearing();
                }
                if (cadeia.Count > 0)
                    Saida("[tela] " + string.Join(" > ", cadeia.Where(p => !(p is NavigationPage)).Select(Descrever)));
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != popupAnterior)
            {
                popupAnterior = popup;
                if (popup != null)
                    Saida("[popup] " + Descrever(popup));
            }
        }

        public static string Descrever(Page pagina) => pagina == null ? "(nada)" : pagina.GetType().Name + (string.IsNullOrEmpty(pagina.Title) ? "" : " - " + pagina.Title);

        /// <summary>Connects an element and its descendants to the platform, as renderers do when they draw them.</summary>
        private static void Habilitar(Element raiz)
        {
            foreach (var elemento in new[] { raiz }.Concat(raiz.Descendants()).ToList())
            {
                if (!(elemento is VisualElement visual) || visual.IsPlatformEnabledValue())
                    continue;
                plataformaHabilitada.SetValue(visual, true);
                // A collection's header and footer views join it when drawn, taking its binding context.
                if (visual is StructuredItemsView colecao)
                    foreach (var vista in new[] { colecao.Header, colecao.Footer }.OfType<View>().Where(v => v.Parent == null))
                        colecao.AddLogicalChild(vista);
                visual.FocusChangeRequested += MudarFoco;
                if (visual is S4EStackLayout desenhavel)
                    desenhavel.OnDrawing = aoDesenhar => aoDesenhar(Imagem.EmBranco((int)Math.Max(desenhavel.Width, 1), (int)Math.Max(desenhavel.Height, 1)));
            }
        }

        private static bool IsPlatformEnabledValue(this VisualElement visual) => (bool)plataformaHabilitada.GetValue(visual);

        private static VisualElement focado;

        private static void MudarFoco(object sender, VisualElement.FocusRequestArgs e)
        {
            var elemento = (VisualElement)sender;
            if (e.Focus && focado != null && focado != elemento)
                focado.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            elemento.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            focado = e.Focus ? elemento : null;
            e.Result = true;
        }

        private static void ResponderAlerta(AlertArguments args)
        {
            var botoes = args.Accept == null ? $"[{args.Cancel}]" : $"[{args.Accept}/{args.Cancel}]";
            Alertas.Add($"{args.Title}: {args.Message}");
            var resposta = RespostasAlerta.TryDequeue(out var r) ? r : args.Accept != null;
            Saida($"[alerta] {args.Title}: {args.Message} {botoes} -> {(resposta ? args.Accept : args.Cancel)}");
            // The member answers once the alert is drawn, on a later turn of the UI thread, as a touch comes.
            Postar(() => args.SetResult(resposta && args.Accept != null));
        }

        private static void ResponderMenu(ActionSheetArguments args)
        {
            var resposta = RespostasMenu.TryDequeue(out var r) ? r : args.Cancel;
            Alertas.Add($"{args.Title}: {string.Join(", ", args.Buttons)}");
            Saida($"[menu] {args.Title}: [{string.Join(", ", args.Buttons)}] -> {resposta}");
            Postar(() => args.SetResult(resposta));
        }

        /// <summary>The UI thread's context: continuations of the app's awaits run back on the UI thread.</summary>
        private sealed class ContextoUi : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => fila.Add((d, state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (NaThreadUi)
                    d(state);
                else
                    Executar(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;

            private int operacoes;

            /// <summary>The app's async void handlers started in this run of the app and not yet finished.</summary>
            public int Operacoes => Volatile.Read(ref operacoes);

            public override void OperationStarted() => Interlocked.Increment(ref operacoes);

            public override void OperationCompleted() => Interlocked.Decrement(ref operacoes);
        }
    }
}
