// Stand-in for the maker's UfPage (written from the app's calls): modal that picks a state (UF) from the list.
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;

namespace S4EMobile.Associado.Pages
{
    public class UfPage : PagSelecaoModal<Uf>
    {
        public UfPage()
            : base("Estado", () => new APIRedeAtendimento().Ufs(), uf => uf.sigla + " - " + uf.nome)
        {
        }
    }
}
