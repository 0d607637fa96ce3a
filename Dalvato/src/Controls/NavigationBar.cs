/*
 * Builds a header view from three horizontal StackLayouts: left, centre and right. All three are
 * added to one Grid with no rows or columns defined, so they share its single cell and are placed
 * only by their Start, Center and End options. Each public list is made by Slot, which copies its
 * added views into the matching layout and takes removed ones out. The central list also hides the
 * title label while it holds any item and shows it again when emptied.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Dalvato.Controls
{
    /// <summary>
    /// The header bar the pages draw in place of the platform's: items on the left, in the centre
    /// and on the right. Title is drawn in the centre while no central item is added.
    /// </summary>
    public class NavigationBar : ContentView
    {
        /// <summary>
        /// The callback writes straight into titleLabel, which is a field initializer and so exists
        /// before any property change can happen. The default value does not fire the callback; the
        /// label starts with no text until Title is set.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(NavigationBar), string.Empty,
            propertyChanged: (bindable, oldValue, newValue) => ((NavigationBar)bindable).titleLabel.Text = (string)newValue);

        private readonly Label titleLabel = new Label
        {
            FontSize = 17,
            TextColor = Color.FromHex("#EF6C0E"),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// The only way to fill the three slots: views added here show up in the bar, and views
        /// removed here leave it.
        /// </summary>
        public IList<Xamarin.Forms.View> LeftToolbarItems { get; }
        public IList<Xamarin.Forms.View> CentralToolBarItems { get; }
        public IList<Xamarin.Forms.View> RightToolbarItems { get; }

        public NavigationBar()
        {
            var left = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start };
            // titleLabel is placed directly in the layout and not in CentralToolBarItems, so it
            // never counts toward that list's Count.
            var central = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { titleLabel } };
            var right = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };

            LeftToolbarItems = Slot(left);
            CentralToolBarItems = Slot(central);
            // The cast below only holds because Slot returns an ObservableCollection. Slot's own
            // handler is attached first, so the layout is already updated when the visibility is
            // set.
            RightToolbarItems = Slot(right);
            ((ObservableCollection<Xamarin.Forms.View>)CentralToolBarItems).CollectionChanged +=
                (sender, e) => titleLabel.IsVisible = CentralToolBarItems.Count == 0;

            // Grid.Children.Add without a row or column puts every child at cell 0,0, so the three
            // layouts overlap and their HorizontalOptions alone keep them apart.
            var grid = new Grid { Padding = new Thickness(8, 4), HeightRequest = 48, BackgroundColor = Color.White };
            grid.Children.Add(left);
            grid.Children.Add(central);
            grid.Children.Add(right);
            Content = grid;
        }

        /// <summary>
        /// A list whose items are shown in the given layout as they are added or removed.
        /// </summary>
        private static IList<Xamarin.Forms.View> Slot(StackLayout layout)
        {
            var items = new ObservableCollection<Xamarin.Forms.View>();
            items.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // Added views always go to the end of the layout's children, whatever index
                    // they were inserted at. In the central layout they therefore follow the
                    // hidden title label.
                    foreach (Xamarin.Forms.View view in e.NewItems) layout.Children.Add(view);
                }
                else if (e.OldItems != null)
                {
                    foreach (Xamarin.Forms.View view in e.OldItems) layout.Children.Remove(view);
                }
            };
            return items;
        }
    }
}
