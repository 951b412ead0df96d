// Stand-in for the maker's CidadePage (written from the app's calls): modal that picks a city of the chosen state.
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;

namespace S4EMobile.Associado.Pages
{
    public class CidadePage : PagSelecaoModal<Cidade>
    {
        // cidadeId is not used; the callers pass it.
        public CidadePage(int ufId, int cidadeId)
            : base("Cidade", () => new APIRedeAtendimento().Cidades(ufId), cidade => cidade.Nome)
        {
        }
    }
}
