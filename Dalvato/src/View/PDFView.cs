/*
 * A web view with a bindable Uri string; assigning Uri through the property also points Source at
 * that address.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
    public class PDFView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(PDFView),
            defaultValue: default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set {
                SetValue( UriProperty, value);
                // Source is rebuilt only here, in the CLR setter.
                Source = new UrlWebViewSource
                {
                    Url = value
                };

            }
        }
    }
}
