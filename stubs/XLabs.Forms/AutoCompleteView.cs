// Stand-in for the XLabs.Forms package (AutoCompleteView), written for this app:
// only the members that Dalvato/src uses (ProductsPage, ProductsApplicationPage).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    /// <summary>
    /// An Entry whose typed text filters <see cref="Suggestions"/> into a list of rows built from
    /// <see cref="SuggestionItemDataTemplate"/>. An item matches when its ToString() contains the
    /// text, ignoring case. Rows show only while the text is non-empty and something matches.
    /// Picking a row sets <see cref="SelectedItem"/>, puts the item's text in the box, hides the
    /// rows and runs <see cref="SelectedCommand"/> with the item.
    /// <see cref="TextChanged"/> is raised for edits typed into the Entry, not for text set from
    /// code (a pick, or Text = "").
    /// </summary>
    public class AutoCompleteView : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(AutoCompleteView), string.Empty, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((AutoCompleteView)b).OnTextSet((string)n));

        public static readonly BindableProperty SearchTextProperty = BindableProperty.Create(
            nameof(SearchText), typeof(string), typeof(AutoCompleteView), string.Empty, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((AutoCompleteView)b).Filter());

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            nameof(Placeholder), typeof(string), typeof(AutoCompleteView), string.Empty,
            propertyChanged: (b, o, n) => ((AutoCompleteView)b)._entry.Placeholder = (string)n);

        public static readonly BindableProperty SuggestionsProperty = BindableProperty.Create(
            nameof(Suggestions), typeof(IEnumerable), typeof(AutoCompleteView), null,
            propertyChanged: (b, o, n) => ((AutoCompleteView)b).Filter());

        public static readonly BindableProperty SuggestionItemDataTemplateProperty = BindableProperty.Create(
            nameof(SuggestionItemDataTemplate), typeof(DataTemplate), typeof(AutoCompleteView), null,
            propertyChanged: (b, o, n) => ((AutoCompleteView)b)._list.ItemTemplate = (DataTemplate)n);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(AutoCompleteView), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedCommandProperty = BindableProperty.Create(
            nameof(SelectedCommand), typeof(ICommand), typeof(AutoCompleteView), null);

        public static readonly BindableProperty ShowSearchButtonProperty = BindableProperty.Create(
            nameof(ShowSearchButton), typeof(bool), typeof(AutoCompleteView), true,
            propertyChanged: (b, o, n) => ((AutoCompleteView)b)._searchButton.IsVisible = (bool)n);

        public static readonly BindableProperty SearchBorderColorProperty = BindableProperty.Create(
            nameof(SearchBorderColor), typeof(Color), typeof(AutoCompleteView), Color.Default,
            propertyChanged: (b, o, n) => ((AutoCompleteView)b)._entryFrame.BorderColor = (Color)n);

        public static readonly BindableProperty TextBackgroundColorProperty = BindableProperty.Create(
            nameof(TextBackgroundColor), typeof(Color), typeof(AutoCompleteView), Color.Default,
            propertyChanged: (b, o, n) =>
            {
                var view = (AutoCompleteView)b;
                view._entry.BackgroundColor = (Color)n;
                view._entryFrame.BackgroundColor = (Color)n;
            });

        private readonly Entry _entry;
        private readonly Frame _entryFrame;
        private readonly Button _searchButton;
        private readonly ListView _list;
        private bool _pushingText;
        private bool _typing;

        public AutoCompleteView()
        {
            _entry = new Entry
            {
                AutomationId = "AutoCompleteEntry",
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            _entry.TextChanged += Entry_TextChanged;

            _entryFrame = new Frame
            {
                Padding = new Thickness(4, 0),
                HasShadow = false,
                CornerRadius = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = _entry,
            };

            _searchButton = new Button { Text = "Search", AutomationId = "AutoCompleteSearchButton" };
            _searchButton.Clicked += (s, e) =>
            {
                SetSearchText(Text ?? string.Empty);
                ShowRows(!string.IsNullOrEmpty(Text));
            };

            _list = new ListView
            {
                AutomationId = "AutoCompleteSuggestions",
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.Single,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // A tap on a row selects it; a host may also set the list's SelectedItem.
            _list.ItemSelected += (s, e) =>
            {
                if (e.SelectedItem == null)
                    return;
                object item = e.SelectedItem;
                _list.SelectedItem = null;
                Pick(item);
            };

            var searchRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                Children = { _entryFrame, _searchButton },
            };

            Content = new StackLayout
            {
                Spacing = 0,
                Children = { searchRow, _list },
            };
        }

        /// <summary>Raised when the user edits the text in the Entry.</summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>The text in the search box.</summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>The term the suggestions are filtered with; typing sets it to the typed text.</summary>
        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        /// <summary>The items to choose from; enumerated again each time the list is filtered.</summary>
        public IEnumerable Suggestions
        {
            get => (IEnumerable)GetValue(SuggestionsProperty);
            set => SetValue(SuggestionsProperty, value);
        }

        /// <summary>The template of a suggestion row (a Cell, e.g. a ViewCell); its BindingContext is the item.</summary>
        public DataTemplate SuggestionItemDataTemplate
        {
            get => (DataTemplate)GetValue(SuggestionItemDataTemplateProperty);
            set => SetValue(SuggestionItemDataTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>Run with the picked item as parameter.</summary>
        public ICommand SelectedCommand
        {
            get => (ICommand)GetValue(SelectedCommandProperty);
            set => SetValue(SelectedCommandProperty, value);
        }

        /// <summary>Shows the button next to the box that opens the suggestions for the current text.</summary>
        public bool ShowSearchButton
        {
            get => (bool)GetValue(ShowSearchButtonProperty);
            set => SetValue(ShowSearchButtonProperty, value);
        }

        public Color SearchBorderColor
        {
            get => (Color)GetValue(SearchBorderColorProperty);
            set => SetValue(SearchBorderColorProperty, value);
        }

        public Color TextBackgroundColor
        {
            get => (Color)GetValue(TextBackgroundColorProperty);
            set => SetValue(TextBackgroundColorProperty, value);
        }

        // The user (or a host typing for one) changed the Entry.
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_pushingText)
                return;

            string text = e.NewTextValue ?? string.Empty;
            _typing = true;
            try
            {
                Text = text;
            }
            finally
            {
                _typing = false;
            }

            SetSearchText(text);
            ShowRows(text.Length > 0);

            TextChanged?.Invoke(this, new TextChangedEventArgs(e.OldTextValue, e.NewTextValue));
        }

        // Text set from code: show it in the Entry and close the suggestions.
        private void OnTextSet(string text)
        {
            if (_typing)
                return;

            _pushingText = true;
            try
            {
                _entry.Text = text;
            }
            finally
            {
                _pushingText = false;
            }
            ShowRows(false);
        }

        // Filters once: through the property's change callback, or directly when the term is unchanged.
        private void SetSearchText(string term)
        {
            if (SearchText == term)
                Filter();
            else
                SearchText = term;
        }

        private void Filter()
        {
            string term = SearchText ?? string.Empty;
            var matches = new List<object>();
            IEnumerable source = Suggestions;

            if (term.Length > 0 && source != null)
            {
                foreach (object item in source)
                {
                    string itemText = item?.ToString();
                    if (itemText != null && itemText.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
                        matches.Add(item);
                }
            }

            _list.ItemsSource = matches;
            if (matches.Count == 0)
                _list.IsVisible = false;
        }

        private void ShowRows(bool show)
        {
            var rows = _list.ItemsSource as ICollection;
            _list.IsVisible = show && rows != null && rows.Count > 0;
        }

        private void Pick(object item)
        {
            SelectedItem = item;
            Text = item?.ToString() ?? string.Empty;
            ShowRows(false);

            ICommand command = SelectedCommand;
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }
    }
}
