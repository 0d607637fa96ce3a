/*
 * Shows a local PDF in a PDFView under a custom navigation bar with a back button and a logo. The
 * constructor hides the system navigation bar and builds the layout in init. Once the layout is
 * set, init reports the view to Helper.LogContent with the category "document" and the content id.
 * A tap on the back button pops the page.
 */
using System;
using Dalvato.Controls;
using Dalvato.Preferences;
using Dalvato.View;
using Xamarin.Forms;
using PlatformConfiguration = Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Dalvato.Page
{
    public class LocalPDF : ContentPage
    {
        private PDFView pdfView;
        public LocalPDF(string path, string contentId)
        {

            NavigationPage.SetHasNavigationBar(this, false);
            init(path, contentId);
        }

        void init(string path, string contentId)
        {
            // path is passed unchanged as the view's Uri, with no prefix stripped as the local
            // image page does.
            pdfView = new PDFView()
            {
                Uri = path,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // Only on Android is pinch zoom enabled while the built-in on-screen zoom buttons stay
            // hidden; other platforms keep the view's default behaviour.
            if (Device.RuntimePlatform == "Android")
            {
                pdfView.On<PlatformConfiguration.Android>().EnableZoomControls(true);
                pdfView.On<PlatformConfiguration.Android>().DisplayZoomControls(false);

            }
            Padding = new Thickness(0, 0, 0, 0);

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

            StackLayout stackLayout = new StackLayout()
            {
                Children = { navigationBar, line, pdfView },
                Spacing = 0
            };
            // The app's safe-area insets become the padding when they are set; otherwise the
            // padding is zero.
            stackLayout.Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0, 0, 0, 0) : App.SafeAreaInsets;
            Content = stackLayout;
            // Called after Content is assigned, so it runs once for each page that is constructed.
            Helper.LogContent("document", contentId);
        }

        /// <summary>
        /// Pops this page off the navigation stack, returning to the previous page.
        /// </summary>
        private async void BackTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
