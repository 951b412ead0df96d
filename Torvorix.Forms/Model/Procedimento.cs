/*
 * Entity pairing a procedure name with its date, both plain strings.
 */
using S4EMobile.Core.Interfaces;

namespace Torvorix.Forms.Model
{
    public class Procedimento : IEntity
    {
        public string Nome { get; set; }
        public string Data { get; set; }
    }
}
