/*
 * Shows an image file from local storage through an FFImageLoading CachedImage, placed under a
 * custom navigation bar with a back button and a logo. The constructor hides the system navigation
 * bar and builds the layout in init. A tap on the back button pops the page. The bar has no
 * right-hand items, so this page offers no download action.
 */
using System;
using Dalvato.Controls;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Dalvato.Page
{
    public class LocalImageView : ContentPage
    {
        /// <summary>
        /// Fills all the space left below the bar and the divider line.
        /// </summary>
        private CachedImage image;
        public LocalImageView(string path)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            init(path);
        }

        void init(string path)
        {
            image = new CachedImage()
            {
                Source = ImageSource.FromFile(path.Replace("file://", "")),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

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

            // A one-unit gray line that separates the bar from the image.
            BoxView line = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1,
            };

            StackLayout stackLayout = new StackLayout()
            {
                Children = { navigationBar, line, image },
                Spacing = 0
            };
            // The app's safe-area insets become the padding when they are set, keeping content
            // inside the usable screen area; otherwise the padding is zero.
            stackLayout.Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0, 0, 0, 0) : App.SafeAreaInsets;
            Content = stackLayout;
        }

        /// <summary>
        /// Pops this page off the navigation stack.
        /// </summary>
        private async void BackTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
