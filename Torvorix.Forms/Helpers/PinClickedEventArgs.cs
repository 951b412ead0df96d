/*
 * Event data naming the map pin involved, with a settable Handled flag; only code in this assembly
 * can create it, through the internal constructor.
 */
using System;
using Xamarin.Forms.Maps;

namespace Torvorix.Forms.Helpers
{
    public sealed class PinClickedEventArgs : EventArgs
    {
        #region Properties

        public Pin Pin { get; }

        public bool Handled { get; set; }

        #endregion

        #region Constructor

        internal PinClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        #endregion
    }
}
