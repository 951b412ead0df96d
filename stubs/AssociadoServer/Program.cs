// Stand-in for the member-portal server (its start), written from the app's calls.
using System;
using System.IO;
using System.Threading;

namespace AssociadoServer
{
    public static class Program
    {
        /// <summary>AssociadoServer [porta] [arquivoDados]; runs until stdin closes or Ctrl+C.</summary>
        public static int Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string arquivo = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "dados.json");
            var servidor = new Servidor(arquivo);
            string endereco = servidor.Iniciar(porta);
            Console.WriteLine("Servidor em " + endereco);
            var fim = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                fim.Set();
            };
            var leitor = new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                fim.Set();
            });
            leitor.IsBackground = true;
            leitor.Start();
            fim.Wait();
            servidor.Parar();
            return 0;
        }
    }
}
