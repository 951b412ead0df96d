// Stand-in for the member-portal server (the tax statement's PDF), written from the app's calls.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AssociadoServer
{
    /// <summary>A one-page PDF of Helvetica text lines.</summary>
    public static class Pdf
    {
        public static byte[] Gerar(List<string> linhas)
        {
            var texto = new StringBuilder("BT /F1 11 Tf 50 790 Td 16 TL\n");
            foreach (string linha in linhas)
            {
                texto.Append('(').Append(linha.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            }
            texto.Append("ET");
            byte[] conteudo = Encoding.Latin1.GetBytes(texto.ToString());

            var objetos = new List<byte[]>
            {
                Encoding.Latin1.GetBytes("<< /Type /Catalog /Pages 2 0 R >>"),
                Encoding.Latin1.GetBytes("<< /Type /Pages /Kids [3 0 R] /Count 1 >>"),
                Encoding.Latin1.GetBytes("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>"),
                Encoding.Latin1.GetBytes("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"),
                Concatenar(Encoding.Latin1.GetBytes("<< /Length " + conteudo.Length + " >>\nstream\n"), conteudo, Encoding.Latin1.GetBytes("\nendstream"))
            };

            var saida = new MemoryStream();
            Escrever(saida, "%PDF-1.4\n");
            var posicoes = new List<long>();
            for (int i = 0; i < objetos.Count; i++)
            {
                posicoes.Add(saida.Position);
                Escrever(saida, (i + 1) + " 0 obj\n");
                saida.Write(objetos[i], 0, objetos[i].Length);
                Escrever(saida, "\nendobj\n");
            }
            long xref = saida.Position;
            Escrever(saida, "xref\n0 " + (objetos.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long posicao in posicoes)
            {
                Escrever(saida, posicao.ToString("D10") + " 00000 n \n");
            }
            Escrever(saida, "trailer\n<< /Size " + (objetos.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return saida.ToArray();
        }

        static void Escrever(Stream saida, string texto)
        {
            byte[] bytes = Encoding.Latin1.GetBytes(texto);
            saida.Write(bytes, 0, bytes.Length);
        }

        static byte[] Concatenar(params byte[][] partes)
        {
            var saida = new MemoryStream();
            foreach (byte[] parte in partes)
            {
                saida.Write(parte, 0, parte.Length);
            }
            return saida.ToArray();
        }
    }
}
