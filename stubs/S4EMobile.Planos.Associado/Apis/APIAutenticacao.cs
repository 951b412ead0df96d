// Stand-in for the maker's API clients (sign-in, contacts update, password), written from the app's calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado.Apis;

namespace S4EMobile.Associado.Apis
{
    public class APIAutenticacao
    {
        public Task<Usuario> autenticarUsuario(string cpf, string senha, string tokenPush, int idAplicacao)
        {
            return Servidor.Chamar<Usuario>("APIAutenticacao", "autenticarUsuario", new { cpf, senha, tokenPush, idAplicacao });
        }

        public Task<bool> exigeAtualizacaoContato(int codigoDependente)
        {
            return Servidor.Chamar<bool>("APIAutenticacao", "exigeAtualizacaoContato", new { codigoDependente });
        }

        public Task<List<Dependente>> alterarUsuarioList(string tokenSessao, int associadoId)
        {
            return Servidor.Chamar<List<Dependente>>("APIAutenticacao", "alterarUsuarioList", new { tokenSessao, associadoId });
        }

        public Task atualizarContato(string email, string celular, int idDependente, string telefoneResidencial, string telefoneComercial, string emailAlternativo, string observacao, int idAssociado)
        {
            return Servidor.Chamar("APIAutenticacao", "atualizarContato", new { email, celular, idDependente, telefoneResidencial, telefoneComercial, emailAlternativo, observacao, idAssociado });
        }

        public Task<Dependente> validarUsuario(string cpf, DateTime dataNascimento, string nome, bool primeiroAcesso, string nomeMae)
        {
            return Servidor.Chamar<Dependente>("APIAutenticacao", "validarUsuario", new { cpf, dataNascimento = dataNascimento.ToString("yyyy-MM-dd"), nome, primeiroAcesso, nomeMae });
        }

        public Task trocarSenha(string cpf, string senhaAtual, string novaSenha)
        {
            return Servidor.Chamar("APIAutenticacao", "trocarSenha", new { cpf, senhaAtual, novaSenha });
        }
    }
}
