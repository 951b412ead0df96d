// Stand-in for the maker's core helpers (S4EMobile.Core), written from the app's calls: the platform
// services the app asks of DependencyService, masking and formatting of contacts, and the password form.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace S4EMobile.Core
{
    /// <summary>Device state the app checks before opening the care network.</summary>
    public interface IDispositivo
    {
        bool VerificarGPS();
        void NotificarGPS();
    }

    /// <summary>Asks the platform whether some installed app can open an address.</summary>
    public interface IAplicacao
    {
        bool validarUrl(string url);
    }

    /// <summary>Saves a file where the device keeps downloads and returns its full path ("" on failure).</summary>
    public interface ILocalFileProvider
    {
        string SaveFileToDisk(Stream stream, string fileName);
    }

    public static class Utils
    {
        /// <summary>"maria.santos@example.com" becomes "ma*********@example.com".</summary>
        public static string MascararEmail(string email)
        {
            if (string.IsNullOrEmpty(email) || email.IndexOf('@') < 0)
                return email;
            var arroba = email.IndexOf('@');
            var visivel = Math.Min(2, arroba);
            return email.Substring(0, visivel) + new string('*', arroba - visivel) + email.Substring(arroba);
        }

        /// <summary>Keeps the area code and the last four digits: "(11)98765-4321" becomes "(11) *****-4321".</summary>
        public static string MascararTelefone(string telefone)
        {
            var digitos = Digitos(telefone);
            if (digitos.Length < 6)
                return telefone;
            return "(" + digitos.Substring(0, 2) + ") " + new string('*', digitos.Length - 6) + "-" + digitos.Substring(digitos.Length - 4);
        }

        /// <summary>"11987654321" becomes "(11) 98765-4321"; other lengths are returned as given.</summary>
        public static string FormatarTelefone(string telefone)
        {
            var digitos = Digitos(telefone);
            if (digitos.Length != 10 && digitos.Length != 11)
                return telefone;
            return "(" + digitos.Substring(0, 2) + ") " + digitos.Substring(2, digitos.Length - 6) + "-" + digitos.Substring(digitos.Length - 4);
        }

        internal static string Digitos(string texto) => new string((texto ?? "").Where(char.IsDigit).ToArray());
    }

    public static class Criptografia
    {
        /// <summary>The form in which the app sends a password: Base64 of its SHA-256 (the server compares in this form).</summary>
        public static string EncriptarInterno(string texto)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(texto ?? "")));
        }
    }
}
