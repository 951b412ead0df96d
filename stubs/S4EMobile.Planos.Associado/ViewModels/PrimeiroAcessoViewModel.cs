// Stand-in for the maker's identity form view model (S4EMobile.Planos.Associado.ViewModels), written from
// the app's calls and XAML bindings: the fields a member fills to prove who they are.
using System.Windows.Input;
using S4EMobile.Associado.ViewModels;
using Xamarin.Forms;

namespace S4EMobile.Planos.Associado.ViewModels
{
    public abstract class PrimeiroAcessoViewModel : PageViewModel
    {
        private string cpf;
        private string nomeCompleto;
        private string dataNascimento;
        public string Cpf { get => cpf; set => Definir(ref cpf, value, nameof(Cpf)); }
        public string NomeCompleto { get => nomeCompleto; set => Definir(ref nomeCompleto, value, nameof(NomeCompleto)); }
        public string DataNascimento { get => dataNascimento; set => Definir(ref dataNascimento, value, nameof(DataNascimento)); }
        public ICommand Continuar { get; }

        protected PrimeiroAcessoViewModel()
        {
            Continuar = new Command(OnComando);
        }

        public abstract void OnComando();
    }
}
