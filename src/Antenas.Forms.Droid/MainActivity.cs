/*
 * Starts the app on Android: the launcher activity initialises Xamarin.Essentials, the popup and
 * dialog plugins and Xamarin.Forms, then loads App with the Android service registrations.
 * Permission results go to Xamarin.Essentials before the base handler.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Antenas.Forms.Droid
{
    /// <summary>
    /// Listing rotation and screen size keeps the activity, and the Forms app in it, alive when the
    /// phone turns.
    /// </summary>
    [Activity(Label = "Antenas", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            Acr.UserDialogs.UserDialogs.Init(this);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new AndroidInitializer()));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
