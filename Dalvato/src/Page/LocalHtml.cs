/*
 * Shows a locally stored HTML document in a LocalHtmlWebView under a custom navigation bar with a
 * back button and a logo. The page to load is derived from path by removing ".zip" and appending
 * "/Default.htm", so an archive path becomes a folder path. Once the layout is set, the view is
 * reported to Helper.LogContent with the category "manual" and the content id.
 */
using System;
using Dalvato.Controls;
using Xamarin.Forms;
using Dalvato.View;
using Dalvato.Preferences;

namespace Dalvato.Page
{
    public class LocalHtml : ContentPage
    {

        public LocalHtml(string path, string contentId)
        {

            // The page draws its own bar, so the system navigation bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);


            // Every ".zip" in path is removed, not only a trailing one, e.g. "/data/guide.zip"
            // gives "/data/guide/Default.htm".
            var webView = new LocalHtmlWebView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = (path.Replace(".zip", "") + "/Default.htm"),
            };


            TapGestureRecognizer backTapGestureRecognizer = new TapGestureRecognizer();
            backTapGestureRecognizer.Tapped += BackTapGestureRecognizerOnTapped;

            Image backButton = new Image()
            {
                Source = "ico_back",
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                GestureRecognizers = { backTapGestureRecognizer }
            };
            Image logoImage = new Image()
            {
                Source = "dalvato_logos",
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            NavigationBar navigationBar = new NavigationBar();
            navigationBar.LeftToolbarItems.Add(backButton);
            navigationBar.CentralToolBarItems.Add(logoImage);


            BoxView line = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1,
            };
            // The app's safe-area insets become the padding when they are set; otherwise the
            // padding is zero.
            var stackLayout = new StackLayout()
            {
                Children = { navigationBar, line, webView },
                Spacing = 0,
                Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0, 0, 0, 0) : App.SafeAreaInsets
            };
            Content = stackLayout;
            // Called after Content is assigned, so it runs once for each page that is constructed.
            Helper.LogContent("manual", contentId);
        }

        /// <summary>
        /// Pops this page off the navigation stack, returning to the page that pushed it.
        /// </summary>
        private async void BackTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }


    }
}
