// Stand-in for Xamarin.Forms' Android platform (Forms.Init, FormsAppCompatActivity), without rendering:
// it hands Forms the stand-in device's services and runs the loaded Application as the activity does.
using Android.App;
using Android.OS;
using Android.StandIn;
using S4EMobile.Core;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            Device.PlatformServices = new ServicosPlataforma();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new TelaAparelho();
            DependencyService.Register<ISystemResourcesProvider, RecursosSistema>();
            DependencyService.Register<IDispositivo, Dispositivo>();
            DependencyService.Register<IAplicacao, Aplicacao>();
            DependencyService.Register<ILocalFileProvider, ArquivoLocal>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private Application aplicacao;

        public void LoadApplication(Application application)
        {
            aplicacao = application;
            Aparelho.Conectar(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            aplicacao?.SendStart();
        }
    }
}
