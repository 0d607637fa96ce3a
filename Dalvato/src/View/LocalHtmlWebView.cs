/*
 * A WebView subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
    public class LocalHtmlWebView : WebView
    {


        public LocalHtmlWebView() : base()
        {

        }
    }
}
