/*
 * Exposes the shared core image entry control under this app's namespace, adding nothing to it.
 */
using S4EMobile.Core.Controls;
using Xamarin.Forms;

namespace Torvorix.Forms.Controls
{
    public class S4EImageEntry : S4EMobile.Core.Controls.S4EImageEntry
    {
        public S4EImageEntry() : base()
        {
        }
    }
}
