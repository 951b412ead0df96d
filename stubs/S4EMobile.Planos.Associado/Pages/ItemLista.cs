// Stand-in helper for the maker's list pages (written from the app's calls): one list row with a text, a detail line and the model it shows.
namespace S4EMobile.Associado.Pages
{
    public class ItemLista
    {
        public string Texto { get; set; }
        public string Detalhe { get; set; }
        public object Item { get; set; }

        public override string ToString()
        {
            return Texto;
        }
    }
}
