// Stand-in for the maker's view models (S4EMobile.Associado.ViewModels), written from the app's calls and
// XAML bindings. Where the app always supplies the behaviour itself, the member is abstract.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using S4EMobile.Associado.Apis;
using S4EMobile.Associado.Pages;
using S4EMobile.Core;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado;
using S4EMobile.Planos.Associado.Apis;
using Xamarin.Forms;

namespace S4EMobile.Associado.ViewModels
{
    public class LoginViewModel : PageViewModel
    {
        private string login;
        private string senha;
        public string Login { get => login; set => Definir(ref login, value, nameof(Login)); }
        public string Senha { get => senha; set => Definir(ref senha, value, nameof(Senha)); }
        public bool ExibirAjudaSenha { get; set; }
        public ICommand Autenticar { get; }

        public LoginViewModel()
        {
            Autenticar = new Command(OnAutenticar);
        }

        public async void OnAutenticar()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Login) || string.IsNullOrEmpty(Senha))
                {
                    await pagina.DisplayAlert("", "Informe o CPF e a senha.", "OK");
                    return;
                }
                ExibirCaixaProcessamento();
                var usuario = await new APIAutenticacao().autenticarUsuario(Login, Criptografia.EncriptarInterno(Senha).Replace("+", "%2B"), BaseApp.configuracoes.pushToken, 0);
                liberarUsuario(usuario);
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("", ex.Message, "OK");
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }

        /// <summary>Keeps the signed-in member and opens the main page.</summary>
        public virtual void liberarUsuario(Usuario usuario)
        {
            BaseApp.usuarioLogado = usuario;
            Application.Current.MainPage = new NavigationPage((Page)Activator.CreateInstance(BaseApp.configuracoes.paginaPrincipal));
        }
    }

    public abstract class ChamadoViewModel : PageViewModel
    {
        private Chamado chamado;
        private bool atualizandoMensagens;
        private ObservableCollection<ChamadoMensagem> mensagens;
        public Chamado Chamado { get => chamado; set => Definir(ref chamado, value, nameof(Chamado)); }
        public bool AtualizandoMensagens { get => atualizandoMensagens; set => Definir(ref atualizandoMensagens, value, nameof(AtualizandoMensagens)); }
        public ObservableCollection<ChamadoMensagem> Mensagens { get => mensagens; set => Definir(ref mensagens, value, nameof(Mensagens)); }
        public ICommand IncluirInteracao { get; }
        public ICommand AtualizarMensagens { get; }

        protected ChamadoViewModel()
        {
            IncluirInteracao = new Command(OnIncluirInteracao);
            AtualizarMensagens = new Command(OnCarregarMensagens);
        }

        public abstract void OnIncluirInteracao();

        public async void OnCarregarMensagens()
        {
            try
            {
                AtualizandoMensagens = true;
                Mensagens = new ObservableCollection<ChamadoMensagem>(await new APIChamados().Mensagens(Chamado.id));
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
            finally
            {
                AtualizandoMensagens = false;
            }
        }
    }

    public abstract class ChamadosViewModel : PageViewModel
    {
        private bool atualizandoItens;
        private ObservableCollection<Chamado> itens;
        public bool AtualizandoItens { get => atualizandoItens; set => Definir(ref atualizandoItens, value, nameof(AtualizandoItens)); }
        public ObservableCollection<Chamado> Itens { get => itens; set => Definir(ref itens, value, nameof(Itens)); }
        public int? AssuntoId { get; set; }
        public int? AssuntoDetalhadoId { get; set; }
        public int? SituacaoId { get; set; }
        public ICommand AtualizarItens { get; }
        public ICommand FiltrarChamados { get; }
        public ICommand CriarChamado { get; }

        protected ChamadosViewModel()
        {
            AtualizarItens = new Command(OnCarregarItens);
            FiltrarChamados = new Command(OnFiltrarChamados);
            CriarChamado = new Command(OnCriarChamado);
        }

        public abstract void OnCriarChamado();

        /// <summary>The member's tickets, narrowed to the chosen subject or situation.</summary>
        public async void OnCarregarItens()
        {
            try
            {
                AtualizandoItens = true;
                var chamados = await new APIChamados().recuperar();
                Itens = new ObservableCollection<Chamado>(chamados.Where(c =>
                    (!AssuntoId.HasValue || c.assuntoId == AssuntoId) &&
                    (!AssuntoDetalhadoId.HasValue || c.assuntoDetalhadoId == AssuntoDetalhadoId) &&
                    (!SituacaoId.HasValue || c.situacaoId == SituacaoId)));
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

        /// <summary>Asks for a situation or a subject to filter by ("Todos" clears the filter), then reloads.</summary>
        private async void OnFiltrarChamados()
        {
            try
            {
                var api = new APIChamados();
                var filtro = await pagina.DisplayActionSheet("Filtrar por", "Cancelar", null, "Situação", "Assunto", "Todos");
                if (filtro == "Situação")
                {
                    var situacoes = await api.Situacoes();
                    var escolha = await pagina.DisplayActionSheet("Situação", "Cancelar", null, situacoes.Select(s => s.descricao).ToArray());
                    var situacao = situacoes.FirstOrDefault(s => s.descricao == escolha);
                    if (situacao == null)
                        return;
                    SituacaoId = situacao.id;
                    AssuntoId = AssuntoDetalhadoId = null;
                }
                else if (filtro == "Assunto")
                {
                    var assuntos = await api.Assuntos();
                    var escolha = await pagina.DisplayActionSheet("Assunto", "Cancelar", null, assuntos.Select(a => a.descricao).ToArray());
                    var assunto = assuntos.FirstOrDefault(a => a.descricao == escolha);
                    if (assunto == null)
                        return;
                    AssuntoId = assunto.id;
                    SituacaoId = AssuntoDetalhadoId = null;
                }
                else if (filtro == "Todos")
                {
                    AssuntoId = AssuntoDetalhadoId = SituacaoId = null;
                }
                else
                {
                    return;
                }
                OnCarregarItens();
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }

    public abstract class NovoChamadoViewModel : PageViewModel
    {
        private ObservableCollection<ChamadoAssunto> assuntos;
        private ObservableCollection<ChamadoAssuntoDetalhado> assuntosDetalhados;
        private ChamadoAssunto assuntoSelecionado;
        private bool habilitarAssuntos = true;
        private bool habilitarAssuntosDetalhados;
        private string mensagem;
        protected ChamadoAssuntoDetalhado assuntoDetalhadoSelecionado;

        public ObservableCollection<ChamadoAssunto> Assuntos { get => assuntos; set => Definir(ref assuntos, value, nameof(Assuntos)); }
        public ObservableCollection<ChamadoAssuntoDetalhado> AssuntosDetalhados { get => assuntosDetalhados; set => Definir(ref assuntosDetalhados, value, nameof(AssuntosDetalhados)); }
        public bool HabilitarAssuntos { get => habilitarAssuntos; set => Definir(ref habilitarAssuntos, value, nameof(HabilitarAssuntos)); }
        public bool HabilitarAssuntosDetalhados { get => habilitarAssuntosDetalhados; set => Definir(ref habilitarAssuntosDetalhados, value, nameof(HabilitarAssuntosDetalhados)); }
        public string Mensagem { get => mensagem; set => Definir(ref mensagem, value, nameof(Mensagem)); }
        public int? AssuntoId { get; set; }
        public int? AssuntoDetalhadoId { get; set; }
        public ICommand Incluir { get; set; }

        /// <summary>Choosing a subject loads its detailed subjects.</summary>
        public ChamadoAssunto AssuntoSelecionado
        {
            get => assuntoSelecionado;
            set
            {
                Definir(ref assuntoSelecionado, value, nameof(AssuntoSelecionado));
                CarregarAssuntosDetalhados();
            }
        }

        public virtual ChamadoAssuntoDetalhado AssuntoDetalhadoSelecionado
        {
            get => assuntoDetalhadoSelecionado;
            set => Definir(ref assuntoDetalhadoSelecionado, value, nameof(AssuntoDetalhadoSelecionado));
        }

        protected NovoChamadoViewModel()
        {
            Incluir = new Command(OnIncluir);
        }

        public abstract void OnIncluir();

        /// <summary>Loads the subjects; a preselected subject is chosen and then cannot be changed.</summary>
        public async void OnAtualizarAssuntos()
        {
            try
            {
                Assuntos = new ObservableCollection<ChamadoAssunto>(await new APIChamados().Assuntos());
                if (AssuntoId.HasValue)
                {
                    AssuntoSelecionado = Assuntos.FirstOrDefault(a => a.id == AssuntoId);
                    HabilitarAssuntos = AssuntoSelecionado == null;
                }
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }

        private async void CarregarAssuntosDetalhados()
        {
            try
            {
                AssuntoDetalhadoSelecionado = null;
                AssuntosDetalhados = null;
                HabilitarAssuntosDetalhados = false;
                if (assuntoSelecionado == null)
                    return;
                AssuntosDetalhados = new ObservableCollection<ChamadoAssuntoDetalhado>(await new APIChamados().AssuntosDetalhados(assuntoSelecionado.id));
                HabilitarAssuntosDetalhados = true;
                if (AssuntoDetalhadoId.HasValue)
                {
                    AssuntoDetalhadoSelecionado = AssuntosDetalhados.FirstOrDefault(a => a.id == AssuntoDetalhadoId);
                    HabilitarAssuntosDetalhados = AssuntoDetalhadoSelecionado == null;
                }
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }

    public abstract class ConvenioViewModel : PageViewModel
    {
        public abstract void CarregaConvenios();
    }

    public abstract class CarteiraViewModel : PageViewModel
    {
        protected APICarteira APICarteira { get; set; }

        public abstract void Carteira(int dependenteId);
    }

    public class RedeDeAtendimentoViewModel : PageViewModel
    {
        private string dentista;
        public int UfId { get; set; }
        public int CidadeId { get; set; }
        public int BairroId { get; set; }
        public int EspecialidadeId { get; set; }
        public int PlanoId { get; set; }
        public string Dentista { get => dentista; set => Definir(ref dentista, value, nameof(Dentista)); }
        public string NomeFantasia { get; set; }
        public bool OutrosLocais { get; set; }

        /// <summary>The member's plan is the search's plan until a place is chosen.</summary>
        public RedeDeAtendimentoViewModel(bool outrosLocais, bool proximosAMim)
        {
            OutrosLocais = outrosLocais;
            PlanoId = BaseApp.usuarioLogado?.idPlano ?? 0;
        }
    }

    public abstract class FaturasViewModel : PageViewModel
    {
        protected FaturasViewModel()
        {
        }

        protected FaturasViewModel(ContentPage pagina) : base(pagina)
        {
        }

        public abstract void OnCarregarItens();
    }

    /// <summary>One invoice on the payments page.</summary>
    public class FaturaViewModel : PageViewModel
    {
    }

    public abstract class PagamentocartaoViewModel : PageViewModel
    {
        private ObservableCollection<PagamentoCartaoCredito> cartoes;
        public Fatura Fatura { get; }
        public ObservableCollection<PagamentoCartaoCredito> PagamentocartaoCredito { get => cartoes; set => Definir(ref cartoes, value, nameof(PagamentocartaoCredito)); }
        public ICommand CartaoTapped { get; }
        public ICommand RemoveCartao { get; }
        public ICommand AddCartao { get; }

        protected PagamentocartaoViewModel(Fatura fatura)
        {
            Fatura = fatura;
            CartaoTapped = new Command<PagamentoCartaoCredito>(OnCartaoTapped);
            RemoveCartao = new Command<PagamentoCartaoCredito>(OnRemoveCartao);
            AddCartao = new Command(async () => await pagina.Navigation.PushAsync(new PagCadastroCartao()));
        }

        public abstract Task OnPagamento(PagamentoCartaoCredito cartao);

        /// <summary>The member's saved cards.</summary>
        public async Task CarregaCartoes()
        {
            try
            {
                PagamentocartaoCredito = new ObservableCollection<PagamentoCartaoCredito>(await new APIPagamentoCartao().Cartoes());
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }

        /// <summary>Paying with the chosen card, once the member confirms.</summary>
        private async void OnCartaoTapped(PagamentoCartaoCredito cartao)
        {
            if (await pagina.DisplayAlert("Pagamento", $"Pagar {Fatura.valorFinal} com o cartão {cartao.cartao.Bandeira} {cartao.cartao.NumeroOfuscado}?", "Sim", "Não"))
                await OnPagamento(cartao);
        }

        private async void OnRemoveCartao(PagamentoCartaoCredito cartao)
        {
            try
            {
                if (!await pagina.DisplayAlert("Cartões", "Deseja remover este cartão?", "Sim", "Não"))
                    return;
                await new APIPagamentoCartao().RemoverCartao(cartao.cartao.Id);
                await CarregaCartoes();
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }

    public abstract class FichaClinicaViewModel : PageViewModel
    {
        private ObservableCollection<Utilizacao> pendentes;
        private ObservableCollection<Utilizacao> realizados;
        private bool pendentesVisiveis;
        private bool realizadosVisiveis;
        public ObservableCollection<Utilizacao> ProcedimentosPendentesCollection { get => pendentes; set => Definir(ref pendentes, value, nameof(ProcedimentosPendentesCollection)); }
        public ObservableCollection<Utilizacao> ProcedimentosRealizadosCollection { get => realizados; set => Definir(ref realizados, value, nameof(ProcedimentosRealizadosCollection)); }
        public bool IsProcedimentosPendentesVisible { get => pendentesVisiveis; set => Definir(ref pendentesVisiveis, value, nameof(IsProcedimentosPendentesVisible)); }
        public bool IsProcedimentosRealizadosVisible { get => realizadosVisiveis; set => Definir(ref realizadosVisiveis, value, nameof(IsProcedimentosRealizadosVisible)); }

        public abstract Task recuperarFichaClinica(bool todosRealizados, bool avaliarUltimosProcedimentos, string data, int idDependente);
    }

    /// <summary>The years that have an income-tax statement.</summary>
    public class IrViewModel : PageViewModel
    {
        private ObservableCollection<string> irList;
        public ObservableCollection<string> IrList { get => irList; set => Definir(ref irList, value, nameof(IrList)); }

        public async void CarregaIrImpostosAnos()
        {
            try
            {
                ExibirCaixaProcessamento();
                var anos = await new APIImpostoRenda().Anos();
                IrList = new ObservableCollection<string>(anos);
                if (anos.Count == 0)
                {
                    await pagina.DisplayAlert("", "Nenhuma informação para listagem.", "Ok");
                    await pagina.Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
                await pagina.Navigation.PopAsync();
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }
    }

    /// <summary>One year's income-tax statement as a PDF.</summary>
    public class IrDetalheViewModel : PageViewModel
    {
        /// <summary>The statement of the year, in base64.</summary>
        public Task<string> CarregarImposto(int ano)
        {
            return new APIImpostoRenda().Demonstrativo(ano);
        }

        /// <summary>Saves the statement where the device keeps downloads and says where.</summary>
        public async void DownloadPdfAsync(int ano)
        {
            try
            {
                ExibirCaixaProcessamento();
                var pdf = Convert.FromBase64String(await CarregarImposto(ano));
                var caminho = DependencyService.Get<ILocalFileProvider>().SaveFileToDisk(new MemoryStream(pdf), $"Demonstrativo_IR_{ano}.pdf");
                if (string.IsNullOrWhiteSpace(caminho))
                    await pagina.DisplayAlert("Erro", "Não foi possível salvar o arquivo.", "OK");
                else
                    await pagina.DisplayAlert("Imposto de Renda", "Demonstrativo salvo em " + caminho, "OK");
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }
    }
}
