/*
 * Drives a page where a code is typed one digit per box across six boxes. The constructor builds
 * the view model from the dependent, email and phone, sets the page as its `pagina` and binds it.
 * The handler moves focus forward when a box gets one character and back when a box is emptied.
 */
using S4EMobile.Core.Controls;
using S4EMobile.Core.Models;
using Torvorix.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PagValidacaoTokenAutenticacao2Fatores : ContentPage
	{
		S4EEntry[] entradas;
		ValidacaoTokenAutenticacao2FatoresViewModel validacaoTokenAutenticacao2FatoresViewModel;
		public PagValidacaoTokenAutenticacao2Fatores(Dependente dependente, string email, string celular)
		{
			InitializeComponent();
			validacaoTokenAutenticacao2FatoresViewModel = new ValidacaoTokenAutenticacao2FatoresViewModel(dependente, email, celular);
			validacaoTokenAutenticacao2FatoresViewModel.pagina = this;
			BindingContext = validacaoTokenAutenticacao2FatoresViewModel;
			entradas = new S4EEntry[]
				{
					Digit1, Digit2, Digit3, Digit4, Digit5, Digit6
				};
		}
		 
		void OnDigitTextChanged(object sender, TextChangedEventArgs e)
		{
			// Typing "7" into Digit3 focuses Digit4. Text of two or more characters, such as a
			// paste, and null text match neither branch, so focus stays put.
			if (e.NewTextValue?.Length == 1)
			{
				if (sender == Digit1)
				{
					Digit2.Focus();
				}
				else if (sender == Digit2)
				{
					Digit3.Focus();
				}
				else if (sender == Digit3)
				{
					Digit4.Focus();
				}
				else if (sender == Digit4)
				{
					Digit5.Focus();
				}
				else if (sender == Digit5)
				{
					Digit6.Focus();
				}
			}
			else if (e.NewTextValue == string.Empty)
			{
				// Clearing Digit1 has no earlier box, so focus stays there.
				if (sender == Digit6)
				{
					Digit5.Focus();
				}
				else if (sender == Digit5)
				{
					Digit4.Focus();
				}
				else if (sender == Digit4)
				{
					Digit3.Focus();
				}
				else if (sender == Digit3)
				{
					Digit2.Focus();
				}
				else if (sender == Digit2)
				{
					Digit1.Focus();
				}
			}
		}
	}
}
