/*
 * Turns a tap on a menu entry into an action chosen by the entry's title or command. The actions
 * are logging out, opening the care network once a location exists, opening the virtual card or
 * coverage flows, or building the entry's page by reflection from its type and parameters. All of
 * this runs inside one try block, so any failure, including a reflection or conversion error, is
 * shown to the user as an alert with the exception message.
 */
using System;
using System.Linq;
using System.Reflection;
using S4EMobile.Associado.Apis;
using S4EMobile.Core;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = S4EMobile.Core.Configuracao.MenuItem;

namespace Torvorix.Forms.Pages
{
    public partial class PagMenuPrincipal : TabbedPage
    {
        /// <summary>
        /// Each call adds another handler to the recognizer, so wiring the same tap twice runs the
        /// action twice.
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
                            // Logout clears the shared logged-in user and replaces the main page
                            // with a new navigation stack rooted at the login page.
                            BaseApp.usuarioLogado = null;
                            Application.Current.MainPage = new NavigationPage(new PagLogin());
                        }
                    }
                    else if (item.Comando == "redeAtendimento")
                    {
                        if (DependencyService.Get<IDispositivo>().VerificarGPS())
                        {
                            Localizacao localizacao = await BaseApp.LocalizacaoUsuario();

                            // GPS being enabled is not enough; a resolved position with both
                            // latitude and longitude is also required, otherwise the user is asked
                            // to retry shortly.
                            if (localizacao != null && localizacao.Latitude != null && localizacao.Longitude != null)
                                await Navigation.PushAsync((Page)Activator.CreateInstance(item.Tipo));
                            else await DisplayAlert("Atenção", "O seu dispositivo ainda não definiu sua localização, tente novamente em alguns instantes", "Ok");
                        }
                        else
                        {
                            await DisplayAlert("Atenção", "Ative a localização para utilizar a Rede de Atendimento.", "Ok");
                            // The alert is awaited first, so NotificarGPS runs only after the user
                            // dismisses it.
                            DependencyService.Get<IDispositivo>().NotificarGPS();
                        }
                    }
                    else if (item.Comando == "cartao_virtual")
                    {
                        var ehResponsavel = await new APICarteira().IsResponsavel();

                        // A kinship code of 1 or a responsible user goes to a dependent picker
                        // first; anyone else opens the card page for their own dependent code.
                        if (BaseApp.usuarioLogado.codigoGrauParentesco == 1 || ehResponsavel)
                            await Navigation.PushAsync(new PagDependentes(AcoesDependente.CARTEIRA_DIGITAL));
                        else
                        {
                            ConstructorInfo constructor = item.Tipo.GetConstructors().FirstOrDefault();

                            // Only the first slot is filled with codigoDependente converted to the
                            // first constructor's first parameter type; the second slot is passed
                            // as null.
                            object[] parameters = new object[2];
                            parameters[0] = Convert.ChangeType(BaseApp.usuarioLogado.codigoDependente.Value,
                                            constructor.GetParameters()[0].ParameterType);

                            Page pagina = (Page)constructor.Invoke(parameters);

                            await Navigation.PushAsync(pagina);
                        }
                    }
                    else if (item.Comando == "cobertura")
                    {
                        // A configured dependents page type replaces the default PagDependentes
                        // and must accept the action as its constructor argument.
                        if (BaseApp.configuracoes.paginaDependentes != null)
                            await Navigation.PushAsync((Page)Activator.CreateInstance(BaseApp.configuracoes.paginaDependentes, AcoesDependente.COBERTURA));
                        else
                            await Navigation.PushAsync(new PagDependentes(AcoesDependente.COBERTURA));
                    }
                    else
                    {
                        // Without parameters, the entry's type needs a parameterless constructor.
                        if (item.Parametros == null)
                            await Navigation.PushAsync((Page)Activator.CreateInstance(item.Tipo));
                        else
                        {
                            // The first constructor whose parameter count matches the configured
                            // parameters is used. Each value is converted to the matching
                            // parameter type, for example a string "5" becomes 5 for an int
                            // parameter.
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
