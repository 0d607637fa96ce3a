// Stand-in for the Sharpnado.Tabs package, written for this app (members the app uses only).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    /// <summary>
    /// A row of tabs. Tapping a tab makes it the selected one; every change of
    /// <see cref="SelectedIndex"/>, by tap or by binding, raises <see cref="SelectedTabIndexChanged"/>.
    /// A SelectedIndex outside the tabs (e.g. -1) leaves no tab selected.
    /// </summary>
    public class TabHostView : ContentView
    {
        public static readonly BindableProperty TabsProperty = BindableProperty.Create(
            nameof(Tabs), typeof(ObservableCollection<TabItem>), typeof(TabHostView), null,
            propertyChanged: (b, o, n) => ((TabHostView)b).OnTabsReplaced(
                (ObservableCollection<TabItem>)o, (ObservableCollection<TabItem>)n));

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(TabHostView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TabHostView)b).OnSelectedIndexChanged((int)o, (int)n));

        public static readonly BindableProperty IsSegmentedProperty = BindableProperty.Create(
            nameof(IsSegmented), typeof(bool), typeof(TabHostView), false,
            propertyChanged: (b, o, n) => ((TabHostView)b).LayoutTabs());

        public static readonly BindableProperty TabTypeProperty = BindableProperty.Create(
            nameof(TabType), typeof(TabType), typeof(TabHostView), TabType.Fixed,
            propertyChanged: (b, o, n) => ((TabHostView)b).LayoutTabs());

        private static readonly Color SeparatorColor = Color.LightGray;

        private readonly Grid row = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
        private ScrollView scroll;
        private readonly Dictionary<TabItem, TapGestureRecognizer> taps = new Dictionary<TabItem, TapGestureRecognizer>();

        public TabHostView()
        {
            Tabs = new ObservableCollection<TabItem>();
            LayoutTabs();
        }

        public event EventHandler<SelectedPositionChangedEventArgs> SelectedTabIndexChanged;

        public ObservableCollection<TabItem> Tabs
        {
            get => (ObservableCollection<TabItem>)GetValue(TabsProperty);
            set => SetValue(TabsProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>Draws the tabs as one segmented control, with a thin line between tabs.</summary>
        public bool IsSegmented
        {
            get => (bool)GetValue(IsSegmentedProperty);
            set => SetValue(IsSegmentedProperty, value);
        }

        public TabType TabType
        {
            get => (TabType)GetValue(TabTypeProperty);
            set => SetValue(TabTypeProperty, value);
        }

        private void OnTabsReplaced(ObservableCollection<TabItem> oldTabs, ObservableCollection<TabItem> newTabs)
        {
            if (oldTabs != null)
            {
                oldTabs.CollectionChanged -= OnTabsChanged;
            }
            if (newTabs != null)
            {
                newTabs.CollectionChanged += OnTabsChanged;
            }
            LayoutTabs();
        }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LayoutTabs();
        }

        // Puts the current tabs in a row, one column each, and hooks a tap on each.
        private void LayoutTabs()
        {
            IList<TabItem> tabs = Tabs ?? (IList<TabItem>)Array.Empty<TabItem>();

            foreach (TabItem gone in new List<TabItem>(taps.Keys))
            {
                if (!tabs.Contains(gone))
                {
                    gone.GestureRecognizers.Remove(taps[gone]);
                    taps.Remove(gone);
                }
            }

            row.Children.Clear();
            row.ColumnDefinitions.Clear();
            bool scrollable = TabType == TabType.Scrollable;

            for (int i = 0; i < tabs.Count; i++)
            {
                TabItem tab = tabs[i];
                row.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = scrollable ? GridLength.Auto : new GridLength(1, GridUnitType.Star),
                });

                if (!taps.ContainsKey(tab))
                {
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) => OnTabTapped(tab);
                    tab.GestureRecognizers.Add(tap);
                    taps[tab] = tap;
                }

                Grid.SetColumn(tab, i);
                row.Children.Add(tab);

                if (IsSegmented && i > 0)
                {
                    var separator = new BoxView
                    {
                        Color = SeparatorColor,
                        WidthRequest = 1,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Fill,
                        InputTransparent = true,
                    };
                    Grid.SetColumn(separator, i);
                    row.Children.Add(separator);
                }
            }

            // Fixed: the row is the content. Scrollable: the row sits in a sideways ScrollView.
            View holder = row;
            if (scrollable)
            {
                scroll = scroll ?? new ScrollView { Orientation = ScrollOrientation.Horizontal };
                holder = scroll;
            }
            if (Content != holder)
            {
                Content = null;
                if (scroll != null)
                {
                    scroll.Content = scrollable ? row : null;
                }
                Content = holder;
            }

            MarkSelectedTab();
        }

        private void OnTabTapped(TabItem tab)
        {
            int index = Tabs?.IndexOf(tab) ?? -1;
            if (index >= 0)
            {
                SelectedIndex = index;
            }
        }

        private void OnSelectedIndexChanged(int oldIndex, int newIndex)
        {
            MarkSelectedTab();
            SelectedTabIndexChanged?.Invoke(this, new SelectedPositionChangedEventArgs(newIndex));
        }

        private void MarkSelectedTab()
        {
            IList<TabItem> tabs = Tabs;
            if (tabs == null)
            {
                return;
            }

            int selected = SelectedIndex;
            for (int i = 0; i < tabs.Count; i++)
            {
                tabs[i].IsSelected = i == selected;
            }
        }
    }
}
