/*
 * Builds a page that lists Chamado items through the ChamadosViewModel set as its BindingContext
 * in XAML. Each constructor binds the first two toolbar items to the view model's filter and
 * create commands, gives the view model a reference to this page, and then loads items. The second
 * constructor can first set AssuntoId or SituacaoId from its arguments. Selecting a list item
 * opens a PagChamado for it.
 */
using Torvorix.Forms.ViewModels;
using S4EMobile.Core.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagFaleConosco : ContentPage
    {
        ChamadosViewModel chamadosViewModel;
        public PagFaleConosco()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // The cast needs the XAML to set BindingContext to a ChamadosViewModel.
            chamadosViewModel = (ChamadosViewModel)BindingContext;
            ToolbarItems[0].Command = chamadosViewModel.FiltrarChamados;
            ToolbarItems[1].Command = chamadosViewModel.CriarChamado;
            chamadosViewModel.pagina = this;
            chamadosViewModel.OnCarregarItens();
        }
        public PagFaleConosco(string tipo, int id)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            chamadosViewModel = (ChamadosViewModel)BindingContext;
            ToolbarItems[0].Command = chamadosViewModel.FiltrarChamados;
            ToolbarItems[1].Command = chamadosViewModel.CriarChamado;
            chamadosViewModel.pagina = this;

            // A tipo other than these two sets neither id, so loading proceeds as in the
            // parameterless constructor.
            switch (tipo)
            {
                case "assunto":
                    chamadosViewModel.AssuntoId = id;
                    break;
                case "situacao":  
                    chamadosViewModel.SituacaoId = id;
                    break;
            }

            chamadosViewModel.OnCarregarItens();
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem in finally raises this event again with null, which this check
            // ignores.
            if (e.SelectedItem != null)
            {
                try
                {
                    PagChamado _PagChamado = new PagChamado((Chamado)e.SelectedItem);
                    await Navigation.PushAsync(_PagChamado);
                }
                catch (Exception exp)
                {
                    await DisplayAlert("Novo chamado", exp.Message, "OK");
                }
                finally
                {
                    ((ListView)sender).SelectedItem = null;
                }
            }
        }
    }
}
