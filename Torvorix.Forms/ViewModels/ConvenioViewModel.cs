/*
 * Loads the list of agreements from the API, fetches each one's image, and publishes the result
 * through a property that raises a change notification. A processing indicator is shown for the
 * whole load. If the list is empty or any step throws, the user gets an alert and the page is
 * popped from navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Torvorix.Forms.Model;
using S4EMobile.Associado.Apis;
using Xamarin.Forms;

namespace Torvorix.Forms.ViewModels
{
    public class ConvenioViewModel : S4EMobile.Associado.ViewModels.ConvenioViewModel
    {
        /// <summary>
        /// This is the backing store for Convenio. Assigning it directly raises no change
        /// notification; only the Convenio setter does.
        /// </summary>
        public ObservableCollection<Model.ConvenioApp> convenio { get; set; }
        public ObservableCollection<Model.ConvenioApp> Convenio
        {
            get
            {
                return convenio;
            }
            set
            {
                convenio = value;
                OnPropertyChanged(nameof(Convenio));
            }
        }
 
        /// <summary>
        /// Being async void, callers cannot await completion, so every failure has to be handled by
        /// the catch below.
        /// </summary>
        public override async void CarregaConvenios()
        {
            try
            {
                base.ExibirCaixaProcessamento();

                APIConvenio conveniosApi = new APIConvenio();

                var convenios = await conveniosApi.Contato();

                if (convenios.Count > 0)
                {
                    List<ConvenioApp> coneniosApp = new List<ConvenioApp>();

                    foreach (var convenio in convenios)
                    {
                        // Each Task.Run is awaited before the next iteration, so images are
                        // fetched one at a time and the list keeps the order Contato returned.
                        await Task.Run(async () =>
                        {
                            coneniosApp.Add(new Model.ConvenioApp()
                            {
                                Id = convenio.Id,
                                DataCadastro = convenio.DataCadastro,
                                DataExclusao = convenio.DataExclusao,
                                DescricaoConvenio = convenio.DescricaoConvenio,
                                ImageBase64 = await conveniosApi.RecuperarImagem(convenio.Id),
                                Titulo = convenio.Titulo
                            });
                        });
                    }

                    // The collection is replaced once, after all images have loaded, so bound
                    // views get a single notification instead of one per item.
                    Convenio = new ObservableCollection<Model.ConvenioApp>(coneniosApp);
                      
                }
                else
                {
                    // An empty result is treated as nothing to show: the user is told, then the
                    // page closes.
                    await pagina.DisplayAlert("", "Nenhuma informação para listagem", "Ok");
                    await pagina.Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // The alert goes through the application's main page rather than pagina, and a
                // null message becomes an empty string.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", ex.Message ?? "", "OK");
                await pagina.Navigation.PopAsync();
            }
            finally
            {
                // This runs on every path, including after PopAsync, so the indicator is always
                // hidden.
                base.OcultarCaixaProcessamento();
            } 
        }
    }
}
