// Stand-in for the Sharpnado.Tabs package, written for this app (members the app uses only).
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    /// <summary>
    /// A text tab with a line under it while selected.
    /// </summary>
    public class UnderlinedTabItem : TabItem
    {
        private readonly Label caption;
        private readonly BoxView underline;

        public UnderlinedTabItem()
        {
            caption = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            underline = new BoxView
            {
                HeightRequest = 3,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
            };

            var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            grid.Children.Add(caption);
            grid.Children.Add(underline);
            Content = grid;

            UpdateAppearance();
        }

        private protected override void UpdateAppearance()
        {
            if (caption == null)
            {
                return;
            }

            caption.Text = Label;
            caption.FontSize = LabelSize;
            caption.TextColor = IsSelected ? SelectedTabColor : UnselectedLabelColor;
            underline.Color = SelectedTabColor;
            underline.IsVisible = IsSelected;
        }
    }
}
