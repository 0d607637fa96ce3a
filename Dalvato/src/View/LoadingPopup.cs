/*
 * Shows a popup whose only content is a centered, running activity indicator.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Dalvato.View
{
    internal class LoadingPopup : PopupPage
    {
        public LoadingPopup()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            ActivityIndicator spinner = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };

            this.Content = spinner;
        }
    }
}
