// Stand-in for the maker's PagDependente (written from the app's calls): shows a beneficiary's registration data, optionally with the address.
using System;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagDependente : ContentPage
    {
        private readonly bool exibirEndereco;
        private readonly StackLayout dados;

        public PagDependente(Dependente dependente, bool exibirEndereco)
        {
            this.exibirEndereco = exibirEndereco;
            Title = "Dados cadastrais";

            dados = new StackLayout { Padding = 20, Spacing = 8 };
            Content = new ScrollView { Content = dados };

            // Show what the list already had, then the server's full record.
            Preencher(dependente);
            Carregar(dependente.id);
        }

        private async void Carregar(int idDependente)
        {
            try
            {
                var dependente = await new APIDependente().Dados(idDependente);
                if (dependente != null)
                {
                    Preencher(dependente);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }

        private void Preencher(Dependente d)
        {
            dados.Children.Clear();
            dados.Children.Add(new Label { Text = "Nome: " + d.nome });
            dados.Children.Add(new Label { Text = "CPF: " + d.cpf });
            dados.Children.Add(new Label { Text = "Nascimento: " + d.dataNascimento });
            dados.Children.Add(new Label { Text = "Parentesco: " + d.parentesco });
            dados.Children.Add(new Label { Text = "Plano: " + d.plano });
            dados.Children.Add(new Label { Text = "E-mail: " + d.email });
            dados.Children.Add(new Label { Text = "Celular: " + d.celular });
            if (exibirEndereco)
            {
                dados.Children.Add(new Label
                {
                    Text = "Endereço: " + d.logradouro + " - " + d.bairro + ", " + d.cidade + "/" + d.uf + ", CEP " + d.cep
                });
            }
        }
    }
}
