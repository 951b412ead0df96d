/*
 * Exposes to the settings screen whether biometric or password login is active, seeded from the
 * app-wide setting.
 */
using System.Collections.Generic;
using S4EMobile.Associado.ViewModels;
using S4EMobile.Planos.Associado;

namespace Torvorix.Forms.ViewModels
{
    public class ConfiguracoesViewModel : PageViewModel
    {
        /// <summary>
        /// A private auto-property is used as the backing store, and only the public property
        /// raises the change notification.
        /// </summary>
        private bool biometriaOuSenhaAtiva { get; set; }
        public bool BiometriaOuSenhaAtiva
        {
            get
            {
                return biometriaOuSenhaAtiva;
            }
            set
            {
                biometriaOuSenhaAtiva = value;
                this.OnPropertyChanged("BiometriaOuSenhaAtiva");
            }
        }

        public ConfiguracoesViewModel()
        {
            // An unset (null) app-wide value is read as false, so the option starts off.
            BiometriaOuSenhaAtiva = BaseApp.solicitaBiometriaOuSenha.GetValueOrDefault();
        }

    }
}
