/*
 * Loads the member's clinical record and splits it into pending and completed procedure lists,
 * each with a visibility flag gated by app configuration. The recuperarFichaClinica override fills
 * the pending and completed collections and flags exposed by FichaClinicaViewModel, plus an
 * in-analysis collection and flag declared here. When both lists come back empty, or the request
 * throws, the user is alerted and the page is popped. A processing box covers the whole load and
 * is always hidden at the end.
 */
using Torvorix.Forms.Model;
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static S4EMobile.Planos.Associado.BaseApp;

namespace Torvorix.Forms.ViewModels
{
    public class ProcedimentoViewModel: FichaClinicaViewModel
    {
        public ObservableCollection<BaseGroup> _allGroups;
        public ObservableCollection<BaseGroup> _expandedGroups;
        public ObservableCollection<BaseGroup> expandedPendentesGroups;
        public ObservableCollection<BaseGroup> expandedRealizadosGroups;
        /// <summary>
        /// Replacing this collection raises ExpandedPendentesGroups so a bound list rebinds; the
        /// realizados counterpart below works the same way.
        /// </summary>
        public ObservableCollection<BaseGroup> ExpandedPendentesGroups
        {
            get { return expandedPendentesGroups; }
            set
            {
                expandedPendentesGroups = value;
                OnPropertyChanged("ExpandedPendentesGroups");
            }
        }

        public ObservableCollection<BaseGroup> ExpandedRealizadosGroups
        {
            get { return expandedRealizadosGroups; }
            set
            {
                expandedRealizadosGroups = value;
                OnPropertyChanged("ExpandedRealizadosGroups");
            }
        }

        public ObservableCollection<Utilizacao> procedimentosEmAnaliseCollection { get; set; }

        public ObservableCollection<Utilizacao> ProcedimentosEmAnaliseCollection
        {
            get { return procedimentosEmAnaliseCollection; }
            set
            {
                procedimentosEmAnaliseCollection = value;
                OnPropertyChanged("ProcedimentosEmAnaliseCollection");
            }
        }

        public bool isProcedimentosEmAnaliseVisible { get; set; }

        /// <summary>
        /// The setter notifies the view. The load sets this flag to true only when the in-analysis
        /// list has items and the configuration allows it.
        /// </summary>
        public bool IsProcedimentosEmAnaliseVisible
        {
            get { return isProcedimentosEmAnaliseVisible; }
            set
            {
                isProcedimentosEmAnaliseVisible = value;
                OnPropertyChanged("IsProcedimentosEmAnaliseVisible");
            }
        }

        public bool ExpandedRealizado { get; set; }
        public bool ExpandedPendente { get; set; }


        /// <summary>
        /// A null fichaClinica makes the first property access throw, and the catch turns that into
        /// an alert and a page pop.
        /// </summary>
        public override async Task recuperarFichaClinica(bool todosRealizados = false, bool avaliarUltimosProcedimentos = false, string data = "", int idDependente = 0)
        {
            try
            {
                ExibirCaixaProcessamento();
                Utilizacoes fichaClinica = await new APIFichaClinica().fichaClinicaV2("", 0);
                List<Utilizacao> pendentes = new List<Utilizacao>();
                List<Utilizacao> realizados = new List<Utilizacao>();
                List<Utilizacao> analise = new List<Utilizacao>();
                // A null list and an empty list are both skipped and leave the local list empty.
                // Items are copied one by one into the local lists that the checks below count.
                if (fichaClinica.Pendentes != null && fichaClinica.Pendentes.Count > 0)
                {
                    foreach (Utilizacao item in fichaClinica.Pendentes)
                    {
                        pendentes.Add(item);
                    }
                }
                if (fichaClinica.Realizados != null && fichaClinica.Realizados.Count > 0)
                {
                    foreach (Utilizacao item in fichaClinica.Realizados)
                    {
                        realizados.Add(item);
                    }
                }
                if (analise.Count > 0)
                {
                    ProcedimentosEmAnaliseCollection = new ObservableCollection<Utilizacao>(analise.ToList());
                    IsProcedimentosEmAnaliseVisible = configuracoes.ConfigApp.ExibeProcedimentosEmAnalise;
                }
                else
                {
                    IsProcedimentosEmAnaliseVisible = false;
                }
                // When a list is empty, only its flag is cleared and its collection is left as it
                // was, so items from an earlier load stay bound but hidden. When a list has items,
                // its visibility follows the configuration: for example, 3 pending items with
                // ExibeProcedimentosPendentes false are bound but not shown.
                if (pendentes.Count > 0)
                {
                    ProcedimentosPendentesCollection = new ObservableCollection<Utilizacao>(pendentes.ToList());
                    IsProcedimentosPendentesVisible = configuracoes.ConfigApp.ExibeProcedimentosPendentes;
                }
                else
                {
                    IsProcedimentosPendentesVisible = false;
                }
                if (realizados.Count > 0)
                {
                    ProcedimentosRealizadosCollection = new ObservableCollection<Utilizacao>(realizados);
                    IsProcedimentosRealizadosVisible = configuracoes.ConfigApp.ExibeProcedimentosRealizados;
                }
                else
                {
                    IsProcedimentosRealizadosVisible = false;
                }
                // Only the pending and completed lists decide whether the screen has anything to
                // show; the in-analysis list takes no part in this check.
                if (pendentes.Count == 0 && realizados.Count == 0)
                {
                    await pagina.DisplayAlert("", "Nenhuma informação para listagem.", "Ok");
                    await pagina.Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("", ex.Message, "OK");
                await pagina.Navigation.PopAsync();
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }
    }
}
