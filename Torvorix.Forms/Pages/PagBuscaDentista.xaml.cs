/*
 * Lets the user search a dentist care network by locality and specialty and shows the results on a
 * map. The constructor creates one view model, binds it to the page, runs a first search, and then
 * centres the map on the user if location permission is already granted. The locality and
 * specialty pickers are modal pages. Their ModalHandler callbacks write the chosen ids into that
 * shared view model, and the search button reruns the search with those filters. Tapping a map pin
 * offers details or routes. Routes are handed off as URLs through MessagingCenter under "mapas" or
 * opened with Launcher.
 */
using System;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Torvorix.Forms.Helpers;
using Uri = System.Uri;
using S4EMobile.Associado.Pages;
using S4EMobile.Planos.Associado;
using Torvorix.Forms.Model;
using S4EMobile.Core;
using Torvorix.Forms.ViewModels;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagBuscaDentista : ContentPage
    {
        /// <summary>
        /// The same instance is the BindingContext and holds every filter the pickers set, so
        /// Button_Buscar searches with whatever the modal callbacks last wrote.
        /// </summary>
        readonly RedeDeAtendimentoViewModel redeAtendimento;

        private S4EMobile.Core.Models.Localizacao loc { get; set; }
        public PagBuscaDentista()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            BindingContext = redeAtendimento = new RedeDeAtendimentoViewModel(true);
            // Set before the first ProcurarRede call so the view model already has its page
            // reference when searching starts.
            redeAtendimento.pagina = this;
            redeAtendimento.OutrosLocais = false;
            // The first search passes false with OutrosLocais false; Button_Buscar later passes
            // true with OutrosLocais true.
            redeAtendimento.ProcurarRede(false);
            // This is an async void call, so the constructor returns before the map is moved.
            VerificaLocalizacao();
        }


        async void VerificaLocalizacao()
        {

            // Permission is only checked, not requested, so without an earlier grant the map keeps
            // its default region.
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
            {
                // This local variable shadows the loc property of the same name.
                S4EMobile.Core.Models.Localizacao loc = await BaseApp.LocalizacaoUsuario();


                // Coordinates arrive as strings. Dots become commas and are parsed as pt-BR, where
                // the comma is the decimal separator. For example, "-23.55" becomes "-23,55" and
                // parses to -23.55. The map is then centred there with a 50 km radius.
                Mapa.MoveToRegion(MapSpan.FromCenterAndRadius(
                                            new Position(Double.Parse(loc.Latitude.Replace(".", ","), new CultureInfo("pt-BR")), Double.Parse(loc.Longitude.Replace(".", ","), new CultureInfo("pt-BR"))),
                                            Distance.FromKilometers(50)));



            }

        }
        async void ProcurarLocalidade_Tapped(object sender, EventArgs e)
        {
            try
            {
                PagLocalidade f = new PagLocalidade();
                // Runs when the modal page raises ModalHandler with the chosen Localidade as
                // sender; any other sender type makes the cast throw.
                f.ModalHandler += (object o, EventArgs args) =>
                {
                    var item = (Localidade)o;

                    // Label format is "UF - bairro, cidade", built from the three parts of the
                    // selection.
                    localidade.Text = "" + item.Uf.sigla + " - " + item.Bairro.Nome + ", " + item.Cidade.Nome;
                    redeAtendimento.CidadeId = item.Cidade.Id;
                    redeAtendimento.BairroId = item.Bairro.Id;
                    redeAtendimento.UfId = item.Uf.Id;
                    // The plan id is taken from the logged-in user each time a locality is chosen.
                    redeAtendimento.PlanoId = BaseApp.usuarioLogado.idPlano;

                };


                await Navigation.PushModalAsync(f);


            }
            catch (Exception er)
            {

                // Failures while building or pushing the modal are shown with their own message.
                await this.DisplayAlert("", er.Message, "Ok");

            }

        }

        async void ProcurarEspecialidade_Tapped(object sender, EventArgs e)
        {
            try
            {

                // Clears the previous specialty first, so if the picker never raises ModalHandler
                // the search runs with id 0.
                especialidade.Text = string.Empty;
                redeAtendimento.EspecialidadeId = 0;
                EspecialidadePage espPage = new EspecialidadePage();
                espPage.ModalHandler += (object o, EventArgs args) =>
                {
                    var item = (S4EMobile.Core.Models.Especialidade)o;

                    especialidade.Text = item.Nome;
                    redeAtendimento.EspecialidadeId = item.Id;

                };


                await Navigation.PushModalAsync(espPage);
            }
            catch (Exception er)
            {

                await this.DisplayAlert("", er.Message, "Ok");

            }

        }
        void Button_Buscar(System.Object sender, System.EventArgs e)
        {
            // Unlike the constructor's search, this one sets OutrosLocais and passes true.
            redeAtendimento.OutrosLocais = true;
            redeAtendimento.ProcurarRede(true);
        }


        async void Pin_MarkerClicked(object sender, Xamarin.Forms.Maps.PinClickedEventArgs e)
        {

            try
            {

                // If sender is not a Pin, pin is null and the resulting exception lands in the
                // generic alert below.
                var pin = sender as Pin;
                var loc = new Location(pin.Position.Latitude, pin.Position.Longitude);
                // The RedePin context carries the network record used for addresses and the
                // details page.
                RedePin context = pin.BindingContext as RedePin;



                if (Device.RuntimePlatform == "iOS")
                {
                    // Double.ToString uses the current culture, so commas are swapped for dots to
                    // keep URL decimals in dot form. For example, -23,55 becomes -23.55.
                    var url = "https://waze.com/ul?q=" + Uri.EscapeDataString(pin.Address) + "&ll=" + loc.Latitude.ToString().Replace(",", ".")
                                                        + "," + loc.Longitude.ToString().Replace(",", ".") + "&navigate=yes";

                    var results = await DisplayActionSheet("Opções", "Cancel", null, "Detalhes", "Rotas");
                    // Any answer other than "Rotas" or "Detalhes" leaves the action sheet with
                    // nothing done.
                    if (results != "Cancel")
                    {


                        if (results == "Rotas")
                        {
                            // Only apps whose URL the platform service reports as valid are
                            // offered. "Mapa" is always appended as a fallback.
                            var alert = new System.Collections.Generic.List<string>();
                            var aplicacao = DependencyService.Get<IAplicacao>();


                            if (aplicacao.validarUrl("geo:0,0?q:" + Uri.EscapeDataString(pin.Address)))
                            {

                                alert.Add("Maps");
                            }

                            if (aplicacao.validarUrl("waze://"))
                            {
                                alert.Add("Waze");
                            }

                            if (aplicacao.validarUrl("https://m.uber.com/ul/?action=setPickup&pickup=my_location&dropoff%5Bformatted_address%5D=" + Uri.EscapeDataString(pin.Address) + "&dropoff%5Blatitude%5D=" +
                                 loc.Latitude.ToString().Replace(",", ".") + "&dropoff%5Blongitude%5D=" + loc.Longitude.ToString().Replace(",", ".")))
                            {
                                alert.Add("Uber");
                            }
                            alert.Add("Mapa");


                            var resultMaps = await DisplayActionSheet("Selecione o mapa para a navegação", "Cancel", null, alert.ToArray());

                            // Each app URL is sent under "mapas" for a MessagingCenter subscriber
                            // to open.
                            switch (resultMaps)
                            {
                                case "Cancel":
                                    break;

                                case "Maps":
                                    MessagingCenter.Send((object)this, "mapas", url);
                                    break;

                                case "Uber":
                                    MessagingCenter.Send((object)this, "mapas", "https://m.uber.com/ul/?action=setPickup&pickup=my_location&dropoff%5Bformatted_address%5D=" + Uri.EscapeDataString(pin.Address) + "&dropoff%5Blatitude%5D=" +
                                                                                                           loc.Latitude.ToString().Replace(",", ".") + "&dropoff%5Blongitude%5D=" + loc.Longitude.ToString().Replace(",", ".")
                                        );
                                    break;
                                case "Waze":
                                    MessagingCenter.Send((object)this, "mapas", "https://waze.com/ul?q=" + Uri.EscapeDataString(pin.Address) + "&ll=" + loc.Latitude.ToString().Replace(",", ".")
                                                                        + "," + loc.Longitude.ToString().Replace(",", ".") + "&navigate=yes");
                                    break;


                                // "Mapa" lands here. The address, bairro, municipio and uf have
                                // spaces turned into "+" and are joined with "+", so "Rua A" and
                                // "Centro" give q=Rua+A+Centro+…
                                default:
                                    var placeQuery = "q=" + context.redeAtendimento.endereco.Replace(" ", "+") + "+" + context.redeAtendimento.bairro.Replace(" ", "+") + "+" +
                                                        context.redeAtendimento.municipio.Replace(" ", "+") + "+" + context.redeAtendimento.uf.Replace(" ", "+");


                                    await Launcher.OpenAsync("http://maps.apple.com/?" + placeQuery);
                                    break;
                            }
                        }

                        else if (results == "Detalhes")
                        {
                            RedeAtendimentoDetalhesPage p = new RedeAtendimentoDetalhesPage(context.redeAtendimento);
                            await Navigation.PushAsync(p);
                        }
                    }


                }
                else if (Device.RuntimePlatform == "Android")
                {



                    // Android goes straight to a Detalhes/Rotas choice, without the per-app list.
                    var result = await DisplayActionSheet("Selecione o mapa para a navegação", "Cancel", null, "Detalhes", "Rotas");

                    switch (result)
                    {
                        case "Cancel":
                            break;

                        case "Rotas":


                            // Rotas sends a geo: URI whose query is the address parts joined with
                            // "+".
                            MessagingCenter.Send((object)this, "mapas", "geo:0,0?q=" + context.redeAtendimento.endereco.Replace(" ", "+") + "+" + context.redeAtendimento.bairro.Replace(" ", "+") + "+" +
                                                            context.redeAtendimento.municipio.Replace(" ", "+") + "+" + context.redeAtendimento.uf.Replace(" ", "+"));

                            break;
                        case "Detalhes":
                            RedeAtendimentoDetalhesPage p = new RedeAtendimentoDetalhesPage(context.redeAtendimento);
                            await Navigation.PushAsync(p);
                            break;
                        default:

                            break;
                    }
                }
            }
            catch (Exception)
            {

                // Every failure in this handler shows the same generic message and discards the
                // exception details.
                await this.DisplayAlert("Atenção", "Algo deu errado com a sua solicitação, tente novamente mais tarde", "Ok");

            }

        }
    }
}
