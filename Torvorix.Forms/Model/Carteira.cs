/*
 * Plain entity holding one member's card details: identity, kinship, registration, company, plan,
 * enrolment and health-card number, mostly settable strings with no validation.
 */
using S4EMobile.Core.Interfaces;

namespace Torvorix.Forms.Model
{
    public class Carteira : IEntity
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string DataNascimento { get; set; }
        
        public string GrauParentesco { get; set; }
        public string Matricula { get; set; }
        public string Empresa { get; set; }
        
        public int CodigoPlano { get; set; }
        public string Plano { get; set; }
        public string Adesao { get; set; }
        
        public string GrupodeEstados { get; set; }


        public string Responsavel { get; set; }
        /// <summary>
        /// Computed on each read; CodigoPlano 12 with Plano "Basic" gives "12 - Basic", and a null
        /// Plano gives "12 - ".
        /// </summary>
        public string CodigoPlanoPlano => $"{CodigoPlano} - {Plano}";

        public string NumeroCNS { get; set; }
    }
}
