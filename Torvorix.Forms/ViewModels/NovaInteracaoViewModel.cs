/*
 * Backs a screen where the user adds a message to an existing Chamado and can attach files to it.
 * Files come from the camera, the photo library or the document picker. Each file is checked for
 * size and extension, then queued in ArquivosCollection, and IsArquivo and IsNotArquivo flip as
 * the list fills or empties. Incluir sends the text through APIChamados.incluirMensagem. It
 * attaches files only when that call returns a result and the list is not empty: it first replaces
 * Chamado with an entry from recuperar, then runs AnexarArquivos, which base64-encodes and uploads
 * each file. Chamado must be set before Incluir runs, because its id and protocolo are read first.
 */
using System;
using System.Linq;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado.Apis;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.IO;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Torvorix.Forms.Pages;

namespace Torvorix.Forms.ViewModels
{
    /// <summary>
    /// Relies on its base for pagina and for ExibirCaixaProcessamento and
    /// OcultarCaixaProcessamento, which every async handler here brackets its work with.
    /// </summary>
    public class NovaInteracaoViewModel : PageViewModel
    {
        /// <summary>
        /// Every assignment in this class sets both flags together with opposite values: false/true
        /// when there are no files, true/false once one is added.
        /// </summary>
        private bool isArquivo;
        private bool isNotArquivo;
		        
        /// <summary>
        /// The list is reachable both through this auto-property and through the wrapper below;
        /// only assigning the wrapper raises a change notification.
        /// </summary>
        public ObservableCollection<ArquivoCRM> arquivosCollection { get; set; }
        public ObservableCollection<ArquivoCRM> ArquivosCollection
        {
            get
            {
                return arquivosCollection;
            }
            set
            {
                arquivosCollection = value;
                OnPropertyChanged("ArquivosCollection");
            }
        }

        public bool IsArquivo
        {
            get
            {
                return isArquivo;
            }
            set
            {
                isArquivo = value;
                OnPropertyChanged("IsArquivo");
            }
        }

        public bool IsNotArquivo
        {
            get
            {
                return isNotArquivo;
            }
            set
            {
                isNotArquivo = value;
                OnPropertyChanged("IsNotArquivo");
            }
        }

        /// <summary>
        /// Read by OnIncluir, which refuses to send when this is null or empty.
        /// </summary>
        private string mensagem;
        public string Mensagem
        {
            get
            {
                return mensagem;
            }
            set
            {
                mensagem = value;
                OnPropertyChanged("Mensagem");
            }
        }

        /// <summary>
        /// OnIncluir reads its id and protocolo to post the message, then overwrites it with the
        /// first entry from recuperar before uploading files.
        /// </summary>
        private Chamado chamado;
        public Chamado Chamado
        {
            get
            {
                return chamado;
            }
            set
            {
                chamado = value;
                OnPropertyChanged("Chamado");
            }
        }

        /// <summary>
        /// Bound to the three handlers by inicializador; a view can invoke them only after
        /// construction has run it.
        /// </summary>
        public System.Windows.Input.ICommand Incluir { get; set; }
        public System.Windows.Input.ICommand AdicionarArquivo { get; set; }
        public System.Windows.Input.ICommand ExcluirArquivo { get; set; }

        /// <summary>
        /// Shared by both constructors, so the commands, the empty message, the empty file list and
        /// the no-file flag state are set the same way whichever one is used.
        /// </summary>
        void inicializador() 
        {
            this.AdicionarArquivo = new Command(OnAdicionarArquivo);
            this.ExcluirArquivo = new Command<Object>(OnExcluirArquivo);
            this.Incluir = new Command(OnIncluir);
            this.Mensagem = string.Empty;
            this.IsArquivo = false;
            this.IsNotArquivo = true;
            this.ArquivosCollection = new ObservableCollection<ArquivoCRM>();
        }

        public NovaInteracaoViewModel()
        {
            inicializador();
        }

        public NovaInteracaoViewModel(Xamarin.Forms.ContentPage pagina)
            : base(pagina)
        {
            inicializador();
        }

        /// <summary>
        /// Command target, so it is async void and nothing awaits it; every failure is caught here
        /// and shown as an alert.
        /// </summary>
        public async void OnIncluir()
        {
            try
            {
				this.ExibirCaixaProcessamento();

                // The thrown text becomes the alert below, and the pop is skipped, so the user
                // stays on the page with what they typed.
                if (string.IsNullOrEmpty(this.Mensagem))
                    throw new Exception("Por favor, digite a mensagem");

                APIChamados api = new APIChamados();
                // When incluirMensagem returns null, the attachment step is skipped and execution
                // still moves on to the navigation below.
                if (await api.incluirMensagem(Chamado.id, Chamado.protocolo, Mensagem) != null)           //adicionar mensagem
                {
                    if (this.ArquivosCollection.Count > 0)
                    {
                        var resp = await api.recuperar();                                                   //recuperar o chamado para upload do arquivo
                        // The first element of recuperar's list is taken as the ticket to attach
                        // to; an empty list leaves Chamado null, and no file is sent.
                        this.Chamado = (resp.Count > 0) ? resp[0] : null;
                        if (this.Chamado != null)
                            await this.AnexarArquivos();                                                    //anexar arquivos              
                    }
                }

                // Count - 2 is the page beneath this one: with a stack of [home, PagChamado,
                // this], idx is 1. That page must be a PagChamado for the cast; its
                // atualizarMensagens flag is set before this page is popped.
                int idx = this.pagina.Navigation.NavigationStack.Count - 2;
                ((PagChamado)this.pagina.Navigation.NavigationStack[idx]).atualizarMensagens = true;
                await this.pagina.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
				await this.pagina.DisplayAlert("Erro", ex.Message, "OK");
            }
			finally
			{
				// Runs after success, a validation error or an API error alike, so this method
				// never leaves the processing box on screen.
				this.OcultarCaixaProcessamento();
			}
        }
        /// <summary>
        /// Incluir arquivo anexo
        /// </summary>
        public async void OnAdicionarArquivo()
        {
            // Builds at most one ArquivoCRM per call and adds it only when both the 25 MB size
            // check and the allowed-extension check pass.
            try
            {
                this.ExibirCaixaProcessamento();

                ArquivoCRM item = new ArquivoCRM();
                // The sheet returns the tapped label, so the branches compare against the same
                // literals. Cancelar, or dismissing the sheet, matches no branch, and nothing is
                // added.
                string acao = await this.pagina.DisplayActionSheet("Selecionar arquivo a partir de:", "Cancelar", null, "📷 Câmera", "🖼 Biblioteca", "📁 Documentos");

                if (acao == "📷 Câmera")
                {
                    var photo = await MediaPicker.CapturePhotoAsync();
                    // A null photo means the user left the camera without a picture; the list is
                    // left untouched.
                    if (photo != null)
                    {
                        item.arquivo = photo;
                        // Camera and library items get nomeCompleto from the cache directory
                        // joined with FileName, while the size check below reads photo.FullPath.
                        item.nomeCompleto = Path.Combine(FileSystem.CacheDirectory, photo.FileName);       //recupear o nome completo do arquivo
                        item.nomeExibido = this.ExtrairNomeArquivo(item.nomeCompleto);                     //recuperar o nome do arquivo
                        // Takes the text after the last dot, so "/cache/foto.JPG" gives "JPG".
                        // With no dot, LastIndexOf is -1 and the whole name becomes the extension:
                        // "pdf" would then be accepted, "foto" rejected.
                        item.extensao = item.nomeCompleto.Substring(item.nomeCompleto.LastIndexOf('.') + 1);   //recuperar a extensão do arquivo   
                        // Size is read before type. FileInfo.Length throws when FullPath does not
                        // exist, and that lands in the catch below as an alert.
                        bool tamanho = this.ChecarTamanhoArquivo(photo);                                        //verificar o tamanho do arquivo
                        bool extensao = this.ChecarTipoArquivo(item.extensao);                                  //verificar o tipo do arquivo
                        if (tamanho && extensao)
                        {
                            this.ArquivosCollection.Add(item);
                            this.IsArquivo = true;
                            this.IsNotArquivo = false;
                        }
                        else
                        {
                            // When both checks fail, the type message is the one shown, because
                            // extensao is tested first.
                            if (!extensao)
                                await this.pagina.DisplayAlert("Erro", "O tipo de arquivo não é permitido", "OK");
                            else
                                await this.pagina.DisplayAlert("Erro", "O tamanho do arquivo excedeu 25MB", "OK");
                        }
                    }
                }
                else if (acao == "🖼 Biblioteca")
                {
                    var photo = await MediaPicker.PickPhotoAsync();
                    if (photo != null)
                    {
                        item.arquivo = photo;
                        item.nomeCompleto = Path.Combine(FileSystem.CacheDirectory, photo.FileName);       //recupear o nome completo do arquivo
                        item.nomeExibido = this.ExtrairNomeArquivo(item.nomeCompleto);                     //recuperar o nome do arquivo
                        item.extensao = item.nomeCompleto.Substring(item.nomeCompleto.LastIndexOf('.') + 1);   //recuperar a extensão do arquivo   
                        bool tamanho = this.ChecarTamanhoArquivo(photo);                                        //verificar o tamanho do arquivo
                        bool extensao = this.ChecarTipoArquivo(item.extensao);                                  //verificar o tipo da extensão do arquivo
                        if (tamanho && extensao)
                        {
                            this.ArquivosCollection.Add(item);
                            this.IsArquivo = true;
                            this.IsNotArquivo = false;
                        }
                        else
                        {
                            if (!extensao)
                                await this.pagina.DisplayAlert("Erro", "O tipo de arquivo não é permitido", "OK");
                            else
                                await this.pagina.DisplayAlert("Erro", "O tamanho do arquivo excedeu 25MB", "OK");
                        }
                    }
                }
                else if (acao == "📁 Documentos")
                {
                    var result = await FilePicker.PickAsync();
                    if (result != null)
                    {
                        item.arquivo = result;
                        // Document picks use FileName alone as nomeCompleto, so there is no
                        // directory part to strip and only the extension is removed for display.
                        item.nomeCompleto = result.FileName;                                                        //recupear o nome completo do arquivo
                        item.nomeExibido = this.ExtrairNomeArquivo(item.nomeCompleto);                                //recuperar o nome do arquivo
                        item.extensao = item.nomeCompleto.Substring(item.nomeCompleto.LastIndexOf('.') + 1);   //recuperar a extensão do arquivo 
                        bool tamanho = this.ChecarTamanhoArquivo(result);                                        //verificar o tamanho do arquivo
                        bool extensao = this.ChecarTipoArquivo(item.extensao);                                  //verificar o tipo do arquivo
                        if (tamanho && extensao)
                        {
                            this.ArquivosCollection.Add(item);
                            this.IsArquivo = true;
                            this.IsNotArquivo = false;
                        }
                        else
                        {
                            if (!extensao)
                                await this.pagina.DisplayAlert("Erro", "O tipo de arquivo não é permitido", "OK");
                            else
                                await this.pagina.DisplayAlert("Erro", "O tamanho do arquivo excedeu 25MB", "OK");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On the UI thread the alert is awaited before returning. Otherwise it is queued
                // on the main thread without waiting, so the finally can hide the processing box
                // before that alert appears.
                if (MainThread.IsMainThread)
                {
                    await this.pagina.DisplayAlert("Erro", ex.Message, "OK");
                    return;
                }
                MainThread.BeginInvokeOnMainThread
                (async () =>
                {
                    await this.pagina.DisplayAlert("Erro", ex.Message, "OK");
                    return;
                });
            }
			finally
			{
				this.OcultarCaixaProcessamento();
			}
        }

        /// <summary>
        /// Excluir arquivo de anexo
        /// </summary>
        /// <param name="item">Arquivo</param>
        public async void OnExcluirArquivo(Object item)
        {
            // A null argument does nothing. Matching is by nomeCompleto, not by reference, so if
            // two queued items share a path, only the first is removed.
            ArquivoCRM itemArquivo = (ArquivoCRM)item;
            if (itemArquivo != null)
            {
                ArquivoCRM arquivo = this.ArquivosCollection.FirstOrDefault(x => x.nomeCompleto.Equals(itemArquivo.nomeCompleto));
                if (arquivo != null)
                {
                    this.ArquivosCollection.RemoveAt(this.ArquivosCollection.IndexOf(arquivo));
                    // Emptying the list restores the no-file flag state; removing one of several
                    // files leaves the flags as they are.
                    if (this.ArquivosCollection.Count == 0)
                    {
                        this.IsArquivo = false;
                        this.IsNotArquivo = true;
                    }
                }
                else
                    await this.pagina.DisplayAlert("", "Falha ao remover o arquivo", "Ok");
            }
        }

        /// <summary>
        /// Realizar o upload no servidor
        /// </summary>
        public async Task AnexarArquivos()
        {
            // Requires Chamado to be set, since its id is read for every file. Files are encoded
            // and sent one at a time in list order. The first exception ends the loop, so later
            // files are not sent, and it is shown as an alert rather than rethrown, so OnIncluir
            // carries on to navigation.
            try
            {
				this.ExibirCaixaProcessamento();

                // Converte os aquivos anexados
                foreach (var arq in this.ArquivosCollection)
                {
                    // Fills arq.base64 in place; the upload on the next line reads that field.
                    await CarregarBase64(arq);                                      //converter o arquivo em base64                                                                          
                    // The server name is a new GUID plus "." plus the stored extension, so the
                    // same file sent twice gets two different names and the user's own name is not
                    // sent.
                    await new APIChamados().anexarArquivo(this.Chamado.id, Guid.NewGuid().ToString() + "." + arq.extensao, arq.base64);   //anexar arquivos para upload      
                }
            }
            catch (Exception ex)
            {
                await this.pagina.DisplayAlert("Erro ao anexar", ex.Message, "OK");
            }
			finally
			{
				this.OcultarCaixaProcessamento();
			}
        }
        /// <summary>
        /// Gerar o arquivo base 64
        /// </summary>
        /// <param name="arq">Arquivo</param>
        /// <returns></returns>
        public async Task CarregarBase64(ArquivoCRM arq)
        {           
            // An item with no arquivo returns early, and base64 keeps whatever value it already
            // had.
            var item = arq.arquivo;
            if (item == null)
                return;
            
            using (var stream = await item.OpenReadAsync())                                    //abrair o arquivo
            using (var ms = new MemoryStream())
            {
                // The whole file is buffered in memory. Base64 uses 4 characters per 3 bytes, so a
                // file at the 26,214,400-byte limit becomes 34,952,536 characters.
                await stream.CopyToAsync(ms);
                var fileBytes = ms.ToArray();
                string base64 = Convert.ToBase64String(fileBytes);                          //converter o aquivo para base 64
                arq.base64 = base64;
            }                      
        }

        //Extrair o nome do arquivo a partir do diretório
        public string ExtrairNomeArquivo(string caminhoCompleto)
        {
            if (string.IsNullOrEmpty(caminhoCompleto))
                return string.Empty;

            int idxBarra, idxPonto;

            // Only '/' counts as a separator.
            idxBarra = caminhoCompleto.LastIndexOf('/');
            idxPonto = caminhoCompleto.LastIndexOf('.');

            // "/cache/foto.jpg": idxBarra 6, idxPonto 11, so Substring(7, 4) gives "foto".
            // "dir.v2/leia": the dot at 3 is before the slash at 6, so it falls to the last branch
            // and gives "leia". "relatorio" has neither character and is returned unchanged.
            // "foto.jpg" has a dot at 4 and no slash and gives "foto".
            if ((idxPonto > idxBarra))
                return caminhoCompleto.Substring(idxBarra + 1, idxPonto - (idxBarra + 1));
            else if (idxBarra < 0)
                return caminhoCompleto;
            else
                return caminhoCompleto.Substring(idxBarra + 1);
        }

        //Verificar o tipo de extesão do arquivo
        public bool ChecarTipoArquivo(string extensao)
        {
            string[] arrayTipos = {".jpg", ".jpeg", ".jfif", ".gif", ".png", ".pdf",".doc",".docx",".txt",".xls",".xlsx",".csv", 
                ".wav",".mp3",".gsm",".zip",".rar",".ret",".msg",".mp4",".xml",".crt",".xtr",".ztr",".rpx",".cnx",".pfx",".00",".torc",".mov",
                ".heic"
                };
            // A dot is prefixed and the result lowercased, so "JPG" matches ".jpg". An empty
            // extension becomes "." and is rejected, as is any text that is not an exact entry.
            return arrayTipos.Contains(("." + extensao).ToLower());
        }

        //Verificar o tamanho do arquivo anexo - tamanho máximo: 25 MB
        public bool ChecarTamanhoArquivo(FileResult arquivo)
        {
            FileInfo infoFile = new FileInfo(arquivo.FullPath);           //recupera informações do arquivo
            long length = infoFile.Length;                                  //obter o tamanho do arquivo
            // The limit is 26,214,400 bytes and inclusive: a file of exactly that size passes, and
            // one byte more fails.
            const long tamanho25mb = 1024 * 1024 * 25;                      //OBS.: 1024 x 1024 x 1MB = 1048576 (tamanho em MB)
            if (length <= tamanho25mb)
                return true;
            else
                return false;
        }
    }
}
