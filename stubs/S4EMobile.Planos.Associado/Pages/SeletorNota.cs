// Stand-in for the maker's rating pages' score row (written from the app's calls): buttons 1 to 5, the
// chosen score and an optional comment, shared by PagAvaliacao and PagAvaliacaoApp.
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class SeletorNota : StackLayout
    {
        private readonly Editor txtComentario;

        /// <summary>The chosen score; 0 until the member picks one.</summary>
        public int Nota { get; private set; }

        public string Comentario => txtComentario.Text ?? "";

        public SeletorNota()
        {
            var lblNota = new Label { Text = "Nota: -", AutomationId = "lblNota" };
            txtComentario = new Editor { Placeholder = "Comentário (opcional)", HeightRequest = 100, AutomationId = "txtComentario" };

            // One button per score.
            var notas = new StackLayout { Orientation = StackOrientation.Horizontal };
            for (int i = 1; i <= 5; i++)
            {
                int valor = i;
                var btn = new Button { Text = valor.ToString(), AutomationId = "btnNota" + valor };
                btn.Clicked += (s, e) =>
                {
                    Nota = valor;
                    lblNota.Text = "Nota: " + valor;
                };
                notas.Children.Add(btn);
            }

            Children.Add(notas);
            Children.Add(lblNota);
            Children.Add(txtComentario);
        }
    }
}
