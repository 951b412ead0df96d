using System.Linq;
using System.Text.RegularExpressions;
using Android.StandIn;
using S4EMobile.Associado.Pages;
using S4EMobile.Core;
using S4EMobile.Planos.Associado;
using Torvorix.Forms.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Torvorix.Tests
{
    /// <summary>
    /// Each test drives the app screen by screen against the in-memory server, so steps run in the
    /// order a user would take them.
    /// </summary>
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
            // The name typed in lower case passes the check and makes the temporary password; the holder's
            // contract phone is listed beside her own contacts.
            Identificar(CpfMaria, "maria da silva santos", "15/04/1982", "Helena da Silva");
            Tela<PagSelecionaFormaEnvioTokenAutenticacao2Fatores>();
            Assert.Equal(new[] { "SMS (11) *****-4321", "SMS (11) *****-2200", "E-mail ma**********@example.com" }, Contatos());
            // A mobile is already listed, so the offer to add one stays hidden; compare the test
            // with no mobile on file.
            Assert.Empty(Aparelho.Encontrar("Adicionar celular"));

            Aparelho.Selecionar("SMS");
            Tela<PagConfirmaçãoDeContatoParaEnvioDeCodigo>();
            Aparelho.Digitar("entryTelefoneCompleto", "11987654321");
            Aparelho.Tocar("btnConfirmarCelular");
            Tela<PagValidacaoTokenAutenticacao2Fatores>();
            // The optional space lets the sent number be written with or without a space after the
            // area code.
            Assert.Matches(@"^SMS para \(11\) ?98765-4321: ", Servidor.CaixaDeSaida.Single());
            DigitarCodigo(CodigoEnviado());
            Aparelho.Tocar("Continuar");

            Tela<PagTrocarSenha>();
            Aparelho.Digitar("txtNovaSenha", "8642");
            Aparelho.Digitar("txtConfirmacao", "8642");
            Aparelho.Tocar("Salvar");
            EsperarAlerta("Senha alterada com sucesso");
            Tela<PagLogin>();
            // Changing the password leaves no one logged in, so the new password is proven only
            // through a normal login below.
            Assert.Null(BaseApp.usuarioLogado);

            Aparelho.Digitar("txtLogin", CpfMaria);
            Aparelho.Digitar("txtSenha", "8642");
            Aparelho.Tocar("ACESSAR");
            Tela<PagMenuPrincipal>();
            FecharPopups();
        }

        [Fact]
        public void SemContatosCadastraOsDoPrimeiroAcessoEEscolheOndeReceber()
        {
            // She has no contacts on file (her record is id 3, checked at the end), so the
            // first-access contact form comes up instead of the choice of channel.
            Identificar("418.371.956-92", "Ana Clara da Silva Santos", "03/02/2012", "Maria da Silva Santos");
            Tela<PagCadastroContatosPrimeiroAcesso>();
            Aparelho.Tocar("Adicionar");
            EsperarAlerta("Número de celular inválido");
            // This number differs from the one accepted later only in its first digit after the
            // area code, and it is still rejected. Index 0 is the phone entry and 1 the e-mail
            // entry.
            Aparelho.Digitar("S4EEntry", "21887651234", 0);
            Aparelho.Tocar("Adicionar");
            // Alerts accumulate, so the first one is still in the list and two are expected.
            Assert.Equal(2, Aparelho.Alertas.Count(a => a.Contains("Número de celular inválido")));
            Aparelho.Digitar("S4EEntry", "21987651234", 0);
            Aparelho.Digitar("S4EEntry", "ana.clara@", 1);
            Aparelho.Tocar("Adicionar");
            EsperarAlerta("E-mail inválido");

            Aparelho.Digitar("S4EEntry", "ana.clara@example.com", 1);
            Aparelho.Tocar("Adicionar");
            Tela<PagSelecionaFormaEnvioTokenAutenticacao2Fatores>();
            Aguardar();
            Assert.Equal(new[] { "SMS (21) *****-1234", "E-mail an*******@example.com" }, Contatos());
            // Confirming the contacts replaces the first-access page rather than stacking on it,
            // so going back leads straight to login.
            Assert.Equal(new[] { "PagLogin", "PagSelecionaFormaEnvioTokenAutenticacao2Fatores" },
                Na(() => Application.Current.MainPage.Navigation.NavigationStack.Select(p => p.GetType().Name).ToArray()));
            // Phones are stored as the area code in parentheses followed by the bare digits, with
            // no space or hyphen.
            Assert.Equal(new[] { "(21)987651234", "ana.clara@example.com" }, Servidor.Memoria.beneficiarios.Single(b => b.id == 3).contatos.Select(c => c.valor));
        }

        [Fact]
        public void SemCelularOfereceCadastrarUmEOWhatsapp()
        {
            var maria = Servidor.Memoria.beneficiarios.Single(b => b.id == 1);
            // Dropping contact 3 (the mobile) and the contract phones leaves no SMS channel at
            // all.
            maria.contatos.RemoveAll(c => c.tteSequencial == 3);
            maria.contatosContrato.Clear();
            Identificar(CpfMaria, "Maria da Silva Santos", "15/04/1982", "Helena da Silva");
            Tela<PagSelecionaFormaEnvioTokenAutenticacao2Fatores>();
            Assert.Equal(new[] { "E-mail ma**********@example.com" }, Contatos());
            Aparelho.Tocar("(00)5555-0100");
            Aguardar();
            // Tapping the number shown opens a wa.me link rather than dialling.
            Assert.Contains("https://wa.me/550000000000", DeviceState.OpenedUris.Select(u => u.ToString()));

            Aparelho.Tocar("Adicionar celular");
            Tela<PagCadastroContatosPrimeiroAcesso>();
            // Reached from here, the form holds a single entry for the mobile, unlike first
            // access, which also asks for an e-mail.
            Assert.Single(Aparelho.Encontrar("Adicionar"));
            Assert.Single(Aparelho.Encontrar("S4EEntry"));
            Aparelho.Digitar("S4EEntry", "11912345678", 0);
            Aparelho.Tocar("Adicionar");
            Tela<PagSelecionaFormaEnvioTokenAutenticacao2Fatores>();
            Aguardar();
            Assert.Equal(new[] { "SMS (11) *****-5678", "E-mail ma**********@example.com" }, Contatos());
        }

        [Fact]
        public void DadosPessoaisIncompletosOuErradosAlertamSemConsultar()
        {
            var casos = new[]
            {
                ("123.456.789", "Maria da Silva Santos", "15/04/1982", "Helena da Silva", "O Campo 'CPF' deve ser preenchido corretamente."),
                (CpfMaria, "", "15/04/1982", "Helena da Silva", "O Campo 'Nome completo' deve ser preenchido."),
                (CpfMaria, "Maria da Silva Santos", "31/02/1982", "Helena da Silva", "O Campo 'Data de nascimento' deve ser preenchido corretamente."),
                (CpfMaria, "Maria da Silva Santos", "15/04/1900", "Helena da Silva", "A 'Data de nascimento' está inválida"),
                (CpfMaria, "Maria da Silva Santos", "15/04/1982", "", "O Campo 'Nome da mãe' deve ser preenchido."),
                (CpfMaria, "Maria da Silva Santos", "16/04/1982", "Helena da Silva", "Falha ao validar os dados do usuário."),
                (CpfMaria, "Maria da Silva Santos", "15/04/1982", "Helena Souza", "Falha ao validar os dados do usuário."),
            };
            // Blanks only open the form. Each case then refills it and must raise exactly one
            // alert and stay on the page.
            Identificar("", "", "", "");
            foreach (var (cpf, nome, nascimento, mae, alerta) in casos)
            {
                Aparelho.Alertas.Clear();
                Preencher(cpf, nome, nascimento, mae);
                // Each alert is recorded with a leading ": " before its message.
                Assert.Equal(": " + alerta, Aparelho.Alertas.Single());
                Tela<PagEsqueciMinhaSenha>();
            }
            // Upper case, a doubled space and an accent still match the name and mother's name on
            // file.
            Preencher(CpfMaria, "MARIA DA SILVA  SANTOS", "15/04/1982", "Helena da Sílva");
            Tela<PagSelecionaFormaEnvioTokenAutenticacao2Fatores>();
        }

        [Fact]
        public void ContatoRedigitadoErradoAlertaEOCertoEnviaOCodigo()
        {
            // A ten-digit mobile on file, so that it can be retyped whole with its hyphen.
            Servidor.Memoria.beneficiarios.First(b => b.cpf == CpfMaria).contatos.First(c => c.tteSequencial == 3).valor = "(11) 8765-4321";
            Identificar(CpfMaria, "Maria da Silva Santos", "15/04/1982", "Helena da Silva");
            Aparelho.Selecionar("SMS");
            Tela<PagConfirmaçãoDeContatoParaEnvioDeCodigo>();
            // The typed number does not match the one on file, so it is refused.
            Aparelho.Digitar("entryTelefoneCompleto", "11987654320");
            Aparelho.Tocar("btnConfirmarCelular");
            EsperarAlerta("O número digitado está inválido.");
            Aparelho.Voltar();
            Tela<PagSelecionaFormaEnvioTokenAutenticacao2Fatores>();

            Aparelho.Selecionar("E-mail");
            Tela<PagConfirmaçãoDeContatoParaEnvioDeCodigo>();
            Assert.Equal("ma**********@example.com", Na(() => ((Label)Aparelho.Encontrar("lblEmailMascarado")[0]).Text));
            Aparelho.Digitar("entryEmailCompleto", "maria.santos@example.org");
            Aparelho.Tocar("btnConfirmarEmail");
            EsperarAlerta("O Email digitado está inválido");
            // A refused contact sends nothing.
            Assert.Empty(Servidor.CaixaDeSaida);

            Aparelho.Digitar("entryEmailCompleto", "maria.santos@example.com");
            Aparelho.Tocar("btnConfirmarEmail");
            Tela<PagValidacaoTokenAutenticacao2Fatores>();
            Assert.StartsWith("E-mail para maria.santos@example.com: ", Servidor.CaixaDeSaida.Single());

            // While the countdown runs, confirming again goes to the code already sent.
            Aparelho.Voltar();
            Tela<PagConfirmaçãoDeContatoParaEnvioDeCodigo>();
            Aparelho.Tocar("btnConfirmarEmail");
            Tela<PagValidacaoTokenAutenticacao2Fatores>();
            Assert.Single(Servidor.CaixaDeSaida);

            Aparelho.Voltar();
            // Two steps back leave both the code page and the confirmation page.
            Aparelho.Voltar();
            Tela<PagSelecionaFormaEnvioTokenAutenticacao2Fatores>();
            Aparelho.Selecionar("SMS");
            Tela<PagConfirmaçãoDeContatoParaEnvioDeCodigo>();
            // The number is typed in a different format from the stored "(11) 8765-4321" and is
            // accepted. The SMS countdown is separate from the e-mail one, so a new message goes
            // out to the number as typed.
            Aparelho.Digitar("entryTelefoneCompleto", "(11)8765-4321");
            Aparelho.Tocar("btnConfirmarCelular");
            Tela<PagValidacaoTokenAutenticacao2Fatores>();
            Assert.StartsWith("SMS para (11)8765-4321: ", Servidor.CaixaDeSaida.Last());
        }

        [Fact]
        public void CodigoIncompletoDesconhecidoOuVencidoAlertaEReenviarDaOutro()
        {
            Identificar(CpfMaria, "Maria da Silva Santos", "15/04/1982", "Helena da Silva");
            Aparelho.Selecionar("SMS");
            Aparelho.Digitar("entryTelefoneCompleto", "(11)987654321");
            Aparelho.Tocar("btnConfirmarCelular");
            Tela<PagValidacaoTokenAutenticacao2Fatores>();
            string codigo = CodigoEnviado();

            // Only five of the six digits are entered.
            DigitarCodigo(codigo.Substring(0, 5));
            Aparelho.Tocar("Continuar");
            EsperarAlerta("Por favor, preencha todos os dígitos corretamente.");
            // The wrong code is chosen so that it can never equal the real one.
            DigitarCodigo(codigo == "000000" ? "111111" : "000000");
            Aparelho.Tocar("Continuar");
            EsperarAlerta("O token informado está inválido.");
            // Moving the only token's expiry into the past takes the expired path without waiting.
            Servidor.Memoria.tokens2Fatores.Single().expira = System.DateTime.Now.AddSeconds(-1);
            DigitarCodigo(codigo);
            Aparelho.Tocar("Continuar");
            EsperarAlerta("O token expirou, por favor enviar novamente.");
            // The resend option stays hidden while the countdown runs.
            Assert.Empty(Aparelho.Encontrar("Reenviar código"));

            // With one second left, the countdown ends within the wait and resend appears.
            BaseApp.tempoCronometroGlobalSMS = 1;
            Aparelho.Esperar(() => Aparelho.Encontrar("Reenviar código").Count > 0, oQue: "Reenviar");
            Aparelho.Tocar("Reenviar código");
            Aguardar();
            Assert.Equal(2, Servidor.CaixaDeSaida.Count);
            // Resending clears the digit boxes.
            Assert.Equal("", Na(() => ((Entry)Aparelho.Encontrar("Digit1")[0]).Text));
            DigitarCodigo(CodigoEnviado());
            Aparelho.Tocar("Continuar");
            Tela<PagTrocarSenha>();
        }

        [Fact]
        public void TrocaDeSenhaPeloMenuConfereAAtualEAConfirmacao()
        {
            // Logs in with the current password "1234", which the steps below rely on.
            Entrar();
            Aparelho.Aba("Menu");
            Aparelho.Selecionar("Troca Senha");
            Tela<PagTrocarSenha>();
            Aparelho.Tocar("Salvar");
            EsperarAlerta("Informe a senha atual.");
            Aparelho.Digitar("txtSenhaAtual", "1234");
            Aparelho.Tocar("Salvar");
            EsperarAlerta("Informe a nova senha.");
            Aparelho.Digitar("txtNovaSenha", "5555");
            Aparelho.Digitar("txtConfirmacao", "5556");
            Aparelho.Tocar("Salvar");
            EsperarAlerta("As senhas não conferem.");
            // The wrong current password is reported only once the new password and its
            // confirmation agree, so the checks run in this order.
            Aparelho.Digitar("txtSenhaAtual", "4321");
            Aparelho.Digitar("txtConfirmacao", "5555");
            Aparelho.Tocar("Salvar");
            EsperarAlerta("Senha atual incorreta.");

            Aparelho.Digitar("txtSenhaAtual", "1234");
            Aparelho.Tocar("Salvar");
            EsperarAlerta("Senha alterada com sucesso");
            Tela<PagLogin>();
            // The stored hash must equal the app's own encryption of the new password.
            Assert.Equal(Criptografia.EncriptarInterno("5555"), Servidor.Memoria.beneficiarios.Single(b => b.id == 1).senhaHash);
        }

        void Identificar(string cpf, string nome, string nascimento, string mae)
        {
            AbrirApp();
            Tela<PagLogin>();
            Aparelho.Tocar("Esqueci minha senha");
            Tela<PagEsqueciMinhaSenha>();
            Preencher(cpf, nome, nascimento, mae);
        }

        void Preencher(string cpf, string nome, string nascimento, string mae)
        {
            Aparelho.Digitar("cpf", cpf);
            Aparelho.Digitar("etrNomeCompleto", nome);
            Aparelho.Digitar("etrDataNascimento", nascimento);
            Aparelho.Digitar("etrNomeDaMae", mae);
            Aparelho.Tocar("Avançar");
            Aguardar();
        }

        string[] Contatos() => Na(() =>
        {
            var lista = (CollectionView)Aparelho.Encontrar("ClvContatos")[0];
            return lista.ItemsSource.Cast<object>().Select(i => Aparelho.TextoDoItem(lista, i)).ToArray();
        });

        /// <summary>
        /// The code is the six digits ending the latest outbox message.
        /// </summary>
        string CodigoEnviado() => Regex.Match(Servidor.CaixaDeSaida.Last(), @"\d{6}$").Value;

        /// <summary>
        /// Each digit goes into its own box, Digit1 onward. A shorter code leaves the later boxes
        /// as they were.
        /// </summary>
        void DigitarCodigo(string codigo)
        {
            for (int i = 0; i < codigo.Length; i++)
                Aparelho.Digitar("Digit" + (i + 1), codigo[i].ToString());
        }
    }
}
