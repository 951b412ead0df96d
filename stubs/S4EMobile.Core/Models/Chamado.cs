// Stand-in for the maker's models (support tickets), written from the app's calls.
using Xamarin.Essentials;

namespace S4EMobile.Core.Models
{
    public class Chamado
    {
        public int id { get; set; }
        public string protocolo { get; set; }
        public string data { get; set; }
        public string situacao { get; set; }
        public int situacaoId { get; set; }
        public string assunto { get; set; }
        public int assuntoId { get; set; }
        public string assuntoDetalhado { get; set; }
        public int assuntoDetalhadoId { get; set; }
    }

    public class ChamadoMensagem
    {
        public string data { get; set; }
        public string responsavel { get; set; }
        public string mensagem { get; set; }
    }

    public class ChamadoAssunto
    {
        public int id { get; set; }
        public string descricao { get; set; }
    }

    public class ChamadoAssuntoDetalhado
    {
        public int id { get; set; }
        public string descricao { get; set; }
    }

    public class ChamadoSituacao
    {
        public int id { get; set; }
        public string descricao { get; set; }
    }

    /// <summary>The server's answer to a new ticket or message.</summary>
    public class RetornoChamado
    {
        public int id { get; set; }
        public string mensagem { get; set; }
    }

    /// <summary>A file picked to attach to a ticket.</summary>
    public class ArquivoCRM
    {
        public FileResult arquivo { get; set; }
        public string nomeCompleto { get; set; }
        public string nomeExibido { get; set; }
        public string extensao { get; set; }
        public string base64 { get; set; }
    }
}
