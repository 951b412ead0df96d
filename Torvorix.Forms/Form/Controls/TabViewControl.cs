using System.Collections.Generic;
using Xam.Plugin.TabView;
using Xamarin.Forms;

namespace Torvorix.Forms.Form.Controls
{
    // È igual ao Tabview do Nuget, porém, permite setar o ItemsSource na XAML
    [ContentProperty("ItemSource")]
    public class TabViewControl : Xam.Plugin.TabView.TabViewControl
    {
        /// <summary>
        /// Starts with an empty tab list and index -1, so no tab is selected until items are
        /// supplied.
        /// </summary>
        public TabViewControl() : base(new List<Xam.Plugin.TabView.TabItem>(), -1)
        {    
        }
        
    }
}
