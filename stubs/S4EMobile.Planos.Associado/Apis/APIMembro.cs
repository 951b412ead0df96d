// Stand-in for the maker's API clients (ratings, card, member data, contacts, configuration), written from the app's calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using S4EMobile.Core.Configuracao;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado.Apis;

namespace S4EMobile.Associado.Apis
{
    public class APIAvaliacao
    {
        public Task<AvaliacaoApp> exigeEnvioAvaliacaoApp(int meses)
        {
            return Servidor.Chamar<AvaliacaoApp>("APIAvaliacao", "exigeEnvioAvaliacaoApp", new { meses });
        }

        public Task enviarAvaliacaoApp(int nota, string comentario)
        {
            return Servidor.Chamar("APIAvaliacao", "enviarAvaliacaoApp", new { nota, comentario });
        }

        public Task avaliarProcedimento(int idProcedimento, int nota, string comentario)
        {
            return Servidor.Chamar("APIAvaliacao", "avaliarProcedimento", new { idProcedimento, nota, comentario });
        }
    }

    public class APICarteira
    {
        public Task<bool> IsResponsavel()
        {
            return Servidor.Chamar<bool>("APICarteira", "IsResponsavel", null);
        }

        public Task<CarteiraFrenteVerso> CarteiraFrenteVersoSeparado(int idDependente)
        {
            return Servidor.Chamar<CarteiraFrenteVerso>("APICarteira", "CarteiraFrenteVersoSeparado", new { idDependente });
        }

        public Task<List<Dependente>> Dependentes()
        {
            return Servidor.Chamar<List<Dependente>>("APICarteira", "Dependentes", null);
        }
    }

    public class APITokenAtendimento
    {
        public Task<TokenAtendimento> Gerar(int idDependente)
        {
            return Servidor.Chamar<TokenAtendimento>("APITokenAtendimento", "Gerar", new { idDependente });
        }
    }

    public class APIDependente
    {
        public Task<Dependente> Dados(int idDependente)
        {
            return Servidor.Chamar<Dependente>("APIDependente", "Dados", new { idDependente });
        }

        /// <summary>The member's photo as base64.</summary>
        public Task<string> Foto(int idDependente)
        {
            return Servidor.Chamar<string>("APIDependente", "Foto", new { idDependente });
        }

        public Task<List<Banner>> Banners()
        {
            return Servidor.Chamar<List<Banner>>("APIDependente", "Banners", null);
        }

        public Task<Economia> Economia(int idDependente)
        {
            return Servidor.Chamar<Economia>("APIDependente", "Economia", new { idDependente });
        }

        /// <summary>The address of a CEP, or null when unknown.</summary>
        public Task<Endereco> Cep(string cep)
        {
            return Servidor.Chamar<Endereco>("APIDependente", "Cep", new { cep });
        }
    }

    public class APIContato
    {
        public Task<List<ContatoCompleto>> Contatos(int id, int tipo, string token)
        {
            return Servidor.Chamar<List<ContatoCompleto>>("APIContato", "Contatos", new { id, tipo, token });
        }

        public Task<List<CanalAtendimento>> CanaisAtendimento()
        {
            return Servidor.Chamar<List<CanalAtendimento>>("APIContato", "CanaisAtendimento", null);
        }
    }

    public class APIConvenio
    {
        public Task<List<Convenio>> Contato()
        {
            return Servidor.Chamar<List<Convenio>>("APIConvenio", "Contato", null);
        }

        /// <summary>The agreement's image as base64.</summary>
        public Task<string> RecuperarImagem(int id)
        {
            return Servidor.Chamar<string>("APIConvenio", "RecuperarImagem", new { id });
        }
    }

    public class APIConfiguracaoApp
    {
        public Task<ConfigApp> Recuperar()
        {
            return Servidor.Chamar<ConfigApp>("APIConfiguracaoApp", "Recuperar", null);
        }
    }

    public class APINotificacao
    {
        public Task<List<Notificacao>> Recuperar()
        {
            return Servidor.Chamar<List<Notificacao>>("APINotificacao", "Recuperar", null);
        }
    }

    public class APIUtilitarios
    {
        public Task<List<Utilitario>> Recuperar()
        {
            return Servidor.Chamar<List<Utilitario>>("APIUtilitarios", "Recuperar", null);
        }
    }
}
