// Stand-in for the Sharpnado.Shadows package, written for this app (members the app uses only).
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Shades")]

namespace Sharpnado.Shades
{
    /// <summary>
    /// Shadow settings attached to a view. The app only sets the corner radius of the shadow
    /// outline (to 0, square corners); no shadow is drawn by this stand-in, the value is kept on
    /// the view for whoever draws it.
    /// </summary>
    public static class Shadows
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached(
            "CornerRadius",
            typeof(int),
            typeof(Shadows),
            0,
            validateValue: (bindable, value) => (int)value >= 0);

        public static int GetCornerRadius(BindableObject view)
        {
            return (int)view.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(BindableObject view, int value)
        {
            view.SetValue(CornerRadiusProperty, value);
        }
    }
}
