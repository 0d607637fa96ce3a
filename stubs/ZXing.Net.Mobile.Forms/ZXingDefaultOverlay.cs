// Stand-in for the ZXing.Net.Mobile.Forms package (ZXingDefaultOverlay), written for this app:
// the app only creates it and lays it over the scanner (Page/QrCodePage.cs).
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// The aiming overlay drawn over the camera view: shaded bands above and below a clear
    /// middle band with a red line across it. It lets touches through to the views below.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        public ZXingDefaultOverlay()
        {
            InputTransparent = true;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            RowSpacing = 0;
            ColumnSpacing = 0;

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var shade = Color.Black.MultiplyAlpha(0.7);
            Children.Add(new BoxView { Color = shade }, 0, 0);
            Children.Add(new BoxView { Color = shade }, 0, 2);
            Children.Add(new BoxView
            {
                Color = Color.Red,
                HeightRequest = 3,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            }, 0, 1);
        }
    }
}
