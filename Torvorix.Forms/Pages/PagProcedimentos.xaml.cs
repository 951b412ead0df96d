/*
 * Code-behind for a Xamarin.Forms page that lists procedures through a ProcedimentoViewModel taken
 * from the XAML BindingContext. The constructor gives the view model this page and loads the data.
 * Tapping the performed-items header toggles that section and reloads. Selecting a row or pressing
 * its button builds a Procedimento from the row's Utilizacao and pushes PagAvaliacao through the
 * view model's page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using S4EMobile.Associado.ViewModels;
using Torvorix.Forms.ViewModels;
using S4EMobile.Associado.Pages;
using S4EMobile.Core.Models;
using System.Diagnostics.Contracts;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagProcedimentos : ContentPage
    {
        ProcedimentoViewModel _fichaClinicaViewModel;

        public ProcedimentoViewModel fichaClinicaViewModel
        {
            get { return _fichaClinicaViewModel; }
            set
            {
                _fichaClinicaViewModel = value;
            }
        }


        public PagProcedimentos()
        {
            InitializeComponent();
            
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");

            // InitializeComponent must already have set BindingContext to a ProcedimentoViewModel.
            // A different type makes this cast throw, and null fails on the next line.
            fichaClinicaViewModel = (ProcedimentoViewModel)BindingContext;
            // The handlers below navigate through this stored page reference.
            fichaClinicaViewModel.pagina = this;

            fichaClinicaViewModel.recuperarFichaClinica(false, false, "", 0);

        }

        void RealizadosTapped(object sender, EventArgs args)
        {
            // The flag is flipped before reloading, using the same arguments as the constructor.
            fichaClinicaViewModel.ExpandedRealizado = !fichaClinicaViewModel.ExpandedRealizado;

            fichaClinicaViewModel.recuperarFichaClinica(false, false, "", 0);
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem in finally raises this event again with null, which this check
            // skips. Clearing it also lets the same row be picked again.
            if (e.SelectedItem != null)
            {
                try
                {
                    Utilizacao procedimento = (Utilizacao)e.SelectedItem;
                    // codigoConsulta must hold integer text. Text such as "12a" throws
                    // FormatException, and a value above int.MaxValue throws OverflowException;
                    // either one ends in the alert below.
                    Procedimento proc = new Procedimento()
                    {
                        Id = int.Parse(procedimento.codigoConsulta),
                        Servico = new Servico()
                        {
                            Nome = procedimento.Servico.Nome,
                        }
                    };

                    if (proc != null)
                    {
                        await fichaClinicaViewModel.pagina.Navigation.PushAsync(new PagAvaliacao(proc));
                    }
                }
                catch (Exception er)
                {
                    await DisplayAlert("Erro", "Erro ao tentar abrir o procedimento", "OK");
                }
                finally
                {
                    ((ListView)sender).SelectedItem = null;
                }
                
            }
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // CommandParameter must be the row's Utilizacao, otherwise the cast throws and the
                // catch shows the alert.
                Utilizacao procedimento = (Utilizacao)((Button)sender).CommandParameter;
                Procedimento proc = new Procedimento()
                {
                    Id = int.Parse(procedimento.codigoConsulta),
                    Servico = new Servico()
                    {
                        Nome = procedimento.Servico.Nome,
                    }
                };

                if (proc != null)
                {
                    await fichaClinicaViewModel.pagina.Navigation.PushAsync(new PagAvaliacao(proc));
                }
            }
            catch (Exception er)
            {
                await DisplayAlert("Erro", "Erro ao tentar abrir o procedimento", "OK");
            }
        }
    }
}
