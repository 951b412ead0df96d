// Stand-in for the maker's contact validation (S4EMobile.Core.Validacao), written from the app's calls.
using System.Text.RegularExpressions;

namespace S4EMobile.Core.Validacao
{
    public static class ValidacaoEmailTelefone
    {
        /// <summary>A Brazilian mobile: area code 11-99 and nine digits starting with 9, punctuation aside.</summary>
        public static bool TelefoneValido(string telefone)
        {
            var digitos = Utils.Digitos(telefone);
            return Regex.IsMatch(telefone ?? "", @"^[\d\s()\-]+$") && Regex.IsMatch(digitos, @"^[1-9][1-9]9\d{8}$");
        }

        public static bool EmailValido(string email)
        {
            return Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
