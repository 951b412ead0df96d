/*
 * Holds a Base64 string and exposes it as a lazily built image source for binding.
 */
using System;
using Xamarin.Forms;

namespace Torvorix.Forms.Model
{
    public class ImgBase
    {
        public string ImageBase64 { get; set; }

        private ImageSource image;
        public ImageSource Image
        {
            get
            {
                if (image == null)
                {
                    // Created once and reused; decoding is deferred to stream opening, so
                    // ImageBase64 is read then, and invalid or null input throws there.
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
