// Stand-in for the Sharpnado.Tabs package, written for this app (members the app uses only).
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Sharpnado.Tabs
{
    /// <summary>
    /// A tab with an icon above its caption, as in a bottom tab bar. The caption Label is
    /// registered under the name "IconText" in the item's own name scope, so subclasses can
    /// reach it with FindByName.
    /// </summary>
    public class BottomTabItem : TabItem
    {
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(
            nameof(IconImageSource), typeof(ImageSource), typeof(BottomTabItem), null, propertyChanged: Refresh);

        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(
            nameof(IconSize), typeof(double), typeof(BottomTabItem), 30d, propertyChanged: Refresh);

        public static readonly BindableProperty UnselectedIconColorProperty = BindableProperty.Create(
            nameof(UnselectedIconColor), typeof(Color), typeof(BottomTabItem), Color.Default, propertyChanged: Refresh);

        private readonly Image icon;
        private readonly Label iconText;

        public BottomTabItem()
        {
            icon = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            iconText = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("IconText", iconText);

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 2,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Children = { icon, iconText },
            };

            UpdateAppearance();
        }

        public ImageSource IconImageSource
        {
            get => (ImageSource)GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        /// <summary>
        /// Tint meant for the icon of a tab that is not selected. Forms' Image has no tint, so the
        /// value is only kept; the selected/unselected state shows in the caption colour.
        /// </summary>
        public Color UnselectedIconColor
        {
            get => (Color)GetValue(UnselectedIconColorProperty);
            set => SetValue(UnselectedIconColorProperty, value);
        }

        private protected override void UpdateAppearance()
        {
            if (iconText == null)
            {
                return;
            }

            icon.Source = IconImageSource;
            icon.IsVisible = IconImageSource != null;
            icon.WidthRequest = IconSize;
            icon.HeightRequest = IconSize;

            iconText.Text = Label;
            iconText.FontSize = LabelSize;
            iconText.TextColor = IsSelected ? SelectedTabColor : UnselectedLabelColor;
            iconText.IsVisible = !string.IsNullOrEmpty(Label);
        }
    }
}
