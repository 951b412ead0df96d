// Stand-in for the maker's input mask (S4EMobile.Core.Behaviors), written from the app's XAML: each 'X' of
// Mask takes the next typed character, other mask characters are inserted as typed text grows.
using Xamarin.Forms;

namespace S4EMobile.Core.Behaviors
{
    public class S4EMaskedBehavior : Behavior<Entry>
    {
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += AoMudarTexto;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= AoMudarTexto;
            base.OnDetachingFrom(entry);
        }

        private void AoMudarTexto(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(e.NewTextValue))
                return;

            var formatado = Aplicar(e.NewTextValue);
            if (formatado != entry.Text)
                entry.Text = formatado;
        }

        /// <summary>Lays the typed characters (mask literals aside) into the mask's X positions.</summary>
        internal string Aplicar(string texto)
        {
            var resultado = new System.Text.StringBuilder();
            var caracteres = new System.Text.StringBuilder();
            foreach (var c in texto)
                if (Mask.IndexOf(c) < 0 || c == 'X')
                    caracteres.Append(c);

            int i = 0;
            foreach (var m in Mask)
            {
                if (i >= caracteres.Length)
                    break;
                resultado.Append(m == 'X' ? caracteres[i++] : m);
            }
            return resultado.ToString();
        }
    }
}
