/*
 * Shows a digital card page: the XAML-bound view model loads the card for the given id, the front
 * and back images are sized from the main page's dimensions, and a captured image of the card can
 * be shared as a JPEG.
 */
using System;
using System.IO;
using S4EMobile.Core.Controls;
using Torvorix.Forms.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagCarteiraDigital : ContentPage
    {
        public CarteiraViewModel CarteiraViewModel;
        public PagCarteiraDigital(int id = 0, string cpf = "")
        {
            this.InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // The cast requires the XAML to set a CarteiraViewModel as BindingContext, and the
            // view model gets a back reference to this page.
            CarteiraViewModel = (CarteiraViewModel)BindingContext;
            CarteiraViewModel.pagina = this;
            this.Title = "Carteirinha";
            CarteiraViewModel.Carteira(id);
            RedimensionaCarteira();
        }
     

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // With no drawing handler set, the tap does nothing; otherwise the handler supplies
            // the rendered image bytes.
            CaptureView.OnDrawing?.Invoke(async (bytes) =>
            {
                string path = System.IO.Path.Combine(FileSystem.CacheDirectory, "carteira.jpg");

                // FileMode.Create overwrites any earlier carteira.jpg, and the stream is closed
                // before the path is shared.
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                }
                await Share.RequestAsync(new ShareFileRequest()
                {
                    File = new ShareFile(path)
                });
            });
           
        }

        public void RedimensionaCarteira()
        {
            // The dimensions are assigned crosswise: the main page's width becomes each image's
            // height and its height becomes each image's width.
            var platformHeight = Application.Current.MainPage.Width;
            var platformWidth = Application.Current.MainPage.Height;

            imgFrente.WidthRequest = platformWidth;
            imgVerso.WidthRequest = platformWidth;
            imgFrente.HeightRequest = platformHeight;
            imgVerso.HeightRequest = platformHeight;
        }
    }
}
