/*
 * Runs the forgotten-password check. OnComando validates the CPF, full name, birth date and
 * mother's name in that order, stops at the first failure with an alert, then asks
 * APIAutenticacao.validarUsuario for the matching user. When the returned id is positive, it fills
 * in cpf and nome and passes the user to CarregaContatoDependente. That method gathers contacts
 * and opens either the token-delivery choice page or the contact registration page. Cpf,
 * NomeCompleto, DataNascimento and pagina come from the inherited first-access view model, and
 * Email and ListaContatos keep the last contact selection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;
using S4EMobile.Planos.Associado;
using S4EMobile.Planos.Associado.ViewModels;
using Torvorix.Forms.Pages;
using S4EMobile.Core;
using Xamarin.Forms;

namespace Torvorix.Forms.ViewModels
{
    public class EsqueciMinhaSenhaViewModel : PrimeiroAcessoViewModel
    {
        private string nomeDaMae;
        public ContatoDep Email;
        public List<ContatoDep> ListaContatos = new List<ContatoDep>();

        /// <summary>
        /// Raises a change notification on every set, so the entry bound to it and the value
        /// OnComando checks stay the same.
        /// </summary>
        public string NomeDaMae
        {
            get => nomeDaMae;
            set
            {
                nomeDaMae = value;
                OnPropertyChanged(nameof(NomeDaMae));
            }
        }

        public async void CarregaContatoDependente(Dependente dependente)
        {
            try
            {
                ExibirCaixaProcessamento();

                APIContato _apiContato = new APIContato();

                // The list starts with the contacts fetched for the dependent's own id and is then
                // extended in place.
                var contatosDep = await _apiContato.Contatos(dependente.id, 5, BaseApp.tokenSessaoSemLogin);

                // When cdGrauParentesco is 1 and cdAssociadoTitular is positive, the contacts
                // returned for cdAssociadoTitular are appended, so both sets go through the sort
                // below together.
                if (dependente.cdGrauParentesco == 1 && dependente.cdAssociadoTitular > 0)
                {
                    var contatosTitular = await _apiContato
                        .Contatos(dependente.cdAssociadoTitular, 1, BaseApp.tokenSessaoSemLogin);
                    contatosDep.AddRange(contatosTitular);
                }

                if (contatosDep.Count > 0)
                {
                    // Sorts by tusDtAtualizacao with the newest first, so the FirstOrDefault below
                    // picks the most recently updated match, and copies each entry into a
                    // ContatoDep, casting tteSequencial to int.
                    var listaContatos = contatosDep.OrderByDescending(x => x.tusDtAtualizacao).Select(x => new ContatoDep
                    {
                        Ativo = x.Ativo,
                        Codigo = x.Codigo,
                        CodigoSequencial = x.CodigoSequencial,
                        OrigemInformacao = x.OrigemInformacao,
                        sNmContato = x.NmContato,
                        Telefone = x.Telefone,
                        tteSequencial = (int) x.tteSequencial
                    }).ToList();

                    // Keeps only the first entry whose tteSequencial is 50, even if several exist;
                    // Email is null when there is none.
                    Email = listaContatos.Where(x => x.tteSequencial == 50).FirstOrDefault();

                    // Keeps entries whose tteSequencial is 3 to 10 inclusive, so 2 is dropped and
                    // 10 is kept; this replaces any earlier list.
                    ListaContatos = listaContatos.Where(x => x.tteSequencial > 2 && x.tteSequencial <= 10).ToList();

                    if (Email != null)
                    {
                        // The Email entry is added after the range entries, so it ends the list;
                        // the page can still receive an empty list when contacts existed but none
                        // matched.
                        ListaContatos.Add(Email);
                    }

                    await pagina.Navigation.PushAsync(new PagSelecionaFormaEnvioTokenAutenticacao2Fatores(dependente,
                        ListaContatos, false));
                }
                else
                {
                    // Reached only when neither call returned any contact.
                    await pagina.Navigation.PushAsync(new PagCadastroContatosPrimeiroAcesso(dependente, true));
                }
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("Erro", ex.Message, "Ok");
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }

        public override async void OnComando()
        {
            try
            {
                ExibirCaixaProcessamento();

                // Removes dots and hyphens before the length check, so "123.456.789-09" becomes
                // "12345678909", which has 11 characters; a null or empty Cpf becomes an empty
                // string.
                var cpf = !string.IsNullOrEmpty(Cpf) ? Cpf.Replace(".", "").Replace("-", "") : "";
                // Parsed up front with pt-BR rules, where the day comes before the month, so
                // "05/03/1990" is 5 March; a failure is only reported after the CPF and name
                // checks.
                var tryData = DateTime.TryParse(DataNascimento, new CultureInfo("pt-BR"),
                    DateTimeStyles.None, out var data);

                // Fewer than 11 characters after stripping fails; longer input passes this check.
                if (string.IsNullOrWhiteSpace(cpf) || cpf.Length < 11)
                {
                    await pagina.DisplayAlert("",
                        "O Campo 'CPF' deve ser preenchido corretamente.", "Ok");
                    return;
                }

                if (string.IsNullOrEmpty(NomeCompleto))
                {
                    await pagina.DisplayAlert("",
                        "O Campo 'Nome completo' deve ser preenchido.", "Ok");
                    return;
                }

                if (!tryData)
                {
                    await pagina.DisplayAlert("",
                        "O Campo 'Data de nascimento' deve ser preenchido corretamente.", "Ok");
                    return;
                }

                // A year of 1900 or earlier is rejected even when the text parsed.
                if (data.Year <= 1900)
                {
                    await pagina.DisplayAlert("",
                        "A 'Data de nascimento' está inválida", "Ok");
                    return;
                }

                if (string.IsNullOrEmpty(NomeDaMae))
                {
                    await pagina.DisplayAlert("",
                        "O Campo 'Nome da mãe' deve ser preenchido.", "Ok");
                    return;
                }


                var result = await new APIAutenticacao().validarUsuario(Cpf, data, NomeCompleto, false, nomeDaMae);
                // Success needs a non-null result with a positive id; anything else gets the
                // generic failure alert.
                if (result != null && result.id > 0)
                {
                    result.cpf = Cpf;
                    // TrimStart drops only leading whitespace, so trailing spaces are kept.
                    result.nome = NomeCompleto.TrimStart();
                    // Not awaited: the method is async void and shows and hides its own processing
                    // box and error alert.
                    CarregaContatoDependente(result);
                }
                else
                {
                    await pagina.DisplayAlert("",
                        "Falha ao validar os dados do usuário.", "Ok");
                }
            }
            catch (Exception ex)
            {
                await pagina.DisplayAlert("", ex.Message,
                    "Ok");
            }
            finally
            {
                OcultarCaixaProcessamento();
            }
        }
    }
}
