/*
 * Shows a preferences page whose HTML comes from a web request. The constructor hides the stock
 * bar, and Init builds a custom bar with a back arrow, a separator and a web view. Init then
 * starts GetUcPrefsContent, which reads country, language, token and email from the app's stored
 * properties and passes them to request.Request.GetUCPreferences with OnUcPrefs as the callback.
 * The callback loads the returned HTML into the web view, and tapping the back arrow pops this
 * page off the navigation stack.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Dalvato.Controls;
using Dalvato.renrelor.web;
using Application = Xamarin.Forms.Application;

namespace Dalvato.Page
{
    public class UcPrefsPage : ContentPage
    {
        private View.AdvancedWebView webView;

        public UcPrefsPage()
        {
            // The stock bar is hidden because Init puts its own NavigationBar at the top of the
            // content.
            NavigationPage.SetHasNavigationBar(this, false);

            Init();
        }

        private void Init()
        {
            webView = new View.AdvancedWebView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            TapGestureRecognizer backTapGestureRecognizer = new TapGestureRecognizer();
            backTapGestureRecognizer.Tapped += BackTapGestureRecognizerOnTapped;
            var backArrow = new Image
            {
                Source = "ico_back",
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                GestureRecognizers = { backTapGestureRecognizer }
            };

            var navLogo = new Image
            {
                Source = "dalvato_logos",
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            NavigationBar navBar = new NavigationBar
            {
                LeftToolbarItems = { backArrow },
                CentralToolBarItems = { navLogo }
            };

            BoxView separator = new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1 };

            // Padding falls back to zero when the app reports no safe-area insets; otherwise the
            // content is kept clear of them.
            var innerstack = new StackLayout {
                Children = { navBar, separator, webView },
                Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0) : App.SafeAreaInsets
            };

            Content = innerstack;

            // Not awaited: Init returns and the page shows an empty web view until the callback
            // fills it.
            GetUcPrefsContent();
        }

        private async Task GetUcPrefsContent()
        {
            // A stored key whose value is not a string gives null through 'as', which replaces the
            // default instead of keeping it.
            Country country = new Country {Code = "GB", Language = "en"}; // en gb as default
            if (Application.Current.Properties.ContainsKey("country"))
            {
                country.Code = Application.Current.Properties["country"] as string;
            }

            if (Application.Current.Properties.ContainsKey("language"))
            {
                country.Language = Application.Current.Properties["language"] as string;
            }

            string token = null;
            if (Application.Current.Properties.ContainsKey("token"))
            {
                token = Application.Current.Properties["token"] as string;
            }

            // Like country, language and token, "email" is read only when its key is stored.
            await request.Request.GetUCPreferences(country,Application.Current.Properties.ContainsKey("email") ? Application.Current.Properties["email"] as string : null,token,OnUcPrefs, true);
        }

        private void OnUcPrefs(string content)
        {
            webView.Source = new HtmlWebViewSource {Html = content};
        }

        private async void BackTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
