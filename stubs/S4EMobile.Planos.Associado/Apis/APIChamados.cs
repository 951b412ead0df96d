// Stand-in for the maker's API clients (support tickets and two-factor codes), written from the app's calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using S4EMobile.Core.Models;

namespace S4EMobile.Planos.Associado.Apis
{
    public class APIChamados
    {
        public Task<RetornoChamado> incluir(int assuntoId, int assuntoDetalhadoId, string mensagem)
        {
            return Servidor.Chamar<RetornoChamado>("APIChamados", "incluir", new { assuntoId, assuntoDetalhadoId, mensagem });
        }

        public Task<RetornoChamado> incluirMensagem(int chamadoId, string protocolo, string mensagem)
        {
            return Servidor.Chamar<RetornoChamado>("APIChamados", "incluirMensagem", new { chamadoId, protocolo, mensagem });
        }

        public Task<List<Chamado>> recuperar()
        {
            return Servidor.Chamar<List<Chamado>>("APIChamados", "recuperar", null);
        }

        public Task anexarArquivo(int chamadoId, string nome, string base64)
        {
            return Servidor.Chamar("APIChamados", "anexarArquivo", new { chamadoId, nome, base64 });
        }

        public Task<List<ChamadoMensagem>> Mensagens(int chamadoId)
        {
            return Servidor.Chamar<List<ChamadoMensagem>>("APIChamados", "Mensagens", new { chamadoId });
        }

        public Task<List<ChamadoAssunto>> Assuntos()
        {
            return Servidor.Chamar<List<ChamadoAssunto>>("APIChamados", "Assuntos", null);
        }

        public Task<List<ChamadoAssuntoDetalhado>> AssuntosDetalhados(int assuntoId)
        {
            return Servidor.Chamar<List<ChamadoAssuntoDetalhado>>("APIChamados", "AssuntosDetalhados", new { assuntoId });
        }

        public Task<List<ChamadoSituacao>> Situacoes()
        {
            return Servidor.Chamar<List<ChamadoSituacao>>("APIChamados", "Situacoes", null);
        }
    }

    public class APITokenAutenticacao2Fatores
    {
        public Task<bool> enviarTokenAutenticacao2Fatores(int idDependente, int cdAssociadoTitular, string email, string celular)
        {
            return Servidor.Chamar<bool>("APITokenAutenticacao2Fatores", "enviarTokenAutenticacao2Fatores", new { idDependente, cdAssociadoTitular, email, celular });
        }

        /// <summary>The newest unused code matching the digits, or null.</summary>
        public Task<TokenAutenticacao2Fatores> buscaTokenAutenticacao2Fatores(int idDependente, string digitos)
        {
            return Servidor.Chamar<TokenAutenticacao2Fatores>("APITokenAutenticacao2Fatores", "buscaTokenAutenticacao2Fatores", new { idDependente, digitos });
        }

        public Task<bool> validarTokenAutenticacao2Fatores(int idDependente, int idToken, string cpf)
        {
            return Servidor.Chamar<bool>("APITokenAutenticacao2Fatores", "validarTokenAutenticacao2Fatores", new { idDependente, idToken, cpf });
        }
    }
}
