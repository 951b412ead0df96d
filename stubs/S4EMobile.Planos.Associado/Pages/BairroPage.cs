// Stand-in for the maker's BairroPage (written from the app's calls): modal that picks a neighbourhood of the chosen city.
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;

namespace S4EMobile.Associado.Pages
{
    public class BairroPage : PagSelecaoModal<Bairro>
    {
        public BairroPage(int cidadeId)
            : base("Bairro", () => new APIRedeAtendimento().Bairros(cidadeId), bairro => bairro.Nome)
        {
        }
    }
}
