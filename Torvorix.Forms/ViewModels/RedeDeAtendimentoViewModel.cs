/*
 * Searches the service network and switches between two modes based on the inherited OutrosLocais
 * flag. In nearby mode it adds the user's current coordinates to the filter and turns each result
 * into a map pin. In the other mode it requires a chosen state and city and pushes a results page
 * with the list instead. The filter ids come from properties of the base
 * RedeDeAtendimentoViewModel.
 */
using Torvorix.Forms.Model;
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.Pages;
using S4EMobile.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using static S4EMobile.Planos.Associado.BaseApp;

namespace Torvorix.Forms.ViewModels
{
    public class RedeDeAtendimentoViewModel : S4EMobile.Associado.ViewModels.RedeDeAtendimentoViewModel
    {
        private ObservableCollection<Pin> pin;
        /// <summary>
        /// Replaced with a new collection after each successful search; the change notification
        /// lets the map rebind its pins.
        /// </summary>
        public ObservableCollection<Pin> Pin
        {
            get { return pin; }
            set
            {
                pin = value;
                OnPropertyChanged("Pin");
            }
        }
        public bool ProximosAmim { get; set; }
        /// <summary>
        /// Passes the mode flag and false to the base constructor, then subscribes to this
        /// instance's own PropertyChanged.
        /// </summary>
        public RedeDeAtendimentoViewModel(bool outroaLocais) : base(outroaLocais, false)
        {
            PropertyChanged += RedeDeAtendimentoViewModel_PropertyChanged;
        }

        private void RedeDeAtendimentoViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// exibirAlerta controls only the no-results alert; errors are always alerted. Because the
        /// method is async void, callers cannot await it.
        /// </summary>
        public async void ProcurarRede(bool exibirAlerta)
        {
            try
            {
                List<Pin> redes = new List<Pin>();
                APIRedeAtendimento _redeAtendimentoApi = new APIRedeAtendimento();
                ExibirCaixaProcessamento();
                FiltrosRedeDeAtendimento filtros = new FiltrosRedeDeAtendimento
                {
                    Municipio = CidadeId,
                    Token = S4EMobile.Planos.Associado.BaseApp.usuarioLogado.tokenSessao,
                    Especialidade = EspecialidadeId,
                    Dentista = Dentista,
                    Bairro = BairroId,
                    Fantasia = NomeFantasia,
                    Plano = PlanoId,
                    Uf = UfId
                };

                List<RedeAtendimento> lista;
                if (!OutrosLocais)
                {
                    Localizacao loc = await S4EMobile.Planos.Associado.BaseApp.LocalizacaoUsuario();
                    filtros.Latitude = loc.Latitude;
                    filtros.Longitude = loc.Longitude;
                }
                else
                {
                    // An id below 1 means nothing was chosen. These early returns happen after the
                    // processing box is shown, and the finally still hides it.
                    if (filtros.Uf < 1)
                    {
                        await pagina.DisplayAlert("", "Estado não selecionado.", "OK");
                        return;
                    }
                    if (filtros.Municipio < 1)
                    {
                        await pagina.DisplayAlert("", "Cidade não selecionada.", "Ok");
                        return;
                    }
                }
                lista = await _redeAtendimentoApi.RedeAtendimento(filtros);
                // If lista were null, reading Count here would throw and end in the catch alert.
                if (lista.Count > 0)
                {
                    if (!OutrosLocais)
                    {
                        foreach (RedeAtendimento item in lista)
                        {
                            // A null name or address becomes an empty string, and the source item
                            // travels with the pin as redeAtendimento.
                            RedePin pin = new RedePin
                            {
                                Type = PinType.Place,
                                Position = new Position(item.latitude, item.longitude),
                                Label = item.nomeFantasia ?? "",
                                Address = item.EnderecoCompleto ?? "",
                                redeAtendimento = item
                            };
                            redes.Add(pin);
                        }
                    }
                    else
                    {
                        if (lista.Count > 0)
                            await pagina.Navigation.PushAsync(new RedeAtendimentoFiltroPage(lista));
                        else if (exibirAlerta)
                            await pagina.DisplayAlert("", "Não há resultados para a busca informada!", "Ok");
                    }
                    // In other-locations mode redes stays empty, so the map pins are cleared while
                    // the results page is pushed.
                    Pin = new ObservableCollection<Pin>(redes);
                }
                else
                {
                    if (exibirAlerta)
                        await pagina.DisplayAlert("", "Não há resultados para a busca informada!", "Ok");
                }
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "Ok");
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }
    }
}
