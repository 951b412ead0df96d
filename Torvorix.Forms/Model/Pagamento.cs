/*
 * Entity describing one invoice payment. It holds the barcode, invoice code, amount, status and
 * due date as display strings, flags for open, boleto, card, SMS and email, and contact data. Its
 * only logic turns the due date into a label with the Portuguese month name.
 */
using S4EMobile.Core.Interfaces;
using System;

namespace Torvorix.Forms.Model
{
    public class Pagamento : IEntity
    {
        public string CodigodeBarras { get; set; }
        public int CodigoFatura { get; set; }
        public Boolean Aberta { get; set; }
        public string Valor { get; set; }
        public string Vencimento { get; set; }
        public Boolean IsBoleto { get; set; }
        public string Color { get; set; }
        public string Informacao { get; set; }
        public string ValorFormatado { get; set; }
        public string StatusParcela { get; set; }
        
        public string Telefone { get; set; }
        public string Email { get; set; }

        public bool PagamentoCartao { get; set; }
        public bool IsSMS { get; set; }

        public bool IsEmail { get; set; }


        /// <summary>
        /// Recomputed from Vencimento on every read, so it throws whenever Vencimento is null or
        /// shorter than five characters.
        /// </summary>
        public string DataExtenso => DiaMesAnoExtenso(Vencimento);

        public string DiaMesAnoExtenso(string data)
        {
            string mes = "";
            // Reads the month from characters 3 and 4, as in a day/month/year string; null input
            // throws NullReferenceException and input under five characters throws
            // ArgumentOutOfRangeException.
            switch (data.Substring(3, 2))
            {
                case "01":
                    mes = "Janeiro";
                    break;
                case "02":
                    mes = "Fevereiro";
                    break;
                case "03":
                    mes = "Março";
                    break;
                case "04":
                    mes = "Abril";
                    break;
                case "05":
                    mes = "Maio";
                    break;
                case "06":
                    mes = "Junho";
                    break;
                case "07":
                    mes = "Julho";
                    break;
                case "08":
                    mes = "Agosto";
                    break;
                case "09":
                    mes = "Setembro";
                    break;
                case "10":
                    mes = "Outubro";
                    break;
                case "11":
                    mes = "Novembro";
                    break;
                case "12":
                    mes = "Dezembro";
                    break;
            }

            // Month digits "03" give "Março (" plus the input plus ")"; digits outside 01 to 12
            // leave mes empty, so the result starts with " (".
            return mes + " (" + data + ")";
        }
    }
}
