using Xam.Plugin.TabView;
using Xamarin.Forms;

namespace Torvorix.Forms.Form.Controls
{
    // È igual ao TabItem do Nuget, porém, permite setar o Content na XAML
    [ContentProperty("Content")]
    public class TabItem : Xam.Plugin.TabView.TabItem
    {
        /// <summary>
        /// Starts with an empty title, an empty ContentView and no icon, so XAML can set these
        /// afterwards.
        /// </summary>
        public TabItem() : base("", new ContentView(), null)
        {
            
        }
        
    }
}
