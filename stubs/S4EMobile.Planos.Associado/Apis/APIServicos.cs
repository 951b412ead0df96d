// Stand-in for the maker's API clients (invoices, card payment, network, clinical record, coverage, tax), written from the app's calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado.Apis;

namespace S4EMobile.Associado.Apis
{
    public class APIFaturas
    {
        public Task<List<Fatura>> recuperar()
        {
            return Servidor.Chamar<List<Fatura>>("APIFaturas", "recuperar", null);
        }

        public Task<string> recuperarLinhaDigitavel(int faturaId, string vencimento)
        {
            return Servidor.Chamar<string>("APIFaturas", "recuperarLinhaDigitavel", new { faturaId, vencimento });
        }

        /// <summary>Answers the text to show the member.</summary>
        public Task<string> enviarEmailLinhaDigitavel(string vencimento, string linhaDigitavel)
        {
            return Servidor.Chamar<string>("APIFaturas", "enviarEmailLinhaDigitavel", new { vencimento, linhaDigitavel });
        }

        public Task enviarSmsCodigoDeBarras(string telefone, string linhaDigitavel, string vencimento)
        {
            return Servidor.Chamar("APIFaturas", "enviarSmsCodigoDeBarras", new { telefone, linhaDigitavel, vencimento });
        }
    }

    public class APIPagamentoCartao
    {
        public Task<bool> PagamentoCartao(PagamentoCartaoCredito pagamento)
        {
            return Servidor.Chamar<bool>("APIPagamentoCartao", "PagamentoCartao", new { pagamento });
        }

        public Task<List<PagamentoCartaoCredito>> Cartoes()
        {
            return Servidor.Chamar<List<PagamentoCartaoCredito>>("APIPagamentoCartao", "Cartoes", null);
        }

        public Task AdicionarCartao(Cartao cartao)
        {
            return Servidor.Chamar("APIPagamentoCartao", "AdicionarCartao", new { cartao });
        }

        public Task RemoverCartao(int id)
        {
            return Servidor.Chamar("APIPagamentoCartao", "RemoverCartao", new { id });
        }
    }

    public class APIRedeAtendimento
    {
        public Task<List<RedeAtendimento>> RedeAtendimento(FiltrosRedeDeAtendimento filtros)
        {
            return Servidor.Chamar<List<RedeAtendimento>>("APIRedeAtendimento", "RedeAtendimento", new { filtros });
        }

        public Task<List<Uf>> Ufs()
        {
            return Servidor.Chamar<List<Uf>>("APIRedeAtendimento", "Ufs", null);
        }

        public Task<List<Cidade>> Cidades(int ufId)
        {
            return Servidor.Chamar<List<Cidade>>("APIRedeAtendimento", "Cidades", new { ufId });
        }

        public Task<List<Bairro>> Bairros(int cidadeId)
        {
            return Servidor.Chamar<List<Bairro>>("APIRedeAtendimento", "Bairros", new { cidadeId });
        }

        public Task<List<Especialidade>> Especialidades()
        {
            return Servidor.Chamar<List<Especialidade>>("APIRedeAtendimento", "Especialidades", null);
        }
    }

    public class APIFichaClinica
    {
        public Task<Utilizacoes> fichaClinicaV2(string data, int idDependente)
        {
            return Servidor.Chamar<Utilizacoes>("APIFichaClinica", "fichaClinicaV2", new { data, idDependente });
        }
    }

    public class ApiCarencia
    {
        public Task<List<Carencia>> Carencia(int idDependente)
        {
            return Servidor.Chamar<List<Carencia>>("ApiCarencia", "Carencia", new { idDependente });
        }
    }

    public class APIImpostoRenda
    {
        public Task<List<string>> Anos()
        {
            return Servidor.Chamar<List<string>>("APIImpostoRenda", "Anos", null);
        }

        /// <summary>The year's statement as a base64 PDF.</summary>
        public Task<string> Demonstrativo(int ano)
        {
            return Servidor.Chamar<string>("APIImpostoRenda", "Demonstrativo", new { ano });
        }
    }
}
