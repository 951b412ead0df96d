// Stand-in for the maker's models (places and the care network), written from the app's calls.
namespace S4EMobile.Core.Models
{
    public class Uf
    {
        public int Id { get; set; }
        public string sigla { get; set; }
        public string nome { get; set; }
    }

    public class Cidade
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }

    public class Bairro
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }

    public class Especialidade
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }

    public class Localizacao
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }

    public class Endereco
    {
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
    }

    /// <summary>A provider of the plan's care network.</summary>
    public class RedeAtendimento
    {
        public int id { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string nomeFantasia { get; set; }
        public string EnderecoCompleto { get; set; }
        public string endereco { get; set; }
        public string bairro { get; set; }
        public string municipio { get; set; }
        public string uf { get; set; }
        public string telefone { get; set; }
        public string especialidades { get; set; }
        public double distancia { get; set; }
    }

    /// <summary>Search filters for the care network.</summary>
    public class FiltrosRedeDeAtendimento
    {
        public int Municipio { get; set; }
        public string Token { get; set; }
        public int Especialidade { get; set; }
        public string Dentista { get; set; }
        public int Bairro { get; set; }
        public string Fantasia { get; set; }
        public int Plano { get; set; }
        public int Uf { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
