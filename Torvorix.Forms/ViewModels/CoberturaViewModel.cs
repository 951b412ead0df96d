/*
 * Loads the waiting-period (`Carencia`) list of one dependent from the API and exposes it as an
 * observable collection for binding. Errors are shown in an alert, and the processing box is
 * hidden on every path.
 */
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Torvorix.Forms.ViewModels
{
    public class CoberturaViewModel : PageViewModel
    {
        public ObservableCollection<Carencia> cobertura;
        public ObservableCollection<Carencia> Cobertura
        {
            get
            {
                return cobertura;
            }
            set
            {
                cobertura = value;
                OnPropertyChanged("Cobertura");
            }
        }

        public async void CarregaCoberturas(int idDependente)
        {
            try
            {
                this.ExibirCaixaProcessamento();

                List<Carencia> listaCarencias = await new ApiCarencia().Carencia(idDependente);

                // An empty result leaves `Cobertura` as it was, which is null if nothing was
                // loaded before. A null list throws at `Count`, and the catch shows that message.
                if (listaCarencias.Count > 0)
                    Cobertura = new ObservableCollection<Carencia>(listaCarencias.ToList());
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "Ok");
            }
            finally
            {
                this.OcultarCaixaProcessamento();
            }
        }
    }
}
