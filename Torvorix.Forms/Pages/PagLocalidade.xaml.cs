/*
 * A modal page where the user picks a state, then a city in that state, then a neighbourhood in
 * that city, each through its own modal picker page, and then hands the combined choice back to
 * whoever opened it. Each tap handler clears its own level and every level below it, in the entry
 * text and in the view model ids, then pushes a picker. That picker's ModalHandler callback fills
 * the text, the id and the matching part of _localidade. The city and neighbourhood taps need a
 * nonzero id for the level above. Confirming raises this page's ModalHandler with _localidade and
 * closes the modal.
 */
using S4EMobile.Associado.Pages;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagLocalidade : ContentPage
    {
        public event EventHandler ModalHandler;
        private readonly RedeDeAtendimentoViewModel redeAtendimento;

        /// <summary>
        /// Holds the selection that is passed out on confirm. Its Uf, Cidade and Bairro are filled
        /// with empty objects in the constructor, so a level that is never picked is still
        /// non-null.
        /// </summary>
        public Model.Localidade _localidade;
        public PagLocalidade()
        {
            this._localidade = new Model.Localidade();
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            redeAtendimento = new ViewModels.RedeDeAtendimentoViewModel(true);
            BindingContext = redeAtendimento;
            redeAtendimento.pagina = this;
            this._localidade.Bairro = new Bairro();
            this._localidade.Cidade = new Cidade();
            this._localidade.Uf = new Uf();
        }

        private async void ProcurarUf_Tapped(object sender, EventArgs e)
        {
            try
            {
                this.uf.Text = string.Empty;
                // An id of 0 means nothing is chosen. ProcurarCidade_Tapped checks UfId for this,
                // and ProcurarBairro_Tapped checks CidadeId.
                redeAtendimento.UfId = 0;
                this.cidade.Text = string.Empty;
                redeAtendimento.CidadeId = 0;
                this.bairro.Text = string.Empty;
                redeAtendimento.BairroId = 0;
                // _localidade.Uf is not reset here, so the previous state stays in it until the
                // picker returns a new one.
                this._localidade.Cidade = new Cidade();
                this._localidade.Bairro = new Bairro();
                UfPage page = new UfPage();
                page.ModalHandler += (o, args) =>
                {
                    // The picker passes the chosen item as the event sender. Only Id and sigla are
                    // copied into a fresh Uf.
                    Uf uf = (Uf)o;
                    this.uf.Text = uf.sigla.ToString();
                    redeAtendimento.UfId = uf.Id;
                    this._localidade.Uf = new Uf()
                    {
                        Id = uf.Id,
                        sigla = uf.sigla
                    };
                };
                await Navigation.PushModalAsync(page, true);
            }
            catch (Exception ex)
            {
                // The handler is async void, so an exception escaping it would not reach any
                // caller. It is shown to the user instead.
                await this.DisplayAlert("", ex.Message, "Ok");
            }
        }


        private async void ProcurarCidade_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (redeAtendimento.UfId != 0)
                {
                    this.cidade.Text = string.Empty;
                    redeAtendimento.CidadeId = 0;
                    this.bairro.Text = string.Empty;
                    redeAtendimento.BairroId = 0;
                    this._localidade.Bairro = new Bairro();
                    // The state id comes from the view model, which ProcurarUf_Tapped's callback
                    // set.
                    CidadePage page = new CidadePage(redeAtendimento.UfId, 0);
                    page.ModalHandler += (o, args) =>
                    {
                        // The callback copies only Id and Nome into a new Cidade.
                        Cidade cidade = (Cidade)o;
                        this.cidade.Text = cidade.Nome;
                        redeAtendimento.CidadeId = cidade.Id;
                        this._localidade.Cidade = new Cidade()
                        {
                            Id = cidade.Id,
                            Nome = cidade.Nome
                        };
                    };
                    await Navigation.PushModalAsync(page, true);
                }
                else
                {
                    await this.DisplayAlert("", "Selecione um estado.", "Ok");
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("", ex.Message, "Ok");
            }
        }


        private async void ProcurarBairro_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (redeAtendimento.CidadeId != 0)
                {
                    this.bairro.Text = string.Empty;
                    redeAtendimento.BairroId = 0;
                    // This picker is scoped by the city id set in ProcurarCidade_Tapped's
                    // callback.
                    BairroPage page = new BairroPage(redeAtendimento.CidadeId);
                    page.ModalHandler += (o, args) =>
                    {
                        Bairro bairro = (Bairro)o;
                        this.bairro.Text = bairro.Nome;
                        redeAtendimento.BairroId = bairro.Id;
                        this._localidade.Bairro = new Bairro()
                        {
                            Id = bairro.Id,
                            Nome = bairro.Nome
                        };
                    };
                    await Navigation.PushModalAsync(page, true);
                }
                else
                {
                    await this.DisplayAlert("", "Selecione uma cidade.", "Ok");
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("", ex.Message, "Ok");
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Lower levels cleared by a later state or city tap start empty again in _localidade.
            ModalHandler?.Invoke(this._localidade, EventArgs.Empty);
            await Navigation.PopModalAsync(true);
        }

        /// <summary>
        /// Closes the page without raising ModalHandler, so the opener receives no selection.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync(true);
        }
    }
}
