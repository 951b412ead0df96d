/*
 * Extends the core agreement model with an image decoded lazily from a Base64 string.
 */
using System;
using Xamarin.Forms;

namespace Torvorix.Forms.Model
{
   public class ConvenioApp : S4EMobile.Core.Models.Convenio
   {
      public string ImageBase64 { get; set; }

      private ImageSource image;
      public ImageSource Image
      {
         get
         {
            if (image == null)
            {
               // Cached after the first read; ImageBase64 is only decoded when the stream is
               // opened, where bad Base64 throws FormatException.
               image = ImageSource.FromStream(() =>
               {
                  return new System.IO.MemoryStream(Convert.FromBase64String(ImageBase64));
               });
            }

            return image;
         }
      }
   }
}
