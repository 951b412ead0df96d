using Xamarin.Forms;

namespace Torvorix.Forms
{
    public partial class App : Application
    {
        public App()
        {
        }
    }
}
