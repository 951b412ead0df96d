// Stand-in for the maker's EspecialidadePage (written from the app's calls): modal that picks a dental specialty.
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;

namespace S4EMobile.Associado.Pages
{
    public class EspecialidadePage : PagSelecaoModal<Especialidade>
    {
        public EspecialidadePage()
            : base("Especialidade", () => new APIRedeAtendimento().Especialidades(), esp => esp.Nome)
        {
        }
    }
}
