/*
 * A WebView that watches its own Navigated event and, when a navigation does not succeed, swaps
 * its content for an inline HTML error page and shows an alert on the application's main page.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
    public class MyWebViewCustomError : WebView
    {
        private string errorTitle = "Connection error";
        private string errorMessage = "Check your connection and retry.";
        public MyWebViewCustomError()
        {
            this.Navigated += this.onNavigated;
        }

        void onNavigated(object s, WebNavigatedEventArgs e)
        {
            if (e.Result != WebNavigationResult.Success)
            {

                this.Source = new HtmlWebViewSource
                {
                    Html = "<html><body>" + "<h1>" + errorTitle + "</h1>" + "<p>" + errorMessage +"</p>"+ "</body></html>",
                };

                // The alert text is written out here instead of being read from errorTitle and
                // errorMessage, so editing those fields changes only the page and not the alert.
                Application.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok", FlowDirection.LeftToRight);
            }

        }


    }

}
