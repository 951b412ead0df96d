// Stand-in for the member-portal server (its data), written from the app's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AssociadoServer
{
    /// <summary>Everything the server knows; loaded from dados.json, changed in memory only.</summary>
    public class Dados
    {
        public string _comentario { get; set; }
        /// <summary>The day the file's dates were written for; on load they move by whole months to today.</summary>
        public string dataReferencia { get; set; }
        public JObject configuracao { get; set; }
        public string imagemCarteira { get; set; }
        public List<PlanoDado> planos { get; set; } = new List<PlanoDado>();
        public List<Beneficiario> beneficiarios { get; set; } = new List<Beneficiario>();
        public List<UfDado> ufs { get; set; } = new List<UfDado>();
        public List<CidadeDado> cidades { get; set; } = new List<CidadeDado>();
        public List<BairroDado> bairros { get; set; } = new List<BairroDado>();
        public List<ItemDado> especialidades { get; set; } = new List<ItemDado>();
        public List<Prestador> prestadores { get; set; } = new List<Prestador>();
        public List<AssuntoDado> assuntos { get; set; } = new List<AssuntoDado>();
        public List<ItemDado> situacoes { get; set; } = new List<ItemDado>();
        public List<ChamadoDado> chamados { get; set; } = new List<ChamadoDado>();
        public List<ConvenioDado> convenios { get; set; } = new List<ConvenioDado>();
        public List<EnderecoDado> ceps { get; set; } = new List<EnderecoDado>();
        public List<BannerDado> banners { get; set; } = new List<BannerDado>();
        public List<NotificacaoDado> notificacoes { get; set; } = new List<NotificacaoDado>();
        public List<LinkDado> utilitarios { get; set; } = new List<LinkDado>();
        public List<CanalDado> canaisAtendimento { get; set; } = new List<CanalDado>();
        public List<AvaliacaoAppDado> avaliacoesApp { get; set; } = new List<AvaliacaoAppDado>();
        public List<AvaliacaoProcedimentoDado> avaliacoesProcedimento { get; set; } = new List<AvaliacaoProcedimentoDado>();
        public List<Token2FatoresDado> tokens2Fatores { get; set; } = new List<Token2FatoresDado>();
        public List<TokenAtendimentoDado> tokensAtendimento { get; set; } = new List<TokenAtendimentoDado>();

        public static Dados Carregar(string arquivo)
        {
            Dados dados = JsonConvert.DeserializeObject<Dados>(File.ReadAllText(arquivo));
            dados.AjustarDatas(DateTime.Today);
            return dados;
        }

        // Moves the file's dates by whole months so "recent", "overdue" and "future" stay true.
        void AjustarDatas(DateTime hoje)
        {
            if (string.IsNullOrEmpty(dataReferencia))
            {
                return;
            }
            DateTime referencia = DateTime.ParseExact(dataReferencia, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            int meses = (hoje.Year * 12 + hoje.Month) - (referencia.Year * 12 + referencia.Month);
            if (meses == 0)
            {
                return;
            }
            foreach (Beneficiario b in beneficiarios)
            {
                b.adesao = Datas.Mover(b.adesao, meses);
                b.contatos.ForEach(c => c.dtAtualizacao = Datas.Mover(c.dtAtualizacao, meses));
                foreach (FaturaDado f in b.faturas)
                {
                    f.vencimento = Datas.Mover(f.vencimento, meses);
                    f.dataPagamento = Datas.Mover(f.dataPagamento, meses);
                }
                b.procedimentos.ForEach(p => p.data = Datas.Mover(p.data, meses));
            }
            foreach (ChamadoDado c in chamados)
            {
                c.data = Datas.Mover(c.data, meses);
                c.atualizado = Datas.Mover(c.atualizado, meses);
                c.mensagens.ForEach(m => m.data = Datas.Mover(m.data, meses));
            }
            notificacoes.ForEach(n => n.data = Datas.Mover(n.data, meses));
        }
    }

    public class PlanoDado
    {
        public int id { get; set; }
        public string nome { get; set; }
        public List<CarenciaDado> carencias { get; set; } = new List<CarenciaDado>();
    }

    public class CarenciaDado
    {
        public string procedimento { get; set; }
        public int dias { get; set; }
    }

    /// <summary>A member (holder or dependant).</summary>
    public class Beneficiario
    {
        public int id { get; set; }
        public string cpf { get; set; }
        public string nome { get; set; }
        public string nomeMae { get; set; }
        public string dataNascimento { get; set; }
        public string senhaHash { get; set; }
        public int cdGrauParentesco { get; set; }
        public string parentesco { get; set; }
        public int cdAssociadoTitular { get; set; }
        public List<PlanoEntrada> planos { get; set; } = new List<PlanoEntrada>();
        public int idPlano { get; set; }
        public string adesao { get; set; }
        public bool primeiroAcessoApp { get; set; }
        public List<int> responsavelPor { get; set; } = new List<int>();
        public List<ContatoDado> contatos { get; set; } = new List<ContatoDado>();
        /// <summary>A holder's contract contacts, asked for by the holder's id with kind 1.</summary>
        public List<ContatoDado> contatosContrato { get; set; } = new List<ContatoDado>();
        public EnderecoDado endereco { get; set; }
        public string foto { get; set; }
        public List<FaturaDado> faturas { get; set; } = new List<FaturaDado>();
        public List<CartaoDado> cartoes { get; set; } = new List<CartaoDado>();
        public List<ProcedimentoDado> procedimentos { get; set; } = new List<ProcedimentoDado>();
    }

    /// <summary>One plan the member holds; associadoId identifies this membership.</summary>
    public class PlanoEntrada
    {
        public int associadoId { get; set; }
        public int planoId { get; set; }
    }

    /// <summary>A phone (tteSequencial 3..10) or e-mail (50).</summary>
    public class ContatoDado
    {
        public int tteSequencial { get; set; }
        public string valor { get; set; }
        public string dtAtualizacao { get; set; }
    }

    public class EnderecoDado
    {
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
    }

    public class FaturaDado
    {
        public int id { get; set; }
        public string vencimento { get; set; }
        public double valor { get; set; }
        public double desconto { get; set; }
        public string tipoPagamento { get; set; }
        public bool paga { get; set; }
        public double valorPago { get; set; }
        public string dataPagamento { get; set; }
    }

    /// <summary>A saved card: never the full number or the security code.</summary>
    public class CartaoDado
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Bandeira { get; set; }
        public string NumeroOfuscado { get; set; }
        public string ImagemLogo { get; set; }
    }

    public class ProcedimentoDado
    {
        public string codigoConsulta { get; set; }
        public string servico { get; set; }
        public string gto { get; set; }
        public string dentista { get; set; }
        public string data { get; set; }
        public double valorCoberto { get; set; }
        public bool realizado { get; set; }
    }

    public class UfDado
    {
        public int id { get; set; }
        public string sigla { get; set; }
        public string nome { get; set; }
    }

    public class CidadeDado
    {
        public int id { get; set; }
        public int ufId { get; set; }
        public string nome { get; set; }
    }

    public class BairroDado
    {
        public int id { get; set; }
        public int cidadeId { get; set; }
        public string nome { get; set; }
    }

    public class ItemDado
    {
        public int id { get; set; }
        public string nome { get; set; }
    }

    /// <summary>A provider of the care network.</summary>
    public class Prestador
    {
        public int id { get; set; }
        public string nomeFantasia { get; set; }
        public string endereco { get; set; }
        public int bairroId { get; set; }
        public int cidadeId { get; set; }
        public int ufId { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string telefone { get; set; }
        public List<int> especialidades { get; set; } = new List<int>();
        public List<int> planos { get; set; } = new List<int>();
    }

    public class AssuntoDado
    {
        public int id { get; set; }
        public string descricao { get; set; }
        public List<ItemDado> detalhados { get; set; } = new List<ItemDado>();
    }

    public class ChamadoDado
    {
        public int id { get; set; }
        public int beneficiarioId { get; set; }
        public string protocolo { get; set; }
        /// <summary>Opened at, "dd/MM/yyyy HH:mm".</summary>
        public string data { get; set; }
        /// <summary>Last change, "dd/MM/yyyy HH:mm[:ss]".</summary>
        public string atualizado { get; set; }
        /// <summary>Order of the last change within this run (breaks ties of atualizado).</summary>
        [JsonIgnore]
        public long ordem { get; set; }
        public int situacaoId { get; set; }
        public int assuntoId { get; set; }
        public int assuntoDetalhadoId { get; set; }
        public List<MensagemDado> mensagens { get; set; } = new List<MensagemDado>();
        public List<AnexoDado> anexos { get; set; } = new List<AnexoDado>();
    }

    public class MensagemDado
    {
        public string data { get; set; }
        public string responsavel { get; set; }
        public string mensagem { get; set; }
    }

    public class AnexoDado
    {
        public string nome { get; set; }
        public int tamanho { get; set; }
    }

    public class ConvenioDado
    {
        public int id { get; set; }
        public string titulo { get; set; }
        public string descricao { get; set; }
        public string dataCadastro { get; set; }
        public string imagem { get; set; }
    }

    public class BannerDado
    {
        public string imagem { get; set; }
        public string url { get; set; }
    }

    /// <summary>A notice; beneficiarioId 0 reaches every member.</summary>
    public class NotificacaoDado
    {
        public int beneficiarioId { get; set; }
        public string titulo { get; set; }
        public string mensagem { get; set; }
        public string data { get; set; }
    }

    public class LinkDado
    {
        public string titulo { get; set; }
        public string url { get; set; }
    }

    public class CanalDado
    {
        public string descricao { get; set; }
        public string valor { get; set; }
    }

    public class AvaliacaoAppDado
    {
        public int beneficiarioId { get; set; }
        public DateTime data { get; set; }
        public int nota { get; set; }
        public string comentario { get; set; }
    }

    public class AvaliacaoProcedimentoDado
    {
        public int beneficiarioId { get; set; }
        public int idProcedimento { get; set; }
        public int nota { get; set; }
        public string comentario { get; set; }
    }

    public class Token2FatoresDado
    {
        public int idToken { get; set; }
        public int idDependente { get; set; }
        public string codigo { get; set; }
        public DateTime expira { get; set; }
        public bool usado { get; set; }
    }

    public class TokenAtendimentoDado
    {
        public int idDependente { get; set; }
        public string token { get; set; }
        public DateTime validade { get; set; }
    }

    /// <summary>Date and money text in the forms the app reads.</summary>
    public static class Datas
    {
        static readonly string[] formatos = { "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy HH:mm", "dd/MM/yyyy", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd" };
        static readonly string[] meses = { "janeiro", "fevereiro", "março", "abril", "maio", "junho", "julho", "agosto", "setembro", "outubro", "novembro", "dezembro" };
        static readonly NumberFormatInfo real = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };

        public static DateTime? Ler(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
            {
                return null;
            }
            if (DateTime.TryParseExact(texto.Trim(), formatos, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime data))
            {
                return data;
            }
            if (DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
            {
                return data;
            }
            return null;
        }

        // Moves a date text by some months, keeping its format.
        public static string Mover(string texto, int meses)
        {
            if (string.IsNullOrWhiteSpace(texto))
            {
                return texto;
            }
            foreach (string formato in formatos)
            {
                if (DateTime.TryParseExact(texto, formato, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime data))
                {
                    return data.AddMonths(meses).ToString(formato, CultureInfo.InvariantCulture);
                }
            }
            return texto;
        }

        public static string Dia(DateTime data)
        {
            return data.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        public static string DiaHora(DateTime data)
        {
            return data.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        public static string Iso(DateTime data)
        {
            return data.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string Extenso(DateTime data)
        {
            return data.Day + " de " + meses[data.Month - 1] + " de " + data.Year;
        }

        /// <summary>"R$ 1.234,56".</summary>
        public static string Reais(double valor)
        {
            return "R$ " + valor.ToString("N2", real);
        }
    }
}
