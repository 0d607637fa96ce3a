/*
 * A WebView subclass that adds no behaviour of its own. Its constructor only runs the base
 * constructor.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
    public class SupportWebView : WebView
    {
        public SupportWebView()
        {
        }
    }
}
