// Stand-in for the maker's models (digital card), written from the app's calls.
using System;
using System.IO;
using Xamarin.Forms;

namespace S4EMobile.Core.Models
{
    public class CarteiraVirtual
    {
    }

    /// <summary>Front and back of the digital card as base64 images.</summary>
    public class CarteiraFrenteVerso
    {
        public string Frente { get; set; }
        public string Verso { get; set; }

        public ImageSource ImageFrente => Imagem(Frente);

        public ImageSource ImageVerso => Imagem(Verso);

        static ImageSource Imagem(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return null;
            }
            byte[] bytes = Convert.FromBase64String(base64);
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }
    }
}
