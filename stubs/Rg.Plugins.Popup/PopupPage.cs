// Stand-in for the Rg.Plugins.Popup package, written for this app (members the app uses only).
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown over the current page. It is not pushed on a NavigationPage: it goes on the
    /// single popup stack of <see cref="Services.PopupNavigation.Instance"/>.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public PopupPage()
        {
            // Popups dim what is under them and draw their own content.
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
        }
    }
}
