/*
 * Extends the shared card view model with front and back card data for this app. It also adds two
 * flags that switch which side of the card is visible, plus two notifying boolean properties with
 * odd names. `Carteira` loads the separate front/back data for a dependent through `APICarteira`
 * and publishes it through a notifying property. On failure it alerts and pops the page. The
 * `CarteiraVirtual`, `Titulo` and `Carteirinha` properties are not filled by this code.
 */
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Torvorix.Forms.ViewModels
{
    public class CarteiraViewModel : S4EMobile.Associado.ViewModels.CarteiraViewModel
    {
        public CarteiraVirtual CarteiraVirtual
        {
            get;
            set;
        }

        /// <summary>
        /// The field is public, so assigning it directly skips `OnPropertyChanged` and bindings
        /// will not refresh. Assign through the property.
        /// </summary>
        public CarteiraFrenteVerso carteiraFrenteVerso;
        public CarteiraFrenteVerso CarteiraFrenteVerso
        {
            get
            {
                return carteiraFrenteVerso;
            }
            set
            {
                carteiraFrenteVerso = value;
                OnPropertyChanged("CarteiraFrenteVerso");
            }
        }

        public string titulo;
        public string Titulo
        {
            get
            {
                return titulo;
            }
            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }

        public Torvorix.Forms.Model.Carteira _carteirinha;
        public Torvorix.Forms.Model.Carteira Carteirinha
        {
            get
            {
                return _carteirinha;
            }
            set
            {
                _carteirinha = value;
                OnPropertyChanged("Carteirinha");
            }
        }

        /// <summary>
        /// The front starts visible and the back hidden. `OnExibirFrente` and `OnExibirVerso`
        /// always set both flags together, so after either runs exactly one side is visible.
        /// </summary>
        bool isVisibleFrente = true;
        public bool IsVisibleFrente
        {
            get
            {
                return isVisibleFrente;
            }
            set
            {
                isVisibleFrente = value;
                OnPropertyChanged("IsVisibleFrente");
            }
        }

        bool isVisibleVerso = false;
        public bool IsVisibleVerso
        {
            get
            {
                return isVisibleVerso;
            }
            set
            {
                isVisibleVerso = value;
                OnPropertyChanged("IsVisibleVerso");
            }
        }

        public ICommand ExibirFrente { get; set; }
        public ICommand ExibirVerso { get; set; }

        public void OnExibirFrente()
        {
            IsVisibleFrente = true;
            IsVisibleVerso = false;
        }

        public void OnExibirVerso()
        {
            IsVisibleFrente = false;
            IsVisibleVerso = true;
        }
        public bool solrovia;
        public bool Solrovia
        {
            get { return solrovia; }
            set
            {
                solrovia = value;
                OnPropertyChanged("Solrovia");
            }
        }

        public bool torvorix;
        public bool Torvorix
        {
            get { return torvorix; }
            set
            {
                torvorix = value;
                OnPropertyChanged("Torvorix");
            }
        }
        public CarteiraViewModel()
        {
            ExibirFrente = new Command(OnExibirFrente);
            ExibirVerso = new Command(OnExibirVerso);
            
        }

        #region [ M E T O D O S ]

        /// <summary>
        /// Because this is `async void`, callers cannot await it. The loaded data reaches the view
        /// only through the `CarteiraFrenteVerso` change notification. A new `APICarteira` is
        /// assigned to the inherited property on every call.
        /// </summary>
        public async override void Carteira(int dependenteId)
        {
            try
            {
                this.ExibirCaixaProcessamento();

                APICarteira = new APICarteira();
                CarteiraFrenteVerso = await this.APICarteira.CarteiraFrenteVersoSeparado(dependenteId);
            }
            catch (Exception ex)
            {
                // On any load failure the user sees the message and the page is popped, so the
                // card screen is never left empty. `finally` hides the processing box after the
                // pop.
                await pagina.DisplayAlert("Erro", ex.Message, "Ok");
                await pagina.Navigation.PopAsync();
            }
            finally
            {
                this.OcultarCaixaProcessamento();
            }
        }
        #endregion [ M E T O D O S ]
    }
}
