// Stand-in for the maker's RedeAtendimentoDetalhesPage (written from the app's calls): details of a network dentist, with a button to call.
using System;
using System.Text.RegularExpressions;
using S4EMobile.Core.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace S4EMobile.Associado.Pages
{
    public class RedeAtendimentoDetalhesPage : ContentPage
    {
        private readonly RedeAtendimento rede;

        public RedeAtendimentoDetalhesPage(RedeAtendimento rede)
        {
            this.rede = rede;
            Title = "Detalhes";

            var btnLigar = new Button { Text = "Ligar", AutomationId = "btnLigar" };
            btnLigar.Clicked += Ligar_Clicked;

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = 20,
                    Spacing = 8,
                    Children =
                    {
                        new Label { Text = rede.nomeFantasia, FontSize = 20, FontAttributes = FontAttributes.Bold, AutomationId = "lblNome" },
                        new Label { Text = rede.EnderecoCompleto, AutomationId = "lblEndereco" },
                        new Label { Text = rede.telefone, AutomationId = "lblTelefone" },
                        new Label { Text = rede.especialidades, AutomationId = "lblEspecialidades" },
                        btnLigar
                    }
                }
            };
        }

        private async void Ligar_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync("tel:" + Regex.Replace(rede.telefone ?? "", "[^0-9]", ""));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Erro", ex.Message, "OK");
            }
        }
    }
}
