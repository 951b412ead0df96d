// Stand-in for the maker's models (agreements, banners, notices, links), written from the app's calls.
using System;

namespace S4EMobile.Core.Models
{
    public class Convenio
    {
        public int Id { get; set; }
        public DateTime? DataCadastro { get; set; }
        public DateTime? DataExclusao { get; set; }
        public string DescricaoConvenio { get; set; }
        public string Titulo { get; set; }
    }

    public class Banner
    {
        /// <summary>Base64 image.</summary>
        public string Imagem { get; set; }
        public string url { get; set; }
    }

    public class Notificacao
    {
        public string titulo { get; set; }
        public string mensagem { get; set; }
        public string data { get; set; }
    }

    public class Utilitario
    {
        public string titulo { get; set; }
        public string url { get; set; }
    }

    public class CanalAtendimento
    {
        public string descricao { get; set; }
        public string valor { get; set; }
    }
}
