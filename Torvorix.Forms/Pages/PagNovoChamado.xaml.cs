/*
 * Builds a page for opening a new request. Each constructor creates a view model, gives it a
 * reference back to this page, optionally presets a subject id and a detailed subject id, and then
 * asks it to refresh its subjects. The title comes from the configured menu entry whose Tipo
 * equals this page's runtime type. If any step of that chain is null, or the title is empty, the
 * title set in XAML stays.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using S4EMobile.Core.Configuracao;
using S4EMobile.Planos.Associado;
using Torvorix.Forms.ViewModels;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagNovoChamado : ContentPage
    {
        NovoChamadoViewModel novoChamadoViewModel;
        public PagNovoChamado()
        {
            novoChamadoViewModel = new NovoChamadoViewModel();
            InitializeComponent();
            // An empty string gives pages pushed from here a back button with no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            var titulo = BaseApp.configuracoes?.aplicacao?.menu?.itens?.FirstOrDefault(obj => obj.Tipo == this.GetType())?.Titulo;
            if (!string.IsNullOrEmpty(titulo))
                Title = titulo;

            BindingContext = novoChamadoViewModel;
            novoChamadoViewModel.pagina = this;
            novoChamadoViewModel.OnAtualizarAssuntos();
        }

        public PagNovoChamado(int assuntoId)
        {
            InitializeComponent();

            var titulo = BaseApp.configuracoes?.aplicacao?.menu?.itens?.FirstOrDefault(obj => obj.Tipo == this.GetType())?.Titulo;
            if (!string.IsNullOrEmpty(titulo))
                Title = titulo;

            novoChamadoViewModel = new NovoChamadoViewModel();
            novoChamadoViewModel.pagina = this;
            // Assigned before OnAtualizarAssuntos runs, so the preset id is already in place when
            // that call starts.
            novoChamadoViewModel.AssuntoId = assuntoId;
            novoChamadoViewModel.OnAtualizarAssuntos();
            BindingContext = novoChamadoViewModel;
        }
        
        public PagNovoChamado(int assuntoId, int assuntoDetalhadoId)
        {
            InitializeComponent();

            var titulo = BaseApp.configuracoes?.aplicacao?.menu?.itens?.FirstOrDefault(obj => obj.Tipo == this.GetType())?.Titulo;
            if (!string.IsNullOrEmpty(titulo))
                Title = titulo;

            novoChamadoViewModel = new NovoChamadoViewModel();
            novoChamadoViewModel.pagina = this;
            novoChamadoViewModel.AssuntoId = assuntoId;
            novoChamadoViewModel.AssuntoDetalhadoId = assuntoDetalhadoId;
            novoChamadoViewModel.OnAtualizarAssuntos();
            BindingContext = novoChamadoViewModel;
        }
    }
}
