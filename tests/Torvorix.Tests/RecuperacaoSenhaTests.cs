using System.Linq;
using System.Text.RegularExpressions;
using Android.StandIn;
using S4EMobile.Associado.Pages;
using S4EMobile.Planos.Associado;
using Torvorix.Forms.Pages;
using Xunit;

namespace Torvorix.Tests
{
    public class RecuperacaoSenhaTests : TesteApp
    {
        public RecuperacaoSenhaTests()
        {
            // The app's send throttle is static: a countdown left by an earlier test would hold back the code.
            BaseApp.cronometroGlobalSMS?.Stop();
            BaseApp.cronometroGlobalEmail?.Stop();
            BaseApp.tempoCronometroGlobalSMS = BaseApp.tempoCronometroGlobalEmail = 0;
        }

        [Fact]
        public void RecuperaASenhaComCodigoPorSmsEEntraComANova()
        {
            Identificar(CpfMaria, "Maria da Silva Santos", "15/04/1982", "Helena da Silva");
            Tela<PagSelecionaFormaEnvioTokenAutenticacao2Fatores>();
            Assert.Equal(new[] { "SMS (11) *****-4321", "E-mail ma**********@example.com" }, Contatos());

            Aparelho.Selecionar("SMS");
            Tela<PagConfirmaçãoDeContatoParaEnvioDeCodigo>();
            Aparelho.Digitar("entryTelefoneCompleto", "11987654321");
            Aparelho.Tocar("btnConfirmarCelular");
            Tela<PagValidacaoTokenAutenticacao2Fatores>();
            Assert.Matches(@"^SMS para \(11\) ?98765-4321: ", Servidor.CaixaDeSaida.Single());
            DigitarCodigo(CodigoEnviado());
            Aparelho.Tocar("Continuar");

            Tela<PagTrocarSenha>();
            Aparelho.Digitar("txtNovaSenha", "8642");
            Aparelho.Digitar("txtConfirmacao", "8642");
            Aparelho.Tocar("Salvar");
            EsperarAlerta("Senha alterada com sucesso");
            Tela<PagLogin>();
            Assert.Null(BaseApp.usuarioLogado);

            Aparelho.Digitar("txtLogin", CpfMaria);
            Aparelho.Digitar("txtSenha", "8642");
            Aparelho.Tocar("ACESSAR");
            Tela<PagMenuPrincipal>();
            FecharPopups();
        }

        void Identificar(string cpf, string nome, string nascimento, string mae)
        {
            AbrirApp();
            Tela<PagLogin>();
            Aparelho.Tocar("Esqueci minha senha");
            Tela<PagEsqueciMinhaSenha>();
            Aparelho.Digitar("cpf", cpf);
            Aparelho.Digitar("etrNomeCompleto", nome);
            Aparelho.Digitar("etrDataNascimento", nascimento);
            Aparelho.Digitar("etrNomeDaMae", mae);
            Aparelho.Tocar("Avançar");
            Aguardar();
        }

        string[] Contatos() => Na(() =>
        {
            var lista = (Xamarin.Forms.CollectionView)Aparelho.Encontrar("ClvContatos")[0];
            return lista.ItemsSource.Cast<object>().Select(i => Aparelho.TextoDoItem(lista, i)).ToArray();
        });

        string CodigoEnviado() => Regex.Match(Servidor.CaixaDeSaida.Last(), @"\d{6}$").Value;

        void DigitarCodigo(string codigo)
        {
            for (int i = 0; i < codigo.Length; i++)
                Aparelho.Digitar("Digit" + (i + 1), codigo[i].ToString());
        }
    }
}
