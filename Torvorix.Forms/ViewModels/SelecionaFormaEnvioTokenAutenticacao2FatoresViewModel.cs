/*
 * Backs the screen where the user picks how a two-factor token is sent. It lists a dependent's
 * contacts and offers to register a phone or open WhatsApp. The constructor binds a contact list
 * supplied by the caller, while CarregaContatoDependente fetches contacts through APIContato and
 * narrows them. Both paths show the register-phone option only when no listed contact has
 * tteSequencial from 3 to 10, the range the loader keeps as phones. The masked email and phone
 * properties only store and notify values set elsewhere.
 */
using Torvorix.Forms.Pages;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using static S4EMobile.Planos.Associado.BaseApp;
using S4EMobile.Core.Models;
using S4EMobile.Associado.Apis;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using S4EMobile.Associado.ViewModels;

namespace Torvorix.Forms.ViewModels
{
    public class SelecionaFormaEnvioTokenAutenticacao2FatoresViewModel : PageViewModel
    {
        /// <summary>
        /// Starts as an empty collection so the view has a list to bind before any load.
        /// </summary>
        private ObservableCollection<ContatoDep> itensContatos = new ObservableCollection<ContatoDep>();
        private bool isVisibleEmail;
        private bool isVisibleTelefone;
        private string emailMascarado = "";
        private string telefoneMascarado = "";
        private Dependente Dependente { get; set; }

        private bool isVisibleCadastrarTelefone;

        public ObservableCollection<ContatoDep> ItensContatos
        {
            get { return itensContatos; }
            set
            {
                itensContatos = value;
                OnPropertyChanged("ItensContatos");
            }
        }
        public bool IsVisibleEmail
        {
            get { return isVisibleEmail; }
            set
            {
                isVisibleEmail = value;
                OnPropertyChanged("IsVisibleEmail");
            }
        }
        public bool IsVisibleTelefone
        {
            get { return isVisibleTelefone; }
            set
            {
                isVisibleTelefone = value;
                OnPropertyChanged("IsVisibleTelefone");
            }
        }
        public string EmailMascarado
        {
            get { return emailMascarado; }
            set
            {
                emailMascarado = value;
                OnPropertyChanged("EmailMascarado");
            }
        }
        public string TelefoneMascarado
        {
            get { return telefoneMascarado; }
            set
            {
                telefoneMascarado = value;
                OnPropertyChanged("TelefoneMascarado");
            }
        }
        public bool IsVisibleCadastrarTelefone
        {
            get { return isVisibleCadastrarTelefone; }
            set
            {
                isVisibleCadastrarTelefone = value;
                OnPropertyChanged("IsVisibleCadastrarTelefone");
            }
        }

        public ICommand ComandoCadastrarTelefone { get; set; }
        public ICommand ComandoAbrirWhatsapp { get; set; }
        /// <summary>
        /// Unlike CarregaContatoDependente, this binds the caller's list unfiltered. A null list
        /// leaves the empty initial collection, and the register-phone option stays hidden because
        /// its flag keeps its default false.
        /// </summary>
        public SelecionaFormaEnvioTokenAutenticacao2FatoresViewModel(Dependente dependente, List<ContatoDep> listaContatos, bool carregaContatos = false)
        {
            Dependente = dependente;

            // Pushes the first-access contact registration page for the same dependent, passing
            // false.
            ComandoCadastrarTelefone = new Command(async () =>
            {
                await pagina.Navigation.PushAsync(new PagCadastroContatosPrimeiroAcesso(dependente, false));
            });
            // Wraps the async void method in a lambda, so the command starts it without waiting
            // for it.
            ComandoAbrirWhatsapp = new Command(() => AbrirWhatsapp());

            if (listaContatos != null)
            {
                ItensContatos = new ObservableCollection<ContatoDep>(listaContatos);
                IsVisibleCadastrarTelefone = listaContatos != null && !listaContatos.Exists(x => x.tteSequencial > 2 && x.tteSequencial <= 10);
            }
        }

        /// <summary>
        /// Opens a WhatsApp chat URL built from a fixed number through the platform launcher.
        /// </summary>
        public async void AbrirWhatsapp()
        {
            await Launcher.OpenAsync(string.Format("https://wa.me/{0}", 550000000000));
        }

        /// <summary>
        /// Both requests use tokenSessaoSemLogin. When cdGrauParentesco is 1 and a titular code is
        /// set, the titular's contacts, fetched with 1 instead of 5 as the second argument, are
        /// appended to the dependent's.
        /// </summary>
        public async void CarregaContatoDependente(Dependente dependente)
        {
            try
            {
                ExibirCaixaProcessamento();
                APIContato apiContato = new APIContato();
                List<ContatoCompleto> contatosDep = await apiContato.Contatos(dependente.id, 5, tokenSessaoSemLogin);
                if (dependente.cdGrauParentesco == 1 && dependente.cdAssociadoTitular > 0)
                {
                    List<ContatoCompleto> contatosTitular = await apiContato.Contatos(dependente.cdAssociadoTitular, 1, tokenSessaoSemLogin);
                    contatosDep.AddRange(contatosTitular);
                }
                // With no contacts at all, the bound list and the register-phone flag keep their
                // previous values.
                if (contatosDep.Count > 0)
                {
                    // Sorting newest update first means FirstOrDefault below picks the most
                    // recently updated contact with code 50, and the phones keep newest-first
                    // order.
                    List<ContatoDep> contatos = contatosDep.OrderByDescending(x => x.tusDtAtualizacao).Select(x => new ContatoDep
                    {
                        Ativo = x.Ativo,
                        Codigo = x.Codigo,
                        CodigoSequencial = x.CodigoSequencial,
                        OrigemInformacao = x.OrigemInformacao,
                        sNmContato = x.NmContato,
                        Telefone = x.Telefone,
                        tteSequencial = (int)x.tteSequencial
                    }).ToList();
                    // For example, codes 4 (newest), 50 and 12 give the phone list [4], and the
                    // code-50 contact is appended last to give [4, 50]. Code 12 is dropped, and
                    // the register option is hidden because 4 is in range.
                    ContatoDep contatoEmail = (contatos.Where(x => x.tteSequencial == 50)).FirstOrDefault();
                    List<ContatoDep> contatosTelefone = (contatos.Where(x => x.tteSequencial > 2 && x.tteSequencial <= 10)).ToList();
                    if (contatoEmail != null)
                    {
                        contatosTelefone.Add(contatoEmail);
                    }
                    if (contatosTelefone != null)
                    {
                        ItensContatos = new ObservableCollection<ContatoDep>(contatosTelefone);
                        IsVisibleCadastrarTelefone = !contatosTelefone.Exists(x => x.tteSequencial > 2 && x.tteSequencial <= 10);
                    }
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
    }
}
