// The stand-in device's services: what Xamarin.Forms asks of a platform (without rendering) and the platform
// services the app asks of DependencyService (GPS state, installed apps, the downloads folder).
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using S4EMobile.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    internal sealed class ServicosPlataforma : IPlatformServices
    {
        public bool IsInvokeRequired => !Aparelho.NaThreadUi;
        /// <summary>
        /// This is always Light here, while Android's platform services follow the phone's
        /// dark-theme setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Aparelho.Postar(action);

        public Ticker CreateTicker() => new Relogio();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// This gives an empty stream without fetching the URI, unlike the Android platform, which
        /// downloads it, so anything loaded from a URI comes out empty.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        /// <summary>
        /// This throws here, while the Android platform returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("Sem armazenamento isolado no aparelho.");

        public void OpenUriAction(Uri uri) => Launcher.OpenAsync(uri.ToString());

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Aparelho.Postar(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        /// <summary>Without a renderer to measure text and images, every leaf view asks for a finger-sized box.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
        }

        private sealed class Relogio : Ticker
        {
            private Timer timer;

            /// <summary>
            /// This ticks every 16 ms from a thread timer posted onto the UI queue, while Android
            /// ties the ticks to the display's frames.
            /// </summary>
            protected override void EnableTimer() => timer = new Timer(_ => Aparelho.Postar(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }

    /// <summary>The phone's screen: 411 x 891 units at 2.625 pixels each, held upright.</summary>
    internal sealed class TelaAparelho : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Aparelho.Tela.Width * ScalingFactor, Aparelho.Tela.Height * ScalingFactor);
        public override Size ScaledScreenSize => Aparelho.Tela.Size;
        public override double ScalingFactor => 2.625;
    }

    internal sealed class RecursosSistema : ISystemResourcesProvider
    {
        /// <summary>
        /// Android's provider fills the Device.Styles entries, such as the body and title text
        /// styles; this dictionary is empty, so those style keys find nothing.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The phone's location switch.</summary>
    internal sealed class Dispositivo : IDispositivo
    {
        public bool VerificarGPS() => DeviceState.GpsOn;

        /// <summary>Opens the phone's location settings, as Android's settings intent does.</summary>
        public void NotificarGPS() => Launcher.OpenAsync("android.settings.LOCATION_SOURCE_SETTINGS");
    }

    /// <summary>The phone has a maps app and a browser; no other app is installed.</summary>
    internal sealed class Aplicacao : IAplicacao
    {
        public bool validarUrl(string url) => url.StartsWith("geo:") || url.StartsWith("http://") || url.StartsWith("https://");
    }

    /// <summary>Saves into the phone's Download folder.</summary>
    internal sealed class ArquivoLocal : ILocalFileProvider
    {
        public string SaveFileToDisk(Stream stream, string fileName)
        {
            try
            {
                var pasta = Path.Combine(DeviceState.Storage, "Download");
                Directory.CreateDirectory(pasta);
                var caminho = Path.Combine(pasta, fileName);
                using (var arquivo = File.Create(caminho))
                    stream.CopyTo(arquivo);
                return caminho;
            }
            catch (IOException)
            {
                return "";
            }
        }
    }

    /// <summary>What the device draws where a renderer would draw a view: a blank white PNG of its size.</summary>
    internal static class Imagem
    {
        public static byte[] EmBranco(int largura, int altura)
        {
            var linhas = new MemoryStream();
            using (var zlib = new ZLibStream(linhas, CompressionLevel.Fastest, true))
            {
                var linha = new byte[1 + largura * 3];
                for (int i = 1; i < linha.Length; i++)
                    linha[i] = 255;
                for (int y = 0; y < altura; y++)
                    zlib.Write(linha, 0, linha.Length);
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var cabecalho = new byte[13];
            EscreverInt(cabecalho, 0, largura);
            EscreverInt(cabecalho, 4, altura);
            cabecalho[8] = 8;
            cabecalho[9] = 2;
            Bloco(png, "IHDR", cabecalho);
            Bloco(png, "IDAT", linhas.ToArray());
            Bloco(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Bloco(Stream png, string tipo, byte[] dados)
        {
            var tamanho = new byte[4];
            EscreverInt(tamanho, 0, dados.Length);
            png.Write(tamanho, 0, 4);
            var corpo = new byte[4 + dados.Length];
            Encoding.ASCII.GetBytes(tipo).CopyTo(corpo, 0);
            dados.CopyTo(corpo, 4);
            png.Write(corpo, 0, corpo.Length);
            var crc = new byte[4];
            EscreverInt(crc, 0, (int)Crc32(corpo));
            png.Write(crc, 0, 4);
        }

        private static void EscreverInt(byte[] destino, int posicao, int valor)
        {
            destino[posicao] = (byte)(valor >> 24);
            destino[posicao + 1] = (byte)(valor >> 16);
            destino[posicao + 2] = (byte)(valor >> 8);
            destino[posicao + 3] = (byte)valor;
        }

        private static uint Crc32(byte[] dados)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in dados)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
