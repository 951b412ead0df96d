// Stand-in for the maker's models (the member, dependants and contacts), written from the app's calls.
using System;
using System.Collections.Generic;

namespace S4EMobile.Core.Models
{
    /// <summary>The signed-in member.</summary>
    public class Usuario
    {
        public int? codigoGrauParentesco { get; set; }
        public bool? primeiroAcessoApp { get; set; }
        public int? codigoDependente { get; set; }
        public List<Plano> listaPlanos { get; set; }
        public string nome { get; set; }
        public int codigoUsuario { get; set; }
        public string cpf { get; set; }
        public int idPlano { get; set; }
        public string tokenSessao { get; set; }
        public string email { get; set; }
        public string telefone { get; set; }
    }

    /// <summary>One plan entry the member holds.</summary>
    public class Plano
    {
        public int associadoId { get; set; }
        public string planoNome { get; set; }
    }

    public class Dependente
    {
        public int id { get; set; }
        public string cpf { get; set; }
        public string nome { get; set; }
        public int idPlano { get; set; }
        public string plano { get; set; }
        public int? cdGrauParentesco { get; set; }
        public int cdAssociadoTitular { get; set; }
        public string parentesco { get; set; }
        public string dataNascimento { get; set; }
        public string email { get; set; }
        public string celular { get; set; }
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
    }

    public enum AcoesDependente
    {
        CARTEIRA_DIGITAL,
        DADOS_CADASTRAIS,
        TOKEN_ATENDIMENTO,
        COBERTURA,
        FICHA_CLINICA
    }

    /// <summary>A contact as the server sends it.</summary>
    public class ContatoCompleto
    {
        public DateTime? tusDtAtualizacao { get; set; }
        public int? tteSequencial { get; set; }
        public bool Ativo { get; set; }
        public int Codigo { get; set; }
        public int CodigoSequencial { get; set; }
        public string OrigemInformacao { get; set; }
        public string NmContato { get; set; }
        public string Telefone { get; set; }
    }

    /// <summary>A contact offered for sending a code (50 = e-mail, else a phone).</summary>
    public class ContatoDep
    {
        public int tteSequencial { get; set; }
        public string Telefone { get; set; }
        public bool Ativo { get; set; }
        public int Codigo { get; set; }
        public int CodigoSequencial { get; set; }
        public string OrigemInformacao { get; set; }
        public string sNmContato { get; set; }

        public string iconeTipoEnvioCodigo => tteSequencial == 50 ? "ic_email" : "ic_sms";

        public string textoTipoEnvioCodigo => tteSequencial == 50 ? "E-mail" : "SMS";

        public string TelefoneMascarado => tteSequencial == 50 ? Utils.MascararEmail(Telefone) : Utils.MascararTelefone(Telefone);
    }

    public class AvaliacaoApp
    {
        public bool liberarEnvio { get; set; }
        public DateTime? dataUltimoEnvio { get; set; }
    }

    public class TokenAutenticacao2Fatores
    {
        public int idToken { get; set; }
        public bool? expirado { get; set; }
    }

    public class TokenAtendimento
    {
        public string token { get; set; }
        public string validade { get; set; }
    }
}
