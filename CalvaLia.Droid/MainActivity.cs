/*
 * Starts the Android app: Forms.Init gives Xamarin.Forms its platform services before the toast
 * plugin is registered and initialised, and before LoadApplication hands over App, whose first
 * page is the login page.
 */
using Android.App;
using Android.OS;
using Plugin.Toasts;
using Xamarin.Forms;

namespace CalvaLia.Droid
{
    [Activity(Label = "CalvaLia", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            DependencyService.Register<ToastNotification>();
            ToastNotification.Init(this);
            LoadApplication(new App());
        }
    }
}
