/*
 * Main tabbed screen shown after login. The constructor first adds or removes the "troca_plano"
 * entry in the shared menu configuration, based on how many plans the user has. It then fills the
 * side menu list, the messages list and a three-column grid of home tiles, binds the page to a
 * DependenteViewModel and starts loading its data. A single selection handler turns a tapped
 * MenuItem into navigation: it either handles a special Comando directly or builds the target page
 * from MenuItem.Tipo and Parametros by reflection. A plan switch updates BaseApp.usuarioLogado and
 * then calls TrocaPlano to refresh the header labels and the view model. The remaining handlers
 * open the configured social, WhatsApp and banner links.
 */
using Torvorix.Forms.Form.Controls;
using Torvorix.Forms.ViewModels;
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.Pages;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core;
using S4EMobile.Core.Configuracao;
using S4EMobile.Core.Controls;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado;
using S4EMobile.Planos.Associado.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagMenuPrincipal : TabbedPage
    {
        /// <summary>
        /// Reads BaseApp.usuarioLogado and BaseApp.configuracoes, so a logged-in user with
        /// listaPlanos and a non-null codigoDependente must already be set; codigoDependente.Value
        /// throws if it is null.
        /// </summary>
        public PagMenuPrincipal()
        {
            // An empty back-button title means pages pushed from here show only the back arrow,
            // with no text.
            NavigationPage.SetBackButtonTitle(this, "");

            // The "troca_plano" entry lives in the shared configuration list. The FirstOrDefault
            // check keeps it from being inserted twice when this page is built again, and it is
            // placed at index 0 so it appears first.
            if (BaseApp.usuarioLogado.listaPlanos.Count > 1)
            {
                if (BaseApp.configuracoes.aplicacao.menu.itens.FirstOrDefault(obj => obj.Comando == "troca_plano") == null)
                {
                    var configuracoes = BaseApp.configuracoes;
                    configuracoes.aplicacao.menu.itens.Insert(0, new S4EMobile.Core.Configuracao.MenuItem()
                    {
                        Icone = "baseline_swap_horiz_black_18",
                        Titulo = "Planos Contratados",
                        Comando = "troca_plano"
                    });
                    BaseApp.configuracoes = configuracoes;
                }
            }
            else
            {
                var configuracoes = BaseApp.configuracoes;
                // Matches are copied with ToList before removal, because removing items from a
                // List while enumerating it directly would throw.
                configuracoes.aplicacao.menu.itens.Where(obj => obj.Comando == "troca_plano").ToList().ForEach(item => configuracoes.aplicacao.menu.itens.Remove(item));
                BaseApp.configuracoes = configuracoes;
            }

            InitializeComponent();
            ltvItens.ItemTemplate = CriarTemplateItemMenu();
            crvBanners.ItemTemplate = CriarTemplateBanner();
            // The side menu is bound straight to the configuration list, so the plan-switch entry
            // added or removed above shows up here.
            ltvItens.ItemsSource = BaseApp.configuracoes.aplicacao.menu.itens;

            ltvMensagem.ItemsSource = CarregaMenuMensagens();
            lbl_nome.Text = BaseApp.usuarioLogado.nome;
            lbl_codigo.Text = BaseApp.usuarioLogado.codigoDependente.Value.ToString();

            dependenteViewModel = new DependenteViewModel();
            dependenteViewModel.pagina = pagPerfil;
            dependenteViewModel.ConfiguraSociais();
            // The four loads are started together but not awaited, so the constructor returns
            // while they are still running and the bound view fills in as they finish.
            Task.WhenAll(dependenteViewModel.CarregaImagens(), dependenteViewModel.CarregaDadosDependenteForm(), dependenteViewModel.CarregarFoto(), dependenteViewModel.CarregaDadosEconomia());
            BindingContext = dependenteViewModel;
            // Opens on the second tab, so the XAML must define at least two children.
            CurrentPage = Children[1];

            int numeroColunas = 3;
            // Ceiling division by the column count: for 8 tiles, 8 / 3 = 2 and 8 % 3 = 2, which is
            // non-zero, so 3 rows. CarregaMenuHome builds a new list on each call, but every call
            // reads the same flags and so returns the same count.
            int numeroLinhas = (CarregaMenuHome().Count / numeroColunas) + (CarregaMenuHome().Count % numeroColunas != 0 ? 1 : 0);
            for (int coluna = 1; coluna <= numeroColunas; coluna++)
            {
                grdMenu.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }
            for (int linha = 1; linha <= numeroLinhas; linha++)
            {
                grdMenu.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Absolute) });
            }

            // Tiles fill row by row. With 3 columns the fourth tile finds c == 3, so it moves to l
            // = 1, c = 0, which is the first cell of the second row.
            int l = 0, c = 0;
            foreach (var item in CarregaMenuHome())
            {
                if (c == numeroColunas)
                {
                    l++;
                    c = 0;
                }

                var smMenu = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical
                };

                var iconMenu = new ImageButton()
                {
                    Source = item.Icone,
                };
                // On iOS the icon gets a fixed 48x48 size, centered and stretched with Fill; on
                // other platforms it only keeps its aspect ratio inside whatever space the tile
                // gives it.
                if (Device.RuntimePlatform == "iOS")
                {
                    iconMenu.HeightRequest = 48;
                    iconMenu.WidthRequest = 48;
                    iconMenu.HorizontalOptions = LayoutOptions.Center;
                    iconMenu.VerticalOptions = LayoutOptions.Center;
                    iconMenu.Aspect = Aspect.Fill;
                }
                else
                {
                    iconMenu.Aspect = Aspect.AspectFit;
                }

                var TxtMenu = new Label()
                {
                    Text = item.Titulo,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = (Double)new FontSizeConverter().ConvertFromInvariantString("Small"),
                    TextColor = Color.White
                };

                iconMenu.BackgroundColor = Color.Transparent;
                // The tile runs the side menu's action for its command (GerarClickMenu); the icon lets
                // touches through to the tile.
                iconMenu.InputTransparent = true;
                var toque = new TapGestureRecognizer();
                GerarClickMenu(toque, item);
                smMenu.GestureRecognizers.Add(toque);

                smMenu.Children.Add(iconMenu);
                smMenu.Children.Add(TxtMenu);
                grdMenu.Children.Add(smMenu, c, l);

                c++;
            }

            //detalhe para trazer o menu para baixo por causa da notch do cel
            if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 14)
            {
                // The same 48-unit top offset is applied to the four tab containers, so all tabs
                // shift down by the same amount.
                pagMenu.Margin = new Thickness(0, 48, 0, 0);
                GrdInicio.Margin = new Thickness(0, 48, 0, 0);
                ltvMensagem.Margin = new Thickness(0, 48, 0, 0);
                GrdPerfil.Margin = new Thickness(0, 48, 0, 0);
            }
        }

        /// <summary>
        /// Runs every time the page comes back into view, so the navigation bar is hidden again
        /// after returning from a pushed page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasNavigationBar(this, false);
        }
        /// <summary>
        /// Fixed entries for the messages tab. They are handled by LtvItens_ItemSelectedAsync like
        /// the side menu, and "crmaberto" carries two constructor arguments in Parametros.
        /// </summary>
        private List<S4EMobile.Core.Configuracao.MenuItem> CarregaMenuMensagens()
        {
            var menu = new List<S4EMobile.Core.Configuracao.MenuItem>();
            menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
            {
                Icone = "ic_crm",
                Titulo = "Abrir CRM",
                Tipo = typeof(PagNovoChamado),
                Comando = "novocrm"
            });
            menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
            {
                Icone = "ic_crmAbertos",
                Titulo = "CRM Abertos",
                Tipo = typeof(PagFaleConosco),
                Comando = "crmaberto",
                Parametros = new object[] { "situacao", 1 }
            });
            menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
            {
                Icone = "ic_aviso",
                Titulo = "Avisos",
                Tipo = typeof(S4EMobile.Associado.Pages.PagNotificacao),
                Comando = "aviso"
            });

            return menu;
        }
        /// <summary>
        /// Builds the home tiles in a fixed order, adding only the ones whose ConfigApp flag is on.
        /// The last two flags are nullable, and GetValueOrDefault treats null as false.
        /// </summary>
        private List<S4EMobile.Core.Configuracao.MenuItem> CarregaMenuHome()
        {
            var menu = new List<S4EMobile.Core.Configuracao.MenuItem>();
            if (BaseApp.configuracoes.ConfigApp.ExibeCarteira)
                menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
                {
                    Icone = "ic_carteiraMenu",
                    Titulo = "Carteirinha",
                    Tipo = typeof(PagCarteiraDigital),
                    Comando = "cartao_virtual",
                    Parametros = new object[1]
                });
            if (BaseApp.configuracoes.ConfigApp.ExibeRedeAtendimento)
            {
                menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
                {
                    Icone = "ic_redeAtendimentoMenu",
                    Titulo = "Rede de Atendimento",
                    Tipo = typeof(PagBuscaDentista),
                    Comando = "redeAtendimento"
                });
            }
            if (BaseApp.configuracoes.ConfigApp.ExibeFaturas)
            {
                menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
                {
                    Icone = "ic_pagamentoMenu",
                    Titulo = "Pagamento",
                    Tipo = typeof(PagPagamento),
                    Comando = "pagamentos"
                });
            }
            if (BaseApp.configuracoes.ConfigApp.ExibeFichaClinica)
            {
                menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
                {
                    Icone = "ic_procedimentoMenu",
                    Titulo = "Procedimentos",
                    Tipo = typeof(PagProcedimentos),
                    Comando = "procedimentos"
                });
            }
            if (BaseApp.configuracoes.ConfigApp.ExibeConvenios)
            {
                menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
                {
                    Icone = "ic_beneficiosMenu",
                    Titulo = "Rede de Descontos",
                    Tipo = typeof(PagBeneficios),
                    Comando = "convenio"
                });
            }
            if (BaseApp.configuracoes.ConfigApp.ExibeSolicitacoes)
            {
                menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
                {
                    Icone = "ic_faleConoscoMenu",
                    Titulo = "Fale Conosco (CRM)",
                    Tipo = typeof(PagFaleConosco),
                    Comando = "chamados"
                });
            }
            if (BaseApp.configuracoes.ConfigApp.ExibeCoberturaAppAssociado.GetValueOrDefault())
            {
                menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
                {
                    Icone = "carencia_cobertura",
                    Titulo = "Cobertura",
                    Tipo = typeof(PagCobertura),
                    Comando = "cobertura"
                });
            }
            if (BaseApp.configuracoes.ConfigApp.ExibeUtilitariosAppAssociado.GetValueOrDefault())
            {
                menu.Add(new S4EMobile.Core.Configuracao.MenuItem()
                {
                    Icone = "ic_utilitariosMenu",
                    Titulo = "Utilitários",
                    Tipo = typeof(S4EMobile.Planos.Associado.Pages.PagUtilitarios),
                    Comando = "utilitarios"
                });
            }
            return menu;
        }

        /// <summary>
        /// Setting SelectedItem to null in the finally block raises this event again with a null
        /// item; the pattern match below skips that call.
        /// </summary>
        private async void LtvItens_ItemSelectedAsync(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem is S4EMobile.Core.Configuracao.MenuItem item)
                {
                    // The logout entry is recognised by its title, compared case-insensitively. It
                    // clears the user and replaces the whole navigation stack with the login page.
                    if (!string.IsNullOrEmpty(item.Titulo) && item.Titulo.ToLower() == "sair")
                    {
                        BaseApp.usuarioLogado = null;
                        Application.Current.MainPage = new NavigationPage(new PagLogin());
                        ltvItens.SelectedItem = null;
                        return;
                    }

                    if (item.Comando == "redeAtendimento")
                    {
                        // Rede de Atendimento opens only when GPS is enabled and a position with
                        // both Latitude and Longitude is available; otherwise the user gets an
                        // alert and no page is pushed.
                        if (DependencyService.Get<IDispositivo>().VerificarGPS())
                        {
                            Localizacao localizacao = await BaseApp.LocalizacaoUsuario();
                            if (localizacao != null && localizacao.Latitude != null && localizacao.Longitude != null)
                            {
                                await Navigation.PushAsync((Page)Activator.CreateInstance(item.Tipo));
                            }
                            else
                            {
                                await DisplayAlert("Atenção", "O seu dispositivo ainda não definiu sua localização, tente novamente em alguns instantes", "Ok");
                                return;
                            }
                        }
                        else
                        {
                            await DisplayAlert("Atenção", "Ative a localização para utilizar a Rede de Atendimento.", "Ok");
                            DependencyService.Get<IDispositivo>().NotificarGPS();
                            return;
                        }
                    }
                    else if (item.Comando == "troca_plano")
                    {
                        var usuario = BaseApp.usuarioLogado;
                        // Each option is labeled "[associadoId] planoNome" and the list is sorted
                        // by plan name. The label is the only link back to the plan, because the
                        // action sheet returns just the chosen text.
                        var planoSelecionado = await DisplayActionSheet("Selecione o plano:", "Cancelar", null, BaseApp.usuarioLogado.listaPlanos.OrderBy(sel => sel.planoNome).Select(sel => "[" + sel.associadoId.ToString() + "] " + sel.planoNome).ToArray());
                        // The same label is rebuilt to find the chosen plan. "Cancelar" or a null
                        // result matches nothing, because every label starts with "[".
                        var associadoPlanoSelecionado = BaseApp.usuarioLogado.listaPlanos.FirstOrDefault(obj => "[" + obj.associadoId.ToString() + "] " + obj.planoNome == planoSelecionado);
                        // Choosing the plan that is already active does nothing.
                        if (associadoPlanoSelecionado != null && usuario.codigoUsuario != associadoPlanoSelecionado.associadoId)
                        {
                            usuario.codigoUsuario = associadoPlanoSelecionado.associadoId;

                            // The API returns the people on the chosen plan. The one whose cpf
                            // matches the current user supplies the new codigoDependente, nome and
                            // idPlano; if none matches, those fields keep their old values.
                            foreach (var dependente in await new APIAutenticacao().alterarUsuarioList(BaseApp.usuarioLogado.tokenSessao, associadoPlanoSelecionado.associadoId))
                            {
                                if (usuario.cpf == dependente.cpf)
                                {
                                    usuario.codigoDependente = dependente.id;
                                    usuario.nome = dependente.nome;
                                    usuario.idPlano = dependente.idPlano;
                                }
                            }

                            // The updated user is stored before TrocaPlano runs, because
                            // TrocaPlano reads BaseApp.usuarioLogado to refresh the labels and the
                            // view model.
                            BaseApp.usuarioLogado = usuario;

                            await TrocaPlano();

                            await DisplayAlert("Troca de Plano", "Plano alterado com sucesso!", "OK");
                        }
                        return;
                    }
                    else if (item.Comando == "cartao_virtual")
                    {
                        var ehresponsavel = await new APICarteira().IsResponsavel();
                        // The non-short-circuit | means IsResponsavel has already been awaited in
                        // every case. Users with codigoGrauParentesco 1, or responsible users,
                        // pick a dependent first; everyone else goes straight to their own card.
                        if (BaseApp.usuarioLogado.codigoGrauParentesco.Value == 1 | ehresponsavel)
                        {
                            await Navigation.PushAsync(new PagDependentes(AcoesDependente.CARTEIRA_DIGITAL));
                        }
                        else
                        {
                            // Uses the first declared constructor and passes two arguments: the
                            // user's codigoDependente, converted to that constructor's first
                            // parameter type, and null. Invoke throws if the constructor does not
                            // take exactly two parameters.
                            var constructor = item.Tipo.GetConstructors().FirstOrDefault();
                            var parametro = new object[2];
                            parametro[0] = Convert.ChangeType(BaseApp.usuarioLogado.codigoDependente.Value, constructor.GetParameters()[0].ParameterType);
                            var page = (Page)constructor.Invoke(parametro);
                            await Navigation.PushAsync(page);
                        }
                        return;
                    }
                    else if (item.Comando == "cobertura")
                    {
                        // BaseApp.configuracoes.paginaDependentes, when set, replaces
                        // PagDependentes. It must have a constructor that accepts the COBERTURA
                        // action.
                        await Navigation.PushAsync(BaseApp.configuracoes.paginaDependentes != null ? (Page)Activator.CreateInstance(BaseApp.configuracoes.paginaDependentes, AcoesDependente.COBERTURA) : new PagDependentes(AcoesDependente.COBERTURA));
                        return;
                    }
                    else if (item.Parametros == null)
                    {
                        // With no Parametros, Tipo needs a public parameterless constructor.
                        await Navigation.PushAsync((Page)Activator.CreateInstance(item.Tipo));
                    }
                    else
                    {
                        // Picks the first constructor whose parameter count equals
                        // Parametros.Length. For "crmaberto", {"situacao", 1} selects a
                        // two-parameter constructor of PagFaleConosco, and each value is converted
                        // to that constructor's matching parameter type. If no constructor
                        // matches, constructorCorreto is null and the exception surfaces in the
                        // alert below.
                        var constructorCorreto = item.Tipo.GetConstructors().FirstOrDefault(obj => obj.GetParameters().Length == item.Parametros.Length);
                        var valoresParameters = new object[item.Parametros.Length];
                        for (int i = 0; i < constructorCorreto.GetParameters().Length; i++)
                        {
                            valoresParameters[i] = Convert.ChangeType(item.Parametros[i], constructorCorreto.GetParameters()[i].ParameterType);
                        }

                        var page = (Page)constructorCorreto.Invoke(valoresParameters);
                        await Navigation.PushAsync(page);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while navigating, including reflection and conversion errors, is
                // shown to the user as an alert instead of propagating.
                await DisplayAlert("Erro", ex.Message, "OK");
            }
            finally
            {
                ((ListView)sender).SelectedItem = null; // the messages tab shares this handler
            }
        }
        /// <summary>
        /// Runs its loads one after another and waits for them, unlike the constructor. It assumes
        /// codigoDependente was set by the plan switch.
        /// </summary>
        private async Task TrocaPlano()
        {
            lbl_nome.Text = BaseApp.usuarioLogado.nome;
            lbl_codigo.Text = BaseApp.usuarioLogado.codigoDependente.Value.ToString();

            dependenteViewModel.ConfiguraSociais();
            await dependenteViewModel.CarregaDadosDependenteForm(false);
            await dependenteViewModel.CarregaDadosEconomia();
        }

        /// <summary>
        /// Created once in the constructor and used as the page's BindingContext; TrocaPlano and
        /// the CEP and banner handlers all use this same instance.
        /// </summary>
        public DependenteViewModel dependenteViewModel { get; set; }
        public bool Clique { get; set; }

        /// <summary>
        /// Clique starts false, so the first text change after construction never starts a lookup.
        /// After that, any text exactly 8 characters long is passed to RecuperDadosCep.
        /// </summary>
        private async void TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Clique && txt_cep.Text.Length == 8)
            {
                await dependenteViewModel.RecuperDadosCep(txt_cep.Text, null);
            }
            Clique = true;
        }

        private async void Facebook_TappedAsync(object sender, EventArgs e)
        {
            try
            {
                // A null or malformed configured link makes the Uri constructor throw; the catch
                // shows the message through the application's MainPage. The other social handlers
                // below follow the same pattern with their own link.
                await Browser.OpenAsync(new Uri(BaseApp.configuracoes.ConfigApp.facebook), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Erro : ", ex.Message, "Ok");
            }
        }
        private async void Linkedin_TappedAsync(object sender, EventArgs e)
        {
            try
            {
                await Browser.OpenAsync(new Uri(BaseApp.configuracoes.ConfigApp.linkedin), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Erro : ", ex.Message, "Ok");
            }
        }
        private async void Instagram_TappedAsync(object sender, EventArgs e)
        {
            try
            {
                await Browser.OpenAsync(new Uri(BaseApp.configuracoes.ConfigApp.instagram), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Erro : ", ex.Message, "Ok");
            }
        }
        private async void Twitter_TappedAsync(object sender, EventArgs e)
        {
            try
            {
                await Browser.OpenAsync(new Uri(BaseApp.configuracoes.ConfigApp.twitter), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Erro : ", ex.Message, "Ok");
            }
        }
        private async void WhatsApp_TappedAsync(object sender, EventArgs e)
        {
            try
            {
                // An empty or missing number skips everything silently, with no alert.
                string numero = BaseApp.configuracoes.ConfigApp.whatsapp;

                if (!String.IsNullOrEmpty(numero))
                {
                    // Removes formatting so only digits and an optional leading "+" remain. For
                    // example, "+55 (11) 0000-0000" becomes "+5511000000000" and then
                    // "5511000000000".
                    numero = numero.Replace("(", "");
                    numero = numero.Replace(")", "");
                    numero = numero.Replace(".", "");
                    numero = numero.Replace("-", "");
                    numero = numero.Replace(" ", "");
                    // Se o número já começar com +55, mantém, caso contrário, adiciona o código do Brasil
                    if (numero.StartsWith("+55"))
                    {
                        numero = numero.Replace("+", "");
                    }
                    else if (!numero.StartsWith("55"))
                    {
                        // A number that already starts with "55" is left as it is, even when that
                        // "55" is part of a local number rather than the country code.
                        numero = "55" + numero;
                    }
                    // wa.me expects the full international number as digits only, with no "+",
                    // which is why the "+" was removed above.
                    await Launcher.OpenAsync($"https://wa.me/" + numero);
                }
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Erro : ", ex.Message, "Ok");
            }
        }

        private async void Banner_Tapped(object sender, EventArgs e)
        {
            // Acts only when the view model has a selected banner with a non-empty url; otherwise
            // the tap is ignored.
            if (dependenteViewModel.SelectedItem != null && !String.IsNullOrEmpty(dependenteViewModel.SelectedItem.url))
            {
                try
                {
                    // Banners open in the external browser, whereas the social links use the
                    // system-preferred mode.
                    await Browser.OpenAsync(new Uri(dependenteViewModel.SelectedItem.url), BrowserLaunchMode.External);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Erro : ", ex.Message, "Ok");
                }
            }
        }
    }
}
