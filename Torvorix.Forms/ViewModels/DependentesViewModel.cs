/*
 * Loads the dependents of the signed-in member from the card API into a bindable list and drives a
 * refresh indicator while the request runs. The AtualizarItens command only wraps
 * OnCarregarItensCarteira, so a refresh gesture and a direct call take the same path.
 * AtualizandoItens is true for the whole load and is reset in finally, whether the load succeeds
 * or fails. A failure shows its message in an alert on the inherited page and leaves Itens
 * unchanged.
 */
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Torvorix.Forms.ViewModels
{
    /// <summary>
    /// The members the signed-in member answers for, to pick whose card, data, token, coverage or
    /// clinical record opens.
    /// </summary>
    public class DependentesViewModel : PageViewModel
    {
        private ObservableCollection<Dependente> itens;
        public ObservableCollection<Dependente> Itens
        {
            get { return itens; }
            set
            {
                itens = value;
                OnPropertyChanged("Itens");
            }
        }

        private bool atualizandoItens;
        public bool AtualizandoItens
        {
            get { return atualizandoItens; }
            set
            {
                atualizandoItens = value;
                OnPropertyChanged("AtualizandoItens");
            }
        }

        public AcoesDependente Acao { get; set; }

        public ICommand AtualizarItens { get; set; }

        public DependentesViewModel()
        {
            AtualizarItens = new Command(async () => await OnCarregarItensCarteira());
        }

        public async Task OnCarregarItensCarteira()
        {
            try
            {
                AtualizandoItens = true;
                // Replacing the whole collection fires one Itens change, so the view rebinds the
                // full list; a failed request throws before the assignment, so the previous list
                // stays.
                Itens = new ObservableCollection<Dependente>(await new APICarteira().Dependentes());
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
            finally
            {
                AtualizandoItens = false;
            }
        }
    }
}
