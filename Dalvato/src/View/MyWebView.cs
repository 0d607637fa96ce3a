/*
 * A web view whose next and prev run rendition.next() or rendition.prev() as JavaScript in the
 * loaded page.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
    public class MyWebView : WebView
    {
        public MyWebView()
        {
                

        }

        public async void next()
        {
              this?.Eval(string.Format("rendition.next();"));
        }

        public async void prev()
        {
            this?.Eval(string.Format("rendition.prev();"));

        }

    }

}
