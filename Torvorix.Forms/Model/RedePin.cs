/*
 * Map pin that also carries the service-network record it marks, readable from the pin.
 */
using S4EMobile.Core.Models;
using Xamarin.Forms.Maps;

namespace Torvorix.Forms.Model
{
   public class RedePin : Pin
   {
      #region Properties

      public RedeAtendimento redeAtendimento { get; set; }

      #endregion
   }
}
