/*
 * Replaces the card payment action for a Fatura. It builds a single-installment payment from the
 * invoice's value and id plus the card passed in, sends it through APIPagamentoCartao, and returns
 * to the root page when the API reports success.
 */
using System;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Core.Models;
using S4EMobile.Associado.Apis;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Torvorix.Forms.ViewModels
{
    public class PagamentoCartaoViewModel : PagamentocartaoViewModel
    {
        public PagamentoCartaoViewModel(Fatura fatura) : base(fatura)
        {
            
        }

        /// <summary>
        /// Only cartao.cartao is read from the argument. A false result keeps the user on this page
        /// with an error alert, and exceptions show their own message.
        /// </summary>
        public override async Task OnPagamento(PagamentoCartaoCredito cartao)
        {
            try
			{
				this.ExibirCaixaProcessamento();

                var api = new APIPagamentoCartao();

                PagamentoCartaoCredito pgto = new PagamentoCartaoCredito();
                pgto.valor = this.Fatura.valorTitulo;
                pgto.tipoTransacao = 2;
                pgto.quantidadeParcelas = 1;
                pgto.Id = this.Fatura.id;
                pgto.cartao = cartao.cartao;

                if (await api.PagamentoCartao(pgto))
                {
                    await this.pagina.DisplayAlert("Sucesso", "Pagamento efetuado com sucesso.", "Ok");
                    await this.pagina.Navigation.PopToRootAsync(true);
                }
                else
                {
                    await this.pagina.DisplayAlert("", "Erro ao processar o pagamento.", "Ok");
                }
            }
            catch(Exception ex)
            {
                await this.pagina.DisplayAlert("", ex.Message, "Ok");
            }
			finally
			{
				this.OcultarCaixaProcessamento();
			}
        }
    }
}
