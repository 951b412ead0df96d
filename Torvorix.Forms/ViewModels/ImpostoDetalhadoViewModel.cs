/*
 * Shows a yearly tax document as a PDF. CarregarPdfAsync takes the base64 text that the inherited
 * CarregarImposto returns for Ano and decodes it. It then writes the bytes to disk through the
 * platform ILocalFileProvider and exposes a PdfWebView that points at the saved path. The
 * DownloadPdf command passes Ano to the inherited DownloadPdfAsync, so Ano has to be set before
 * either path runs.
 */
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core;
using S4EMobile.Core.Controls;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.IO;
using System;

namespace Torvorix.Forms.ViewModels
{
    public class ImpostoDetalhadoViewModel : IrDetalheViewModel
    {
        public int Ano { get; set; }
        /// <summary>
        /// Public backing property; assigning it directly skips the change notification that
        /// Imposto raises.
        /// </summary>
        public ObservableCollection<HtmlWebViewSource> imposto { get; set; }

        public ObservableCollection<HtmlWebViewSource> Imposto
        {
            get => imposto;
            set
            {
                imposto = value;
                OnPropertyChanged(nameof(Imposto));
            }
        }


        private PdfWebView pdfView { get; set; }
        public PdfWebView PdfWebView
        {
            get => pdfView;
            set
            {
                pdfView = value;
                OnPropertyChanged(nameof(PdfWebView));
            }
        }

        public System.Windows.Input.ICommand DownloadPdf { get; set; }

        public ImpostoDetalhadoViewModel()
        {
            // The command is created in the constructor, so it exists before any binding reads it.
            DownloadPdf = new Command(Download);
        }

        private void Download()
        {
            DownloadPdfAsync(Ano);
        }

        public async void CarregarPdfAsync()
        {
            try
            {
                ExibirCaixaProcessamento();

                ILocalFileProvider dependency = DependencyService.Get<ILocalFileProvider>();

                // Decoding happens before the dependency check; text that is not valid base64
                // throws and ends in the error alert.
                byte[] pdfAsByteArray = System.Convert.FromBase64String(await CarregarImposto(Ano));

                if (dependency == null)
                {
                    await pagina.DisplayAlert("Erro ao carregar dependencia", "Dependencia não encontrada", "OK");
                    return;
                }

                //converter o pdfBytes em um stream
                var pdfStream = new MemoryStream(pdfAsByteArray);
                // A new GUID file name is used on every load, so an earlier saved file is not
                // overwritten.
                var retornoPath = Task.Run(() => dependency.SaveFileToDisk(pdfStream, Guid.NewGuid().ToString() + ".pdf")).Result;

                // An empty path means nothing was saved, so no viewer is created.
                if (string.IsNullOrWhiteSpace(retornoPath))
                {
                    await pagina.DisplayAlert("Error baixar PDF", "não foi possivel encontrar o arquivo", "OK");
                    return;
                }

                // A new viewer replaces any earlier one through the notifying property and then
                // receives the saved file path as its Uri.
                PdfWebView = new PdfWebView();

                PdfWebView.Uri = retornoPath;
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }
    }
}
