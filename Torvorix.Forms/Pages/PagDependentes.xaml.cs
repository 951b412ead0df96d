/*
 * Lists dependents and opens a follow-up page for whichever one is tapped, chosen by the
 * AcoesDependente action given to the constructor. The constructor hands the page and action to
 * the view model taken from BindingContext and starts loading items without waiting. The selection
 * handler then uses the same stored action to pick the destination page.
 */
using Torvorix.Forms.ViewModels;
using S4EMobile.Associado.Pages;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagDependentes : ContentPage
    {
        /// <summary>
        /// Taken from BindingContext rather than created here.
        /// </summary>
        DependentesViewModel dependentesViewModel;
        AcoesDependente acao;
        public PagDependentes(AcoesDependente acao)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");

            this.acao = acao;

            // Only these two actions set a title here; any other action leaves Title as it was.
            if (acao == AcoesDependente.TOKEN_ATENDIMENTO)
            {
                this.Title = "Token de Atendimento";
            }
            else if (acao == AcoesDependente.COBERTURA)
            {
                this.Title = "Cobertura";
            }

            // Read after InitializeComponent, which loads the page's XAML; the cast throws if
            // BindingContext is not a DependentesViewModel.
            dependentesViewModel = (DependentesViewModel)this.BindingContext;
            dependentesViewModel.pagina = this;
            dependentesViewModel.Acao = acao;

#pragma warning disable CS4014 // Como esta chamada não é esperada, a execução do método atual continua antes de a chamada ser concluída
            // Not awaited, so the constructor returns before items arrive and any exception from
            // this task is not caught here.
            dependentesViewModel.OnCarregarItensCarteira().ConfigureAwait(false);
#pragma warning restore CS4014 // Como esta chamada não é esperada, a execução do método atual continua antes de a chamada ser concluída
        }
        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The finally block clears the selection, which raises this event again with a null
            // item, so the null case must be skipped.
            if (e.SelectedItem != null)
            {
                try
                {
                    var item = (Dependente)e.SelectedItem;

                    // An action with no matching case does nothing on tap.
                    switch (acao)
                    {
                        case AcoesDependente.CARTEIRA_DIGITAL:
                            // Only this destination also receives the dependent's cpf.
                            PagCarteiraDigital pagCarteiraDigital = new PagCarteiraDigital(item.id, item.cpf);
                            await Navigation.PushAsync(pagCarteiraDigital);
                            break;
                        case AcoesDependente.DADOS_CADASTRAIS:
                            PagDependente pagDependente = new PagDependente(item, true);
                            await Navigation.PushAsync(pagDependente);
                            break;
                        case AcoesDependente.TOKEN_ATENDIMENTO:
                            PagTokenAtendimento pagTokenAtendimento = new PagTokenAtendimento(item.id);
                            await Navigation.PushAsync(pagTokenAtendimento);
                            break;
                        case AcoesDependente.COBERTURA:
                            PagCobertura pagCobertura = new PagCobertura(item.id);
                            await Navigation.PushAsync(pagCobertura);
                            break;
                        case AcoesDependente.FICHA_CLINICA:
                            PagFichaClinica pagFichaClinica = new PagFichaClinica(item.id);
                            await Navigation.PushAsync(pagFichaClinica);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building or pushing a page is shown as an alert with the
                    // exception message.
                    await DisplayAlert("Erro", ex.Message, "OK");
                }
                finally
                {
                    ((ListView)sender).SelectedItem = null;
                }
            }
        }
    }
}
