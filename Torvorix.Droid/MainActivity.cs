using Android.App;
using Android.OS;
using Torvorix.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Torvorix.Droid
{
    [Activity(Label = "Torvorix Associado", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());

            // Routes from the care network arrive as addresses for the phone's maps app (one subscription, however
            // often the activity is created again).
            MessagingCenter.Unsubscribe<object, string>(typeof(MainActivity), "mapas");
            MessagingCenter.Subscribe<object, string>(typeof(MainActivity), "mapas", async (sender, endereco) => await Launcher.OpenAsync(endereco));
        }
    }
}
