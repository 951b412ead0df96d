using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torvorix.Forms.Pages.Itens;
using Rg.Plugins.Popup.Extensions;
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.Pages;
using S4EMobile.Core;
using S4EMobile.Core.Configuracao;
using S4EMobile.Core.Models;
using S4EMobile.Manager;
using S4EMobile.Core.Controls;
using S4EMobile.Core.Util;
using S4EMobile.Formulario.Pages.UICard;
using S4EMobile.Formulario.Pages.DynamicCard;
using S4EMobile.Planos.Associado;
using S4EMobile.Planos.Associado.Pages;
using S4EMobile.Planos.Associado.Pages.Menu;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Torvorix.Forms;
using Plugin.Media;
using MenuItem = S4EMobile.Core.Configuracao.MenuItem;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagMenuPrincipal : TabbedPage
    {
        public PagMenuPrincipal()
        {
            InitializeComponent();

            
                    
                    ConfigurarGrafico graficos = new ConfigurarGrafico();

                    GraficoConfiguracao atendimento1 = new GraficoConfiguracao();
                    atendimento1.titulo = "Atendimentos";
                    atendimento1.qtdMeses = 12;
                    atendimento1.comando = "atendimento";
                    atendimento1.corBarra = Color.FromHex(BaseApp.configuracoes.cores.primaria);
                    atendimento1.altura = 250;

                    GraficoConfiguracao extrato1 = new GraficoConfiguracao();
                    extrato1.titulo = "Financeiro";
                    extrato1.qtdMeses = 12;
                    extrato1.comando = "extrato";
                    extrato1.corBarra = Color.FromHex(BaseApp.configuracoes.cores.primaria);
                    extrato1.altura = 250;

                    // The financial chart is added first, and only when the member may see
                    // amounts. A null associado or mostrarValor counts as false, leaving only the
                    // visits chart.
                    if (BaseApp.usuarioLogado.associado?.mostrarValor ?? false)
                        graficos.graficos.Add(extrato1);

                    graficos.graficos.Add(atendimento1);
                    carousel.ItemsSource = graficos.graficos;

                    // With a single chart there is nothing to swipe to, so the indicator is
                    // hidden.
                    if (graficos.graficos.Count < 2)
                        carousel.IsIndicatorVisible = false;

                    carousel.PositionSelected += (sender, args) =>
                    {
                        // Rebuilds the carousel as a three-item window after each swipe. With two
                        // charts, graficos[Count - 1] and graficos[1] are the same chart, so the
                        // window repeats it.
                        if (carousel.Position == 0)
                            carousel.ItemsSource = new List<GraficoConfiguracao>() { graficos.graficos[0], graficos.graficos[graficos.graficos.Count - 1], graficos.graficos[1] };

                        if (carousel.Position == graficos.graficos.Count - 1)
                            carousel.ItemsSource = new List<GraficoConfiguracao>() { graficos.graficos[graficos.graficos.Count - 1], graficos.graficos[0], graficos.graficos[1] };

                        // Middle positions show the first chart, the current one and the next.
                        // Position + 1 stays in range because Position is below Count - 1 here.
                        if (carousel.Position < graficos.graficos.Count - 1 && carousel.Position > 0)
                            carousel.ItemsSource = new List<GraficoConfiguracao>() { graficos.graficos[0], graficos.graficos[carousel.Position], graficos.graficos[carousel.Position + 1] };
                    };

                    this.grdMenu.RowDefinitions[0].Height = GridLength.Auto;

                    this.ltvMensagem.ItemSelected += async (sender, e) =>
                    {
                        if (e.SelectedItem != null)
                        {
                            // The tapped news item is matched to a configured item by title alone.
                            // When titles repeat, the first configured item with that title is
                            // used.
                            ItemConfiguracao item = BaseApp.configuracoes.aplicacao.lista.itens.FirstOrDefault(o => o.Titulo == ((Newsletter)e.SelectedItem).Titulo);

                            if (!item.Comando.IsNullOrWhiteSpace())
                            {
                                if (item.Tipo != null)
                                {
                                    // A PagLista-derived generic page with no configured
                                    // parameters is built through its one-argument constructor,
                                    // which receives the news title.
                                    if (item.Parametros == null && item.Tipo.BaseType == typeof(PagLista) && item.Tipo.GenericTypeArguments.Length > 0)
                                    {
                                        ConstructorInfo constructor = Enumerable.FirstOrDefault(item.Tipo.GetConstructors(), obj => obj.GetParameters().Length == 1);

                                        object[] parameters = new object[]
                                        {
                                            ((Newsletter) e.SelectedItem).Titulo
                                        };

                                        Page pagina = (Page)constructor.Invoke(parameters);

                                        await Navigation.PushAsync(pagina);
                                    }
                                    else
                                    {
                                        if (item.Parametros == null)
                                        {
                                            await Navigation.PushAsync((Page)Activator.CreateInstance(item.Tipo));
                                        }
                                        else
                                        {
                                            // The constructor is chosen by how many parameters the
                                            // news item carries. Each value is then converted to
                                            // the type that constructor declares, in order.
                                            ConstructorInfo constructor = Enumerable.FirstOrDefault(item.Tipo.GetConstructors(), obj => obj.GetParameters().Length == ((Newsletter)e.SelectedItem).Parametros.Length);

                                            object[] parameters = new object[((Newsletter)e.SelectedItem).Parametros.Length];

                                            // The loop runs over the constructor's own parameter
                                            // count, which equals Parametros.Length by how the
                                            // constructor was chosen.
                                            for (int i = 0; i < constructor.GetParameters().Length; i++)
                                            {
                                                parameters[i] = Convert.ChangeType(((Newsletter)e.SelectedItem).Parametros[i],
                                                    constructor.GetParameters()[i].ParameterType);
                                            }

                                            Page pagina = (Page)constructor.Invoke(parameters);

                                            await Navigation.PushAsync(pagina);
                                        }
                                    }
                                }
                            }
                        }
                    };


                    // Title and icon fall back to "Menu" and "ico_menu.png" when local
                    // configuration has no menu section.
                    this.Title = S4EMobile.Planos.Associado.BaseApp.configuracoesLocais?.menu?.tituloPagina ?? "Menu";
                    this.Icon = BaseApp.ImageSource(S4EMobile.Planos.Associado.BaseApp.configuracoesLocais?.menu?.icone ?? "ico_menu.png");

                    this.lbl_nome.Text = BaseApp.usuarioLogado.nome;
                    this.lbl_codigo.Text = BaseApp.usuarioLogado.codigoCartao;

                    this.ltvItens.RowHeight = 45;

            
            TabView.AgruparDependentes();

            Configuracoes configuracoes = BaseApp.configuracoes;

            IList<MenuItem> menu = BaseApp.configuracoes.aplicacao.menu.itens;

            // Every "troca_plano" entry is removed from the shared configuration list. ToList()
            // takes a copy first so the list is not changed while it is being read.
            if (menu.Any(o => o.Comando == "troca_plano"))
            {
                configuracoes.aplicacao.menu.itens.Where(a => a.Comando == "troca_plano").ToList().ForEach((item) =>
                {
                    configuracoes.aplicacao.menu.itens.Remove(item);
                });

                ((StackLayout)pagPerfil.Content).Children.RemoveAt(2);
            }

            ltvItens.RowHeight = 45;
            // The list is bound only after the removal above, so it never shows "troca_plano".
            ltvItens.ItemsSource = BaseApp.configuracoes.aplicacao.menu.itens;

            Grid gridMenu = new Grid()
            {
                ColumnSpacing = 2,
                RowSpacing = 2,
                RowDefinitions =
                {
                    new RowDefinition() { Height = 80 },
                    new RowDefinition() { Height = 90 },
                    new RowDefinition() { Height = 90 },
                    new RowDefinition() { Height = 90 },
                    new RowDefinition() { Height = 90 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition() { Width = GridLength.Star },
                    new ColumnDefinition() { Width = GridLength.Star },
                    new ColumnDefinition() { Width = GridLength.Star },
                    new ColumnDefinition() { Width = GridLength.Star },
                    new ColumnDefinition() { Width = GridLength.Star }
                }
            };

            // The five-by-five grid goes into row 1 of GrdInicio.
            GrdInicio.Children.Add(gridMenu, 0, 1);
        }

        /// <summary>
        /// Wires a menu tile's tap to its action. The logout check compares the title with "Sair";
        /// every other branch compares Comando. Any exception is shown to the user as an alert.
        /// </summary>
        public void GerarClickMenu(TapGestureRecognizer tap, MenuItem item)
        {
            tap.Tapped += async (sender, e) =>
            {
                try
                {
                    if (item.Titulo.Equals("Sair"))
                    {
                        if (await DisplayAlert("", "Deseja realmente sair do aplicativo?", "Sim", "Não"))
                        {
                            // The logged-in user is cleared before the root page is replaced. This
                            // drops the whole navigation stack and returns to login.
                            BaseApp.usuarioLogado = null;
                            Application.Current.MainPage = new NavigationPage(new PagLogin());
                        }
                    }
                    else if (item.Comando == "redeAtendimento")
                    {
                        // The care network opens only when GPS is on and a position with both
                        // latitude and longitude is available. Otherwise the user is asked to
                        // retry or enable location.
                        if (DependencyService.Get<IDispositivo>().VerificarGPS())
                        {
                            Localizacao localizacao = await BaseApp.LocalizacaoUsuario();

                            if (localizacao != null && localizacao.Latitude != null && localizacao.Longitude != null)
                                await Navigation.PushAsync((Page)Activator.CreateInstance(item.Tipo));
                            else await DisplayAlert("Atenção", "O seu dispositivo ainda não definiu sua localização, tente novamente em alguns instantes", "Ok");
                        }
                        else
                        {
                            await DisplayAlert("Atenção", "Ative a localização para utilizar a Rede de Atendimento.", "Ok");
                            DependencyService.Get<IDispositivo>().NotificarGPS();
                        }
                    }
                    else if (item.Comando == "cartao_virtual")
                    {
                        var nomeDependente = await new APICarteira().IsResponsavel();

                        // Holders (codigoGrauParentesco 1) and members IsResponsavel reports as
                        // responsible pick a dependent first. Everyone else opens their own card
                        // directly.
                        if (BaseApp.usuarioLogado.codigoGrauParentesco == 1 || nomeDependente)
                            await Navigation.PushAsync(new PagDependentes(AcoesDependente.AlterarCarteira));
                        else
                        {
                            // The card page uses the first declared constructor. Its first
                            // parameter gets codigoDependente converted to that parameter's type;
                            // the second slot is passed as null.
                            ConstructorInfo constructor = item.Tipo.GetConstructors().FirstOrDefault();

                            object[] parameters = new object[2];
                            // codigoDependente.Value throws when codigoDependente is empty. The
                            // catch below then shows the message in an alert.
                            parameters[0] = Convert.ChangeType(BaseApp.usuarioLogado.codigoDependente.Value,
                                            constructor.GetParameters()[0].ParameterType);

                            Page pagina = (Page)constructor.Invoke(parameters);

                            await Navigation.PushAsync(pagina);
                        }
                    }
                    else if (item.Comando == "cobertura")
                    {
                        // A configured dependents page type takes precedence and must accept an
                        // AcoesDependente argument. Otherwise PagDependentes is used.
                        if (BaseApp.configuracoes.paginaDependentes != null)
                            await Navigation.PushAsync((Page)Activator.CreateInstance(BaseApp.configuracoes.paginaDependentes, AcoesDependente.AlterarCobertura));
                        else
                            await Navigation.PushAsync(new PagDependentes(AcoesDependente.AlterarCobertura));
                    }
                    else
                    {
                        // Without parameters, the page type needs a public parameterless
                        // constructor. Otherwise the constructor is matched by parameter count and
                        // each value is converted to the declared type.
                        if (item.Parametros == null)
                            await Navigation.PushAsync((Page)Activator.CreateInstance(item.Tipo));
                        else
                        {
                            ConstructorInfo constructor = item.Tipo.GetConstructors().FirstOrDefault(obj => obj.GetParameters().Length == item.Parametros.Length);

                            object[] parameters = new object[item.Parametros.Length];

                            for (int i = 0; i < constructor.GetParameters().Length; i++)
                            {
                                parameters[i] = Convert.ChangeType(item.Parametros[i],
                                    constructor.GetParameters()[i].ParameterType);
                            }

                            Page pagina = (Page)constructor.Invoke(parameters);

                            await Navigation.PushAsync(pagina);
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Erro", ex.Message, "OK");
                }
            };
        }
    }
}
