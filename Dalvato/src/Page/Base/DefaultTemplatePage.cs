/*
 * Wraps a caller-supplied view in a page with a custom header holding a back arrow and the logo, a
 * one-pixel grey divider, then the view. The system navigation bar and back button are hidden, so
 * the header is the only way back. Tapping the arrow pops this page off the navigation stack.
 */
using System;
using Dalvato.Controls;
using Xamarin.Forms;

namespace Dalvato.Page.Base
{
    public class DefaultTemplatePage : ContentPage
    {
        /// <summary>
        /// Set by the constructor before Init runs, because Init places it as the last child of the
        /// layout.
        /// </summary>
        private Xamarin.Forms.View _userContent; 
        
        public DefaultTemplatePage(Xamarin.Forms.View userContent)
        {
            _userContent = userContent;
            
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            // Init must follow the assignment above, or the layout would be built without the user
            // content.
            Init();
        }
        
        private void Init()
        {
            TapGestureRecognizer BackTapGestureRecognizer = new TapGestureRecognizer();
            BackTapGestureRecognizer.Tapped += BackTapGestureRecognizerOnTapped;

            Image backButton = new Image
            {
                Source = "ico_back",
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                GestureRecognizers = { BackTapGestureRecognizer }
            };
            
            Image mainLogo = new Image
            {
                Source = "dalvato_logos",
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            
            NavigationBar navigationBar = new NavigationBar();
            navigationBar.LeftToolbarItems.Add(backButton);
            navigationBar.CentralToolBarItems.Add(mainLogo);

            BoxView dividerBoxView = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1
            }; 
            
            StackLayout stackLayout = new StackLayout
            {
                Children =
                {
                    navigationBar,
                    dividerBoxView,
                    _userContent
                },
                Padding = !App.SafeAreaInsets.IsEmpty ? App.SafeAreaInsets : new Thickness(0,0,0,0)
            };
            
            Content = stackLayout;
        }

        private async void BackTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            // Remove the page from the navigation stack
            await Navigation.PopAsync();
        }
    }
}
