// Stand-in for the Sharpnado.Tabs package, written for this app (members the app uses only).
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    /// <summary>
    /// One tab of a <see cref="TabHostView"/>: a caption that takes <see cref="SelectedTabColor"/>
    /// while the tab is selected. The host sets <see cref="IsSelected"/>.
    /// </summary>
    public abstract class TabItem : ContentView
    {
        internal static readonly Color UnselectedLabelColor = Color.Gray;

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            nameof(Label), typeof(string), typeof(TabItem), null, propertyChanged: Refresh);

        public static readonly BindableProperty LabelSizeProperty = BindableProperty.Create(
            nameof(LabelSize), typeof(double), typeof(TabItem), 14d, propertyChanged: Refresh);

        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(
            nameof(SelectedTabColor), typeof(Color), typeof(TabItem), Color.FromHex("#2196F3"), propertyChanged: Refresh);

        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected), typeof(bool), typeof(TabItem), false, propertyChanged: Refresh);

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public double LabelSize
        {
            get => (double)GetValue(LabelSizeProperty);
            set => SetValue(LabelSizeProperty, value);
        }

        public Color SelectedTabColor
        {
            get => (Color)GetValue(SelectedTabColorProperty);
            set => SetValue(SelectedTabColorProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>Brings the item's own views in line with its properties.</summary>
        private protected abstract void UpdateAppearance();

        private protected static void Refresh(BindableObject bindable, object oldValue, object newValue)
        {
            ((TabItem)bindable).UpdateAppearance();
        }
    }
}
