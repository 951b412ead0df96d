/*
 * Extends the base new-ticket view model with file attachments. It replaces
 * AssuntoDetalhadoSelecionado and OnIncluir, and adds commands to add and remove files. Picked
 * files are checked for size and extension and queued in ArquivosCollection, with IsArquivo and
 * IsNotArquivo toggled as the list fills or empties. OnIncluir validates the subject, then the
 * detailed subject, then the message, and calls APIChamados.incluir. When files are queued, it
 * takes a ticket from recuperar and uploads each file as base64 through AnexarArquivos, then shows
 * ret.mensagem and closes the page.
 */
using System;
using System.Linq;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Planos.Associado.Apis;
using S4EMobile.Core.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.IO;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace Torvorix.Forms.ViewModels
{
	/// <summary>
	/// Gets AssuntoSelecionado, Mensagem, Incluir, pagina and the processing-box helpers from its
	/// base.
	/// </summary>
	public class NovoChamadoViewModel : S4EMobile.Associado.ViewModels.NovoChamadoViewModel
	{
		/// <summary>
		/// Each assignment in this class writes both flags together with opposite values.
		/// </summary>
		private bool isArquivo;
		private bool isNotArquivo;

		private Chamado chamado;

		/// <summary>
		/// Backs IsUpload, which the constructor sets to true.
		/// </summary>
		private bool isUpload;

		/// <summary>
		/// Assigning this auto-property directly bypasses the notification the ArquivosCollection
		/// wrapper raises.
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

		public bool IsUpload 
		{ 
			get { return isUpload; }
			set
			{
				isUpload = value;
				OnPropertyChanged("IsUpload");
			}
		}

		/// <summary>
		/// Stores into the inherited assuntoDetalhadoSelecionado field and raises the change
		/// notification; OnIncluir accepts it only when its id is above zero.
		/// </summary>
		public override ChamadoAssuntoDetalhado AssuntoDetalhadoSelecionado
		{
			get
			{
				return assuntoDetalhadoSelecionado;
			}
			set
			{
				assuntoDetalhadoSelecionado = value;
				OnPropertyChanged("AssuntoDetalhadoSelecionado");
			}
		}

		public System.Windows.Input.ICommand AdicionarArquivo { get; set; }
		public System.Windows.Input.ICommand ExcluirArquivo { get; set; }

		public NovoChamadoViewModel() : base()
		{
			// Incluir is given a new Command bound to OnIncluir. The two attachment commands are
			// created, the flags start in the no-file state and the list starts empty.
			this.Incluir = new Command(OnIncluir);
			this.AdicionarArquivo = new Command(OnAdicionarArquivo);
			this.ExcluirArquivo = new Command<Object>(OnExcluirArquivo);
			this.IsArquivo = false;
			this.IsNotArquivo = true;
			this.IsUpload = true;
			this.ArquivosCollection = new ObservableCollection<ArquivoCRM>();
		}

		/// <summary>
		/// Async void command handler. Validation failures are thrown as exceptions and the catch
		/// shows their text, so with no subject chosen the user sees "Selecione o assunto" and
		/// stays on the page.
		/// </summary>
		public override async void OnIncluir()
		{
			try
			{
				this.ExibirCaixaProcessamento();

				//realizar validações
				if (this.AssuntoSelecionado != null && this.AssuntoSelecionado.id > 0)
				{
					// Reached only after the subject passes. Both subject ids must be above zero,
					// and the message is checked last.
					if (this.AssuntoDetalhadoSelecionado != null && this.AssuntoDetalhadoSelecionado.id > 0)
					{
						if (string.IsNullOrEmpty(this.Mensagem))
							throw new Exception("Por favor, digite a mensagem");

						APIChamados api = new APIChamados();
						// A null result skips the attachment step.
						var ret = await api.incluir(this.AssuntoSelecionado.id, this.AssuntoDetalhadoSelecionado.id, this.Mensagem);
						if (ret != null)
						{
							if (this.ArquivosCollection.Count > 0)
							{
								var resp = await api.recuperar();
								// The first entry of recuperar's list becomes the ticket files are
								// attached to; an empty list leaves Chamado null, and nothing is
								// uploaded.
								this.Chamado = (resp.Count > 0) ? resp[0] : null;

								if (this.Chamado != null)
									await this.AnexarArquivos();
							}
						}

						// Upload errors are reported and swallowed inside AnexarArquivos, so this
						// confirmation and the pop still follow them.
						await pagina.DisplayAlert("Chamados", ret.mensagem, "OK");
						await pagina.Navigation.PopAsync();
					}
					else
						throw new Exception("Selecione o assunto detalhado");
				}
				else
					throw new Exception("Selecione o assunto");

			}
			catch (Exception ex)
			{
				await pagina.DisplayAlert("Erro", ex.Message, "OK");
			}
			finally
			{
				// Hides the processing box on every path through the method.
				this.OcultarCaixaProcessamento();
			}
		}

		/// <summary>
		/// Incluir arquivo anexo
		/// </summary>
		public async void OnAdicionarArquivo()
		{
			// At most one file is added per call, and only when it is within 25 MB and its
			// extension is on the allowed list.
			try
			{
				this.ExibirCaixaProcessamento();

				ArquivoCRM item = new ArquivoCRM();
				// Cancelar or dismissing the sheet returns a value no branch matches, so nothing
				// is added.
				string acao = await this.pagina.DisplayActionSheet("Selecionar arquivo a partir de:", "Cancelar", null, "📷 Câmera", "🖼 Biblioteca", "📁 Documentos");

				if (acao == "📷 Câmera")
				{
					var photo = await MediaPicker.CapturePhotoAsync();
					if (photo != null)
					{
						item.arquivo = photo;
						item.nomeCompleto = Path.Combine(FileSystem.CacheDirectory, photo.FileName);       //recupear o nome completo do arquivo
						item.nomeExibido = this.ExtrairNomeArquivo(item.nomeCompleto);                     //recuperar o nome do arquivo
						// Everything after the last dot; a name with no dot yields the whole name
						// as the extension.
						item.extensao = item.nomeCompleto.Substring(item.nomeCompleto.LastIndexOf('.') + 1);   //recuperar a extensão do arquivo   
						// Size comes first. A missing file at FullPath makes FileInfo.Length
						// throw, which reaches the catch as an alert.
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
							// If both checks fail, the type error is reported, since extensao is
							// tested first.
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
						// Document picks use FileName with no directory, unlike the camera and
						// library branches.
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
				// Off the UI thread the alert is queued rather than awaited, and the finally runs
				// without waiting for it.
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
			// A null argument is ignored. The match is by nomeCompleto, so with duplicate paths
			// the first match is removed.
			ArquivoCRM itemArquivo = (ArquivoCRM)item;
			if (itemArquivo != null)
			{
				ArquivoCRM arquivo = this.ArquivosCollection.FirstOrDefault(x => x.nomeCompleto.Equals(itemArquivo.nomeCompleto));
				if (arquivo != null)
				{
					this.ArquivosCollection.RemoveAt(this.ArquivosCollection.IndexOf(arquivo));
					// The flags go back to the no-file state only when the last file is removed.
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
			// Chamado.id is read for every file, so Chamado must be set first. The first failure
			// stops the loop, leaves the remaining files unsent, and is shown as an alert rather
			// than rethrown.
			try
			{
				this.ExibirCaixaProcessamento();

				// Converte os aquivos anexados
				foreach (var arq in this.ArquivosCollection)
				{
					await CarregarBase64(arq);                                      //converter o arquivo em base64                                                                          
					// Each upload is named with a new GUID plus the extension, so repeated sends
					// never reuse a name.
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
			// Nothing happens when arquivo is null; otherwise the whole file is buffered and its
			// base64 text, 4 characters per 3 bytes, is stored on arq.
			var item = arq.arquivo;
			if (item == null)
				return;

			using (var stream = await item.OpenReadAsync())                                    //abrair o arquivo
			using (var ms = new MemoryStream())
			{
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

			idxBarra = caminhoCompleto.LastIndexOf('/');
			idxPonto = caminhoCompleto.LastIndexOf('.');

			// With "/cache/doc.pdf", the slash is at 6 and the dot at 10, so Substring(7, 3) gives
			// "doc". A dot before the last slash is ignored, and a name with neither character
			// comes back as is.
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
			// "PDF" becomes ".pdf" and passes; an empty extension becomes "." and fails.
			return arrayTipos.Contains(("." + extensao).ToLower());
		}

		//Verificar o tamanho do arquivo anexo - tamanho máximo: 25 MB
		public bool ChecarTamanhoArquivo(FileResult arquivo)
		{
			FileInfo infoFile = new FileInfo(arquivo.FullPath);           //recupera informações do arquivo
			long length = infoFile.Length;                                  //obter o tamanho do arquivo
			// 25 × 1,048,576 = 26,214,400 bytes, inclusive.
			const long tamanho25mb = 1024 * 1024 * 25;                      //OBS.: 1024 x 1024 x 1MB = 1048576 (tamanho em MB)
			if (length <= tamanho25mb)
				return true;
			else
				return false;
		}
	}
}
