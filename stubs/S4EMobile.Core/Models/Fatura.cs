// Stand-in for the maker's models (invoices and card payments), written from the app's calls.
namespace S4EMobile.Core.Models
{
    public class Fatura
    {
        public int id { get; set; }
        /// <summary>Due date, "dd/MM/yyyy".</summary>
        public string vencimento { get; set; }
        public string vencimentoExtenso { get; set; }
        public string valorFinal { get; set; }
        public double valorTitulo { get; set; }
        public string valores { get; set; }
        public bool IsBoleto { get; set; }
        public string tipoPagamento { get; set; }
        public string tipoRecebimento { get; set; }
        public string ValorFormatado { get; set; }
        public bool paga { get; set; }
    }

    public class Cartao
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Bandeira { get; set; }
        public string NumeroOfuscado { get; set; }
        public string ImagemLogo { get; set; }
        public string Numero { get; set; }
        public string Validade { get; set; }
        public string CodigoSeguranca { get; set; }
    }

    public class PagamentoCartaoCredito
    {
        public int Id { get; set; }
        public double valor { get; set; }
        public int tipoTransacao { get; set; }
        public int quantidadeParcelas { get; set; }
        public Cartao cartao { get; set; }
    }
}
