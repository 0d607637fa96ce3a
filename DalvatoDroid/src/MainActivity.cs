/*
 * Starts the Android app: it sets the toolbar layout, starts the popup, Essentials, Forms,
 * cached-image and ZXing libraries, then loads the shared App. It also passes permission results
 * to Essentials and routes the back button through the popup library.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Dalvato.Droid
{
    /// <summary>
    /// Because these configuration changes are listed, Android keeps the running activity on
    /// rotation, resizing or a dark-mode switch and hands it the new configuration instead of
    /// recreating it.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The navigation bar inflates this layout; the renderers find its toolbarId and buttons.
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            Rg.Plugins.Popup.Popup.Init(this);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(enableFastRenderer: true);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Essentials finishes its own pending permission requests from this result, and the
            // base call still gives Android its usual handling.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // An open popup is closed first; otherwise the usual back navigation runs.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }
    }
}
