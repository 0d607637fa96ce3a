/*
 * Plays a video by loading the given URL into a full-size web view. The web view sits under the
 * same kind of custom bar used by the preferences page: a back arrow on the left, the logo in the
 * centre and a 1-unit grey separator below. After the layout is built, the constructor logs the
 * content id under the 'dacontent' key through Helper.LogContent. Tapping the back arrow pops the
 * page.
 */
using System;
using Plugin.DownloadManager;
using Dalvato.Controls;
using Xamarin.Forms;
using Dalvato.renrelor;
using Dalvato.renrelor.web;
using Dalvato.View;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Dalvato.Preferences;

namespace Dalvato.Page
{
    public class VideoPlayerPage : ContentPage
    {
        private WebView webView;

        public VideoPlayerPage(string url, string daContentId)
        {
            NavigationPage.SetHasNavigationBar (this, false);

            Init(url);

            Helper.LogContent("dacontent", daContentId);
        }

        private void Init(string url)
        {
            // The URL string is set as Source directly and converted implicitly to a URL source;
            // unlike the preferences page, no HTML is built locally.
            webView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = url
            };

            TapGestureRecognizer backTapGestureRecognizer = new TapGestureRecognizer();
            backTapGestureRecognizer.Tapped += BackTapGestureRecognizerOnTapped;
            var backArrow = new Image
            {
                Source = "ico_back",
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                GestureRecognizers = {backTapGestureRecognizer}
            };

            var navLogo = new Image()
            {
                Source = "dalvato_logos",
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            NavigationBar navBar = new NavigationBar
            {
                LeftToolbarItems = {backArrow},
                CentralToolBarItems = {navLogo}
            };

            BoxView separator = new BoxView {BackgroundColor = Color.LightGray, HeightRequest = 1};

            var innerstack = new StackLayout
            {
                Children = {navBar, separator, webView},
                Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0) : App.SafeAreaInsets
            };

            Content = innerstack;
        }

        /// <summary>
        /// async void because it is an event handler; the pop is awaited, so the handler finishes
        /// only after navigation completes.
        /// </summary>
        private async void BackTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
