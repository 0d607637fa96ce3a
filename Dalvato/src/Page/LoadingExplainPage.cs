/*
 * Shows a full-screen loading screen. It stacks a background image, a layer over it, and a
 * centered column that holds a title, a spinning indicator and a status text. Each of the three
 * layers fills the whole page through proportional AbsoluteLayout bounds (0,0,1,1).
 * appendDownloadDesc and replaceDownloadDesc change only the lower status label, so callers can
 * report progress while loading runs.
 */
using Dalvato.Page;
using Dalvato.View;
using Xamarin.Forms;

namespace Dalvato.Page
{
    public class LoadingExplainPage : ContentPage
    {

        MyLabel titleDescription;
        /// <summary>
        /// The status label that the two public methods update; the title label above it keeps its
        /// text after construction.
        /// </summary>
        MyLabel downloadDescription;

        public LoadingExplainPage()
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

            var backGroundForeGround = new StackLayout { BackgroundColor = Color.FromHex("#00ffffff") };

            titleDescription = new MyLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Start,
                FontSize = 18,
                Text = "Please wait, loading assets"
            };

            downloadDescription = new MyLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Start,
                FontSize = 18,
                Text = "Inizializzazione app"
            };

            var logoAndText = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0, 124, 0, 0),
                Children = { titleDescription, loadingIcon, downloadDescription }
            };

            Content = new AbsoluteLayout
            {
                Children = {
                    {background, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All},
                    {backGroundForeGround, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All},
                    {logoAndText, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All}
                }	
            };
        }

        /// <summary>
        /// Adds desc on a new line under the current text, so the label grows with each call, e.g.
        /// text "A" followed by appending "B" shows "A" and "B" on two lines.
        /// </summary>
        public void appendDownloadDesc(string desc)
        {

            downloadDescription.Text = downloadDescription.Text + "\n" + desc;
        }

        /// <summary>
        /// Overwrites the whole status text, dropping any lines added earlier by
        /// appendDownloadDesc.
        /// </summary>
        public void replaceDownloadDesc(string desc)
        {

            downloadDescription.Text = desc;
        }

    }
}
