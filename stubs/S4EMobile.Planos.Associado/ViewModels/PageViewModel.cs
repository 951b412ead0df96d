// Stand-in for the maker's view-model base (S4EMobile.Associado.ViewModels), written from the app's calls.
using System.ComponentModel;
using Xamarin.Forms;

namespace S4EMobile.Associado.ViewModels
{
    public class PageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The page this view model shows alerts on and navigates from.</summary>
        public Page pagina { get; set; }

        public PageViewModel()
        {
        }

        public PageViewModel(ContentPage pagina)
        {
            this.pagina = pagina;
        }

        protected void OnPropertyChanged(string propriedade)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propriedade));
        }

        /// <summary>Shows the page's busy indicator while the view model works.</summary>
        public void ExibirCaixaProcessamento()
        {
            if (pagina != null)
                pagina.IsBusy = true;
        }

        public void OcultarCaixaProcessamento()
        {
            if (pagina != null)
                pagina.IsBusy = false;
        }

        /// <summary>Sets a backing field and notifies the binding when the value changes.</summary>
        protected void Definir<T>(ref T campo, T valor, string propriedade)
        {
            campo = valor;
            OnPropertyChanged(propriedade);
        }
    }
}
