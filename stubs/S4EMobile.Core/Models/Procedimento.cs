// Stand-in for the maker's models (clinical record, coverage and savings), written from the app's calls.
using System.Collections.Generic;

namespace S4EMobile.Core.Models
{
    public class Servico
    {
        public string Nome { get; set; }
    }

    public class Utilizacao
    {
        public string codigoConsulta { get; set; }
        public Servico Servico { get; set; }
        public string GTONumeronew { get; set; }
        public string ComplementoGTO { get; set; }
        public string servicoData { get; set; }
    }

    public class Utilizacoes
    {
        public List<Utilizacao> Pendentes { get; set; }
        public List<Utilizacao> Realizados { get; set; }
    }

    public class Procedimento
    {
        public int Id { get; set; }
        public Servico Servico { get; set; }
    }

    public class BaseGroup
    {
    }

    /// <summary>A waiting period as one line of text.</summary>
    public class Carencia
    {
        public string Nome { get; set; }
    }

    public class Economia
    {
        public double valorEconomizado { get; set; }
        public int quantidadeProcedimentos { get; set; }
    }
}
