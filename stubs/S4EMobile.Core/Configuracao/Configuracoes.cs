// Stand-in for the maker's app configuration (S4EMobile.Core.Configuracao), written from the app's calls:
// the page types, addresses and flags the app reads; ConfigApp is what the server sends.
using System;
using System.Collections.Generic;

namespace S4EMobile.Core.Configuracao
{
    public class Configuracoes
    {
        public bool usarMasterPage { get; set; }
        public bool usarTabbedPage { get; set; }
        public Type paginaMaster { get; set; }
        public Type paginaPrincipal { get; set; }
        public Type paginaInicial { get; set; }
        public Type paginaLogin { get; set; }
        public Type pagPagamentoCartao { get; set; }
        public Type pagAtualizarContato { get; set; }
        public Type paginaDependentes { get; set; }
        public string webApi { get; set; }
        public string webApp { get; set; }
        public string webApiV2 { get; set; }
        public string webApiPlano { get; set; }
        public string conhecaoNos { get; set; }
        public string conhecaoNosUrl { get; set; }
        public string pushToken { get; set; }
        public bool AtualizacaoContatosApenasTitular { get; set; }
        public Aplicacao aplicacao { get; set; }
        public ConfigApp ConfigApp { get; set; } = new ConfigApp();
    }

    public class Aplicacao
    {
        public string corPadrao { get; set; }
        public string descricao { get; set; }
        public string nome { get; set; }
        public string site { get; set; }
        public string siteLogin { get; set; }
        public Menu menu { get; set; }
    }

    public class Menu
    {
        public List<MenuItem> itens { get; set; } = new List<MenuItem>();
        public string usuarioFundoCor { get; set; }
        public string usuarioTextoCor { get; set; }
        public string textoCor { get; set; }
        public string rodapeTextoCor { get; set; }
    }

    public class MenuItem
    {
        public string Icone { get; set; }
        public string Titulo { get; set; }
        public Type Tipo { get; set; }
        public string Comando { get; set; }
        public object[] Parametros { get; set; }
    }

    /// <summary>The operator's settings for this app, as the server sends them.</summary>
    public class ConfigApp
    {
        public bool ExibeCarteira { get; set; }
        public bool ExibeRedeAtendimento { get; set; }
        public bool ExibeFaturas { get; set; }
        public bool ExibeFichaClinica { get; set; }
        public bool ExibeIr { get; set; }
        public bool ExibeConvenios { get; set; }
        public bool ExibeSolicitacoes { get; set; }
        public bool ExibeContatos { get; set; }
        public bool ExibeCartao { get; set; }
        public bool ExibeProcedimentosEmAnalise { get; set; }
        public bool ExibeProcedimentosPendentes { get; set; }
        public bool ExibeProcedimentosRealizados { get; set; }
        public bool exibirAjudaSenha { get; set; }
        public bool? ExibeCoberturaAppAssociado { get; set; }
        public bool? ExibeUtilitariosAppAssociado { get; set; }
        public bool? ExigeAtualizacaoContatosAppAssociado { get; set; }
        public bool? ExibeAvaliacaoApp { get; set; }
        public int? DiasIntervaloAtualizacaoContatos { get; set; }
        public int? QtdMesesEnvioAvaliacaoApp { get; set; }
        public bool AtualizacaoContatosApenasTitular { get; set; }
        public string facebook { get; set; }
        public string linkedin { get; set; }
        public string instagram { get; set; }
        public string twitter { get; set; }
        public string whatsapp { get; set; }
    }
}
