/*
 * Shows a book page in a MyWebView that loads epubjs/epub.html from the base URL supplied by the
 * platform's IBaseUrl service, with a row of two orange arrows beneath it. Tapping the left half
 * of the row calls the web view's prev and tapping the right half calls its next, so the web view
 * handles all page turning.
 */
using Dalvato.View;
using Dalvato.View.interfaces;
using Xamarin.Forms;

namespace Dalvato.Page
{
    public class ePubViewPage : ContentPage
    {
        private MyWebView webView;

        public ePubViewPage()
        {
            StackLayout mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0,0,0,0)
            };

            StackLayout buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(8, 8, 8, 8)
                
            };

            webView = new MyWebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = $"{DependencyService.Get<IBaseUrl>().Get()}epubjs/epub.html"
            };

            // Both halves fill and expand, so each takes about half the row and the whole half
            // responds to taps, not only the arrow.
            StackLayout prevButtonLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                GestureRecognizers = {
                    new TapGestureRecognizer{
                    Command = new Command(prev)
                }
                }
            };

            Label prevButtonIndicator = new Label
            {
                Text = "<",
                FontSize = 48,
                HorizontalOptions = LayoutOptions.StartAndExpand,
               
                TextColor = Color.FromHex("#ef6c0e"),
            };

            StackLayout nextButtonLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                GestureRecognizers = {
                    new TapGestureRecognizer{
                    Command = new Command(next)
                }
                }
            };

            Label nextButtonIndicator = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = ">",
                TextColor = Color.FromHex("#ef6c0e"),
                FontSize = 48,
                GestureRecognizers = {
                    new TapGestureRecognizer{
                    Command = new Command(next)
                }
                }
            };

            prevButtonLayout.Children.Add(prevButtonIndicator);
            nextButtonLayout.Children.Add(nextButtonIndicator);

            mainLayout.Children.Add(webView);
            buttonsLayout.Children.Add(prevButtonLayout);
            buttonsLayout.Children.Add(nextButtonLayout);
            mainLayout.Children.Add(buttonsLayout);
    
            Content = new StackLayout
            {
                Children = {
                    mainLayout
                }
            };
        }

        /// <summary>
        /// Both handlers only forward the tap to MyWebView, which carries out the page change.
        /// </summary>
        private void next()
        {
            webView.next();
        }

        private void prev()
        {
            webView.prev();
        }
    }
}
