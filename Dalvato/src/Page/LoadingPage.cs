/*
 * Shows a page holding only a running activity indicator, centered on the page.
 */
using Dalvato.Page;
using Xamarin.Forms;

namespace Dalvato.Page
{
    class LoadingPage : ContentPage
    {
        public LoadingPage()
        {

            var loadingIcon = new ActivityIndicator { IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            var background = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = Device.OnPlatform(
                    ImageSource.FromFile("bk.jpg"),
                    ImageSource.FromFile("bk.jpg"),
                    ImageSource.FromFile(""))
            };


            // The indicator is the only child; AbsoluteLayoutFlags.All makes (0,0,1,1) span the
            // full page, and its Center options place the spinner in the middle.
            Content = new AbsoluteLayout
            {
                Children = {
                    {loadingIcon, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All},
                }
            };
        }
    }
}
