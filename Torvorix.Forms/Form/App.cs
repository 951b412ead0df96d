/*
 * Chooses the app's first screen and its startup prompts, and builds the side menu from feature
 * flags. The constructor passes the defaults from configuracoesPadrao to the base class.
 * inicializar reads that configuration together with the inherited session state (usuarioLogado
 * and the biometric flags) to set MainPage. It then may queue a contact-update popup and an
 * app-rating popup. carregarMenuItensPadrao only appends to the configuration's menu list, so the
 * order of its calls is the order of the list.
 */
using S4EMobile.Core.Configuracao;
using S4EMobile.Planos.Associado;
using S4EMobile.Associado.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Torvorix.Forms.Pages;
using Torvorix.Forms.Form;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.Fingerprint;
using S4EMobile.Associado.Apis;
using MenuItem = S4EMobile.Core.Configuracao.MenuItem;
using Menu = S4EMobile.Core.Configuracao.Menu;

namespace Torvorix.Forms.Form
{
    public class App : BaseApp
    {
        /// <summary>
        /// configuracoesPadrao is static, so it can run inside the base constructor call before
        /// this instance exists.
        /// </summary>
        public App() : base(configuracoesPadrao())
        {
        }

        /// <summary>
        /// In every branch MainPage is assigned before the first await, so the root page is already
        /// in place when control first returns to the caller. Popups pushed after an await appear
        /// later, over that page.
        /// </summary>
        public async override void inicializar()
        {
            if (usuarioLogado is not null)
            {
                // The flags are tested in order, so usarMasterPage wins over usarTabbedPage when
                // both are set.
                if (configuracoes.usarMasterPage)
                {
                    // paginaMaster must name a MasterDetailPage subtype with a parameterless
                    // constructor, or CreateInstance or the cast throws.
                    MasterDetailPage masterDetailPage = (MasterDetailPage)Activator.CreateInstance(configuracoes.paginaMaster);

                    masterDetailPage.Detail = new NavigationPage((Page)Activator.CreateInstance(configuracoes.paginaInicial));
                    // Starts with the master pane closed, so the detail page shows first.
                    masterDetailPage.IsPresented = false;

                    MainPage = masterDetailPage;
                }
                else if (configuracoes.usarTabbedPage)
                {
                    // Three cases. If solicitaBiometriaOuSenha is null and the activation prompt
                    // has not been shown, the activation popup is offered. If it is true, a splash
                    // page is pushed modally. Otherwise the plain page is used. For example, null
                    // with exibiuAtivacaoBiometriaOuSenha true fails this test, and
                    // GetValueOrDefault turns null into false at the next test, so it lands in the
                    // final else.
                    if (solicitaBiometriaOuSenha is null && !exibiuAtivacaoBiometriaOuSenha.GetValueOrDefault())
                    {
                        MainPage = new NavigationPage((Page)Activator.CreateInstance(configuracoes.paginaPrincipal));
                        // The prompt is skipped on devices where the fingerprint plugin reports no
                        // usable authentication. The true argument also lets alternative
                        // authentication count.
                        if(await CrossFingerprint.Current.IsAvailableAsync(true))
                        {
                            // Uses the Rg.Plugins popup stack, not the navigation modal stack used
                            // for the splash page below.
                            await PopupNavigation.Instance.PushAsync(new PagModalAtivarDesbloqueioPorBiometriaOuSenha(), true);
                        }
                    }
                    else if (solicitaBiometriaOuSenha.GetValueOrDefault())
                    {
                        MainPage = new NavigationPage((Page)Activator.CreateInstance(configuracoes.paginaPrincipal));
                        if(await CrossFingerprint.Current.IsAvailableAsync(true))
                        {
                            await MainPage.Navigation.PushModalAsync(new PagSplashScreen("logo_ans", "#0f0067"), true);
                        }
                    }
                    else
                    {
                        // Unlike the matching case in the non-tabbed branch, the main page here is
                        // not wrapped in a NavigationPage.
                        MainPage = (Page)Activator.CreateInstance(configuracoes.paginaPrincipal);
                    }
                }
                else
                {
                    // Follows the same three-way rule as the tabbed branch; only the final case
                    // differs.
                    if (solicitaBiometriaOuSenha is null && !exibiuAtivacaoBiometriaOuSenha.GetValueOrDefault())
                    {
                        MainPage = new NavigationPage((Page)Activator.CreateInstance(configuracoes.paginaPrincipal));
                        if(await CrossFingerprint.Current.IsAvailableAsync(true))
                        {
                            await PopupNavigation.Instance.PushAsync(new PagModalAtivarDesbloqueioPorBiometriaOuSenha(), true);
                        }
                    }
                    else if (solicitaBiometriaOuSenha.GetValueOrDefault())
                    {
                        MainPage = new NavigationPage((Page)Activator.CreateInstance(configuracoes.paginaPrincipal));
                        if(await CrossFingerprint.Current.IsAvailableAsync(true))
                        {
                            await MainPage.Navigation.PushModalAsync(new PagSplashScreen("logo_ans", "#0f0067"), true);
                        }
                    }
                    else
                    {
                        MainPage = new NavigationPage((Page)Activator.CreateInstance(configuracoes.paginaPrincipal));
                    }
                }

                // Contact updates apply only when the feature is on. If they are limited by
                // AtualizacaoContatosApenasTitular, the user also needs codigoGrauParentesco equal
                // to 1. For example, limited plus code 2 skips the block, while limited plus code
                // 1 or unlimited enters it.
                if (configuracoes.ConfigApp.ExigeAtualizacaoContatosAppAssociado.GetValueOrDefault() == true &&
                    !(configuracoes.AtualizacaoContatosApenasTitular == true && usuarioLogado.codigoGrauParentesco != 1))
                {
                    // On a first access the popup is shown without asking the server. Later
                    // accesses go through the server check below.
                    if (usuarioLogado.primeiroAcessoApp.GetValueOrDefault() == true)
                    {
                        PopupPage pagina;
                        // A configured pagAtualizarContato type replaces the default page. It must
                        // derive from PopupPage with a parameterless constructor.
                        if(configuracoes.pagAtualizarContato is null)
                        {
                            pagina = new PagAtualizarContato();
                        }
                        else
                        {
                            pagina = (PopupPage)Activator.CreateInstance(configuracoes.pagAtualizarContato);
                        }

                        // The push is started but not awaited, so inicializar goes on to the
                        // rating check without waiting for this popup.
                        Task.Run(async () => {

                            await PopupNavigation.Instance.PushAsync(pagina, true);
                        });
                    }
                    else
                    {
                        // A null, zero or negative interval turns the server check off entirely.
                        // For example, 0 makes the else branch do nothing.
                        if (configuracoes.ConfigApp.DiasIntervaloAtualizacaoContatos is not null &&
                            configuracoes.ConfigApp.DiasIntervaloAtualizacaoContatos > 0)
                        {
                            Task.Run(async () => {

                                var apiAutenticacao = new APIAutenticacao();
                                // Only a positive codigoDependente is sent. Null or 0 skips the
                                // request.
                                if (usuarioLogado.codigoDependente is not null && usuarioLogado.codigoDependente > 0)
                                {
                                    // The server decides whether this dependent must update
                                    // contacts now. The popup is built only when the answer is
                                    // true.
                                    if (await apiAutenticacao.exigeAtualizacaoContato(usuarioLogado.codigoDependente.Value))
                                    {
                                        PopupPage paginaContato;
                                        if (configuracoes.pagAtualizarContato is null)
                                        {
                                            paginaContato = new PagAtualizarContato();
                                        }
                                        else
                                        {
                                            paginaContato = (PopupPage)Activator.CreateInstance(configuracoes.pagAtualizarContato);
                                        }

                                        await PopupNavigation.Instance.PushAsync(paginaContato, true);
                                    }
                                }
                            });
                        }
                    }
                }

                if (configuracoes.ConfigApp.ExibeAvaliacaoApp.GetValueOrDefault() == true)
                {
                    // Convert.ToInt32 turns a null setting into 0 instead of throwing.
                    var esperaMeses = Convert.ToInt32(configuracoes.ConfigApp.QtdMesesEnvioAvaliacaoApp);
                    // This call is awaited, unlike the contact check. So it runs only after
                    // MainPage is set and after any awaited activation popup or splash push.
                    var avaliacao = await new APIAvaliacao().exigeEnvioAvaliacaoApp(esperaMeses);

                    if (avaliacao.liberarEnvio == true)
                    {
                        // The page is told only whether a previous submission date exists, not the
                        // date itself.
                        PagAvaliacaoApp pagAvaliacao = new PagAvaliacaoApp(avaliacao.dataUltimoEnvio.HasValue);
                        await PopupNavigation.Instance.PushAsync(pagAvaliacao, true);
                    }
                }
            }
            else
            {
                // Without a logged-in user, LgpdAceita is reset to false and the login page starts
                // inside a NavigationPage.
                LgpdAceita = false;
                MainPage = new NavigationPage((Page)Activator.CreateInstance(configuracoes.paginaLogin));
            }
        }

        /// <summary>
        /// Each call appends to the existing item list without clearing it, so calling it twice
        /// duplicates every item. Optional entries depend on ConfigApp flags. Troca Senha,
        /// Configurações and Sair are always added, in that relative order.
        /// </summary>
        public override void carregarMenuItensPadrao(Configuracoes configuracoes)
        {
            // ExibeCarteira and the flags through ExibeContatos are read directly.
            // ExibeCoberturaAppAssociado and ExibeUtilitariosAppAssociado go through
            // GetValueOrDefault, so a null value there hides the item.
            if (configuracoes.ConfigApp.ExibeCarteira)
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "ic_carteirinha",
                    Titulo = "Carteirinha Digital",
                    Tipo = typeof(PagCarteiraDigital),
                    Comando = "cartao_virtual"
                });
            }

            if (configuracoes.ConfigApp.ExibeRedeAtendimento)
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "ic_encontrarDentista",
                    Titulo = "Encontrar Dentista",
                    Tipo = typeof(PagBuscaDentista),
                    Comando = "redeAtendimento"
                });
            }

            if (configuracoes.ConfigApp.ExibeFaturas)
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "ic_pagamento",
                    Titulo = "Pagamentos",
                    Tipo = typeof(PagPagamento),
                    Comando = "pagameto"
                });
            }

            if (configuracoes.ConfigApp.ExibeFichaClinica)
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "ic_procedimentos",
                    Titulo = "Procedimentos",
                    Tipo = typeof(PagProcedimentos),
                    Comando = "procedimento"
                });
            }

            if (configuracoes.ConfigApp.ExibeIr)
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "ic_imposto",
                    Titulo = "Imposto de Renda",
                    Tipo = typeof(PagImposto),
                    Comando = "imposto"
                });
            }

            if (configuracoes.ConfigApp.ExibeConvenios)
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "ic_beneficio",
                    Titulo = "Rede de descontos",
                    Tipo = typeof(PagBeneficios),
                    Comando = "beneficio"
                });
            }

            if (configuracoes.ConfigApp.ExibeSolicitacoes)
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "ic_mensagem",
                    Titulo = "Fale conosco (CRM)",
                    Tipo = typeof(PagFaleConosco),
                    Comando = "faleconosco"
                });
            }

            if (configuracoes.ConfigApp.ExibeContatos)
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "baseline_phone_in_talk_black_18",
                    Titulo = "Fale conosco",
                    Tipo = typeof(PagContato),
                    Comando = "contato"
                });
            }

            // Added regardless of any ConfigApp flag.
            configuracoes.aplicacao.menu.itens.Add(new MenuItem
            {
                Icone = "baseline_vpn_key_black_18",
                Titulo = "Troca Senha",
                Tipo = typeof(PagTrocarSenha),
                Comando = "senha"
            });

            if (configuracoes.ConfigApp.ExibeCoberturaAppAssociado.GetValueOrDefault())
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "carencia_cobertura_black",
                    Titulo = "Cobertura",
                    Tipo = typeof(S4EMobile.Planos.Associado.Pages.PagCobertura),
                    Comando = "cobertura"
                });
            }

            if (configuracoes.ConfigApp.ExibeUtilitariosAppAssociado.GetValueOrDefault())
            {
                configuracoes.aplicacao.menu.itens.Add(new MenuItem
                {
                    Icone = "ic_utilitariosLateral",
                    Titulo = "Utilitários",
                    Tipo = typeof(S4EMobile.Planos.Associado.Pages.PagUtilitarios),
                    Comando = "utilitarios"
                });
            }

            configuracoes.aplicacao.menu.itens.Add(new MenuItem
            {
                Icone = "ic_configuracoes",
                Tipo = typeof(PagConfiguracoes),
                Titulo = "Configurações",
                Comando = "Configurações"
            });

            // No Tipo is set, so Tipo keeps its default and whatever handles the menu must act on
            // the Comando value alone for this item.
            configuracoes.aplicacao.menu.itens.Add(new MenuItem
            {
                Icone = "ic_sair",
                Titulo = "Sair",
                Comando = "Sair"
            });
        }

        /// <summary>
        /// Returns a new object on each call. usarMasterPage is false, so with these defaults
        /// inicializar takes the tabbed or plain branch unless the configuration is changed later.
        /// Page types given here are created through Activator.CreateInstance, so each needs a
        /// parameterless constructor.
        /// </summary>
        public static Configuracoes configuracoesPadrao()
        {
            return new Configuracoes
            {
                usarMasterPage = false,
                paginaMaster = typeof(PagMaster),
                paginaPrincipal = typeof(PagMenuPrincipal),
                paginaInicial = typeof(PagInicial),
                paginaLogin = typeof(PagLogin),
                pagPagamentoCartao = typeof(PagPagamentoCartao),
                webApi = "https://associado.example/Mobile/UsuarioPlano.svc",
                webApp = "https://associado.example",
                webApiV2 = "https://associado.example/v2/api",
                webApiPlano = "https://associado.example",
                conhecaoNos = " Conheça a TorvoRix!",
                aplicacao = new Aplicacao()
                {
                    corPadrao = "#282A62",
                    descricao = "Associado",
                    nome = "Torvorix Associado",
                    site = "https://associado.example",
                    menu = new Menu()
                    {
                        usuarioFundoCor = "#282A62",
                        usuarioTextoCor = "#ffffff",
                        textoCor = "#000000",
                        rodapeTextoCor = "#000000"
                    }
                }
            };
        }
    }
}
