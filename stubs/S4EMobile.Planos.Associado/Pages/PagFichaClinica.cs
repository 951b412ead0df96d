// Stand-in for the maker's PagFichaClinica (written from the app's calls): a beneficiary's pending and done procedures.
using System;
using System.Collections.Generic;
using System.Linq;
using S4EMobile.Associado.Apis;
using S4EMobile.Core.Models;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class PagFichaClinica : ContentPage
    {
        private readonly int idDependente;
        private readonly ListView lstPendentes;
        private readonly ListView lstRealizados;

        public PagFichaClinica(int idDependente)
        {
            this.idDependente = idDependente;
            Title = "Ficha clínica";

            lstPendentes = CriarLista("lstPendentes");
            lstRealizados = CriarLista("lstRealizados");

            Content = new StackLayout
            {
                Padding = 10,
                Children =
                {
                    new Label { Text = "Pendentes", FontSize = 18, FontAttributes = FontAttributes.Bold },
                    lstPendentes,
                    new Label { Text = "Realizados", FontSize = 18, FontAttributes = FontAttributes.Bold },
                    lstRealizados
                }
            };
            Carregar();
        }

        private static ListView CriarLista(string automationId)
        {
            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "Texto");
            template.SetBinding(TextCell.DetailProperty, "Detalhe");

            var lista = new ListView { ItemTemplate = template, AutomationId = automationId };
            lista.ItemSelected += (s, e) =>
            {
                if (e.SelectedItem != null)
                {
                    lista.SelectedItem = null;
                }
            };
            return lista;
        }

        private static List<ItemLista> Itens(List<Utilizacao> utilizacoes)
        {
            return (utilizacoes ?? new List<Utilizacao>())
                .Select(u => new ItemLista
                {
                    Texto = u.Servico?.Nome,
                    Detalhe = (u.servicoData + " " + u.ComplementoGTO).Trim(),
                    Item = u
                })
                .ToList();
        }

        private async void Carregar()
        {
            try
            {
                var ficha = await new APIFichaClinica().fichaClinicaV2("", idDependente);
                var pendentes = Itens(ficha?.Pendentes);
                var realizados = Itens(ficha?.Realizados);

                if (pendentes.Count == 0 && realizados.Count == 0)
                {
                    await DisplayAlert("", "Nenhuma informação para listagem.", "OK");
                    await Navigation.PopAsync();
                    return;
                }

                lstPendentes.ItemsSource = pendentes;
                lstRealizados.ItemsSource = realizados;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
