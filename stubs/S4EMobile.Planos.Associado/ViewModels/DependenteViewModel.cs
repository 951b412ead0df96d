// Stand-in for the maker's profile view model (S4EMobile.Associado.ViewModels), written from the app's
// calls: the signed-in member's registration data, photo, banners, savings and the CEP lookup.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado;
using Xamarin.Forms;

namespace S4EMobile.Associado.ViewModels
{
    public class DependenteViewModel : PageViewModel
    {
        private Dependente dependente;
        private ImageSource foto;
        private ObservableCollection<Banner> banners;
        private Banner selectedItem;
        private string valorEconomizado;
        private string cep, logradouro, bairro, cidade, uf;
        private bool exibeFacebook, exibeLinkedin, exibeInstagram, exibeTwitter, exibeWhatsApp;

        public Dependente Dependente { get => dependente; set => Definir(ref dependente, value, nameof(Dependente)); }
        public ImageSource Foto { get => foto; set => Definir(ref foto, value, nameof(Foto)); }
        public ObservableCollection<Banner> Banners { get => banners; set => Definir(ref banners, value, nameof(Banners)); }
        public Banner SelectedItem { get => selectedItem; set => Definir(ref selectedItem, value, nameof(SelectedItem)); }
        public string ValorEconomizado { get => valorEconomizado; set => Definir(ref valorEconomizado, value, nameof(ValorEconomizado)); }
        public string Cep { get => cep; set => Definir(ref cep, value, nameof(Cep)); }
        public string Logradouro { get => logradouro; set => Definir(ref logradouro, value, nameof(Logradouro)); }
        public string Bairro { get => bairro; set => Definir(ref bairro, value, nameof(Bairro)); }
        public string Cidade { get => cidade; set => Definir(ref cidade, value, nameof(Cidade)); }
        public string Uf { get => uf; set => Definir(ref uf, value, nameof(Uf)); }
        public bool ExibeFacebook { get => exibeFacebook; set => Definir(ref exibeFacebook, value, nameof(ExibeFacebook)); }
        public bool ExibeLinkedin { get => exibeLinkedin; set => Definir(ref exibeLinkedin, value, nameof(ExibeLinkedin)); }
        public bool ExibeInstagram { get => exibeInstagram; set => Definir(ref exibeInstagram, value, nameof(ExibeInstagram)); }
        public bool ExibeTwitter { get => exibeTwitter; set => Definir(ref exibeTwitter, value, nameof(ExibeTwitter)); }
        public bool ExibeWhatsApp { get => exibeWhatsApp; set => Definir(ref exibeWhatsApp, value, nameof(ExibeWhatsApp)); }

        private static int Codigo => BaseApp.usuarioLogado.codigoDependente.GetValueOrDefault();

        /// <summary>Shows each social icon only when the operator configured its address.</summary>
        public void ConfiguraSociais()
        {
            var config = BaseApp.configuracoes.ConfigApp;
            ExibeFacebook = !string.IsNullOrWhiteSpace(config.facebook);
            ExibeLinkedin = !string.IsNullOrWhiteSpace(config.linkedin);
            ExibeInstagram = !string.IsNullOrWhiteSpace(config.instagram);
            ExibeTwitter = !string.IsNullOrWhiteSpace(config.twitter);
            ExibeWhatsApp = !string.IsNullOrWhiteSpace(config.whatsapp);
        }

        public Task CarregaImagens() => Carregar(async () =>
        {
            Banners = new ObservableCollection<Banner>(await new APIDependente().Banners());
            SelectedItem = Banners.Count > 0 ? Banners[0] : null;
        });

        /// <summary>The member's registration data; exibirProcessamento shows the busy indicator meanwhile.</summary>
        public Task CarregaDadosDependenteForm(bool exibirProcessamento = true) => Carregar(async () =>
        {
            if (exibirProcessamento)
                ExibirCaixaProcessamento();
            try
            {
                Dependente = await new APIDependente().Dados(Codigo);
                Cep = Dependente.cep;
                Logradouro = Dependente.logradouro;
                Bairro = Dependente.bairro;
                Cidade = Dependente.cidade;
                Uf = Dependente.uf;
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        });

        public Task CarregarFoto() => Carregar(async () =>
        {
            var base64 = await new APIDependente().Foto(Codigo);
            Foto = string.IsNullOrEmpty(base64) ? null : ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(base64)));
        });

        public Task CarregaDadosEconomia() => Carregar(async () =>
        {
            var economia = await new APIDependente().Economia(Codigo);
            ValorEconomizado = economia.valorEconomizado.ToString("C", CultureInfo.GetCultureInfo("pt-BR"));
        });

        /// <summary>Fills the address from the CEP; an unknown CEP fills nothing. The next field then gets the focus.</summary>
        public Task RecuperDadosCep(string cep, Entry proximoCampo) => Carregar(async () =>
        {
            var endereco = await new APIDependente().Cep(cep);
            if (endereco == null)
                return;
            Logradouro = endereco.logradouro;
            Bairro = endereco.bairro;
            Cidade = endereco.cidade;
            Uf = endereco.uf;
            proximoCampo?.Focus();
        });

        private async Task Carregar(Func<Task> carga)
        {
            try
            {
                await carga();
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
