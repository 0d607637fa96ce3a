/*
 * A WebView subclass that adds nothing to the base control.
 */
using Xamarin.Forms;

namespace Dalvato.View {
    public class AdvancedWebView : WebView {

        public AdvancedWebView() {
        }
    }
}
