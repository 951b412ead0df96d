/*
 * Groups a state, a city and a neighbourhood reference into one location object.
 */
using S4EMobile.Core.Models;

namespace Torvorix.Forms.Model
{
    public class Localidade
    {
        public Uf Uf { get; set; }
        public Cidade Cidade { get; set; }
        public Bairro Bairro { get; set; }
    }
}
