// Stand-in for the Android platform that hosts the app: the screen as text, and the user's
// touches and typing, done as Android's renderers would pass them to Xamarin.Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Dalvato.Page;
using Dalvato.View;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace DalvatoHost
{
    public sealed class Screen
    {
        /// <summary>
        /// One line of the screen: the element it shows, the elements above it, and the list row it
        /// stands in, if any.
        /// </summary>
        sealed class Line
        {
            public string Text;
            public string Key;
            public Element Element;
            public Element[] Path;
            public Action TapRow;
            public int RowDepth = -1;
        }

        sealed class Dialog
        {
            public string Text;
            public string[] Buttons;
            public Action<string> Answer;
        }

        readonly Host host;
        readonly List<Line> lines = new List<Line>();
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<Page> shown = new List<Page>();
        readonly ConditionalWeakTable<ItemsView, ItemsState> itemViews = new ConditionalWeakTable<ItemsView, ItemsState>();

        public Screen(Host host) => this.host = host;

        internal void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) => dialogs.Add(new Dialog
            {
                Text = "alert: " + a.Title + " | " + a.Message,
                Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray(),
                Answer = b => a.SetResult(b == a.Accept)
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) => dialogs.Add(new Dialog
            {
                Text = "choose: " + a.Title,
                Buttons = (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToArray(),
                Answer = a.SetResult
            }));
            PopupNavigation.Instance.PopupStackChanged += (sender, e) => Sync();
        }

        #region the renderers' pass
        /// <summary>
        /// The pages on screen, bottom first: the main page down to the current page of each
        /// navigation and tabbed page, the top modal page's chain, then the popups.
        /// </summary>
        List<Page> Pages()
        {
            var pages = new List<Page>();
            Page root = Application.Current?.MainPage;
            if (root == null) return pages;
            Chain(root, pages);
            var modals = root.Navigation.ModalStack;
            if (modals.Count > 0) Chain(modals[modals.Count - 1], pages);
            pages.AddRange(PopupNavigation.Instance.PopupStack);
            return pages;
        }

        static void Chain(Page page, List<Page> pages)
        {
            pages.Add(page);
            if (page is IPageContainer<Page> container && container.CurrentPage != null) Chain(container.CurrentPage, pages);
            else if (page is FlyoutPage flyout && flyout.Detail != null) Chain(flyout.Detail, pages);
        }

        /// <summary>
        /// What renderers do after each change: each page on screen and all its elements get a
        /// renderer, the page is laid out, and Appearing/Disappearing are sent.
        /// </summary>
        internal void Sync()
        {
            if (!host.Ui.IsCurrent || host.Quitting) return;
            List<Page> pages = Pages();
            foreach (Page page in pages)
            {
                AttachTree(page);
                // A page is laid out once, at the fixed screen size, and only while it has no
                // width; Android renderers lay a page out again whenever its size or content asks
                // for it.
                if (page.Bounds.Width <= 0) page.Layout(new Rectangle(0, 0, Host.Width, Host.Height));
            }
            foreach (Page gone in shown.Except(pages).ToList()) gone.SendDisappearing();
            shown.Clear();
            shown.AddRange(pages);
            foreach (Page page in pages) page.SendAppearing();
        }

        void AttachTree(Element element)
        {
            Host.Attach(element);
            foreach (Element child in Children(element)) AttachTree(child);
            if (element is ListView list)
            {
                if (list.HeaderElement != null) AttachTree(list.HeaderElement);
                foreach (Cell cell in Cells(list))
                {
                    cell.SendAppearing();
                    AttachTree(cell);
                }
            }
            else if (element is ItemsView items)
            {
                foreach (var pair in ItemViews(items)) AttachTree(pair.Value);
            }
        }

        static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren;
            // The pages of a tabbed or navigation page are reached through the current-page chain.
            return element is MultiPage<Page> || element is NavigationPage ? children.Where(c => !(c is Page)) : children;
        }

        static IEnumerable<Cell> Cells(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < items.Count; i++)
            {
                if (list.IsGroupingEnabled)
                {
                    var group = items.GetGroup(i);
                    for (int j = 0; j < group.Count; j++) yield return group[j];
                }
                else
                {
                    yield return items[i];
                }
            }
        }

        /// <summary>
        /// The views a CollectionView or CarouselView makes from its template, one per item. They
        /// are made again only when ItemsSource is replaced or its collection changes, since a
        /// lazy query gives new items at each enumeration.
        /// </summary>
        sealed class ItemsState
        {
            public object Source;
            public bool Changed;
            public readonly List<KeyValuePair<object, View>> Views = new List<KeyValuePair<object, View>>();
        }

        List<KeyValuePair<object, View>> ItemViews(ItemsView items)
        {
            ItemsState state = itemViews.GetOrCreateValue(items);
            if (state.Source == items.ItemsSource && !state.Changed) return state.Views;
            if (state.Source != items.ItemsSource && items.ItemsSource is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged += (sender, e) => state.Changed = true;
            }
            state.Source = items.ItemsSource;
            state.Changed = false;
            state.Views.Clear();
            // Every item gets its view at once, whereas Android's RecyclerView makes views only
            // for the items in sight and reuses them.
            foreach (object item in (items.ItemsSource ?? new object[0]).Cast<object>().ToList())
            {
                DataTemplate template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                object content = template?.CreateContent();
                View view = content is ViewCell cell ? cell.View : content as View ?? new Label { Text = item?.ToString() };
                view.Parent = items;
                view.BindingContext = item;
                state.Views.Add(new KeyValuePair<object, View>(item, view));
            }
            return state.Views;
        }
        #endregion

        #region drawing
        /// <summary>
        /// The screen as text, drawn again on the UI thread.
        /// </summary>
        public string Read() => host.Ui.IsCurrent ? Draw() : host.Ui.Invoke(Draw).Result;

        string Draw()
        {
            // What is read or acted on is what the renderers have shown, even before the UI thread idled.
            Sync();
            lines.Clear();
            var text = new StringBuilder();
            List<Page> pages = Pages();
            foreach (Page page in pages)
            {
                if (page is TabbedPage tabs)
                {
                    Add(text, "tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "*" + c.Title + "*" : c.Title)), tabs, new Element[0]);
                }
            }
            Page top = pages.LastOrDefault(p => !(p is IPageContainer<Page>) || ((IPageContainer<Page>)p).CurrentPage == null);
            foreach (Page page in pages.Where(p => p == top || p is Rg.Plugins.Popup.Pages.PopupPage))
            {
                Add(text, "== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title), page, new Element[0]);
                DrawElement(text, page, new List<Element>(), null, -1, 0);
            }
            foreach (Dialog dialog in dialogs)
            {
                text.AppendLine("!! " + dialog.Text + "  " + string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
            }
            return text.ToString();
        }

        void Add(StringBuilder text, string shown, Element element, Element[] path, string key = null, Action tapRow = null, int rowDepth = -1, int indent = 0)
        {
            lines.Add(new Line { Text = shown, Key = key ?? shown, Element = element, Path = path, TapRow = tapRow, RowDepth = rowDepth });
            text.Append(' ', indent * 2).AppendLine(shown);
        }

        void DrawElement(StringBuilder text, Element element, List<Element> path, Action tapRow, int rowDepth, int indent)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            path.Add(element);
            Element[] here = path.ToArray();
            void Show(string shown, string key = null) => Add(text, shown, element, here, key, tapRow, rowDepth, indent);

            switch (element)
            {
                case Label label:
                    string value = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrWhiteSpace(value)) Show(value.Trim());
                    break;
                case Button button:
                    Show("[" + button.Text + "]", button.Text);
                    break;
                case Entry entry:
                    Show("entry \"" + entry.Placeholder + "\": " + (entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : entry.Text), entry.Placeholder);
                    break;
                case Editor editor:
                    Show("editor \"" + editor.Placeholder + "\": " + editor.Text, editor.Placeholder);
                    break;
                case Picker picker:
                    var items = ItemsOf(picker);
                    // A multi-choice picker's field shows its ticked items, as its renderer does.
                    string chosen = picker is MultiChoicePicker multi ? string.Join(", ", items.Where((item, i) => multi.MultiSelected[i]))
                        : picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "";
                    Show("picker \"" + picker.Title + "\": " + chosen + "  {" + string.Join(" | ", items) + "}", picker.Title);
                    break;
                case CheckBox check:
                    Show(check.IsChecked ? "[x]" : "[ ]");
                    break;
                case Switch toggle:
                    Show(toggle.IsToggled ? "[on]" : "[off]");
                    break;
                case Image image:
                    string file = ImageName(image.Source);
                    if (file != null) Show("(" + file + ")", file);
                    break;
                case WebView web:
                    Show("web: " + WebText(web.Source));
                    break;
                case ZXingScannerView scanner:
                    Show("camera: " + (scanner.IsScanning ? "scanning" : "off"));
                    break;
                case ListView list:
                    if (list.HeaderElement != null) DrawElement(text, list.HeaderElement, path, tapRow, rowDepth, indent + 1);
                    int index = 0;
                    foreach (Cell cell in Cells(list))
                    {
                        int row = index++;
                        Action tap = () => list.NotifyRowTapped(row, cell);
                        if (list.IsGroupingEnabled) tap = () => RowOfGroup(list, cell);
                        DrawCell(text, cell, path, tap, indent + 1);
                    }
                    break;
                case ItemsView collection:
                    var views = ItemViews(collection);
                    if (views.Count == 0 && collection.EmptyView is string empty) Show(empty);
                    else if (views.Count == 0 && collection.EmptyView is Element emptyView) DrawElement(text, emptyView, path, tapRow, rowDepth, indent + 1);
                    foreach (var pair in views)
                    {
                        object item = pair.Key;
                        Action tap = collection is CarouselView carousel ? (Action)(() => carousel.CurrentItem = item)
                            : collection is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None ? () => selectable.SelectedItem = item
                            : (Action)null;
                        Add(text, "-", collection, path.ToArray(), "-", null, -1, indent + 1);
                        DrawElement(text, pair.Value, path, tap, path.Count, indent + 1);
                    }
                    break;
            }
            foreach (Element child in Children(element).ToList())
            {
                if (!(element is ItemsView) && !(element is ListView)) DrawElement(text, child, path, tapRow, rowDepth, element is Layout || element is ContentView ? indent : indent + 1);
            }
            path.RemoveAt(path.Count - 1);
        }

        void DrawCell(StringBuilder text, Cell cell, List<Element> path, Action tap, int indent)
        {
            Add(text, "-", cell, path.ToArray(), "-", tap, path.Count, indent);
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    path.Add(cell);
                    DrawElement(text, viewCell.View, path, tap, path.Count - 1, indent);
                    path.RemoveAt(path.Count - 1);
                    break;
                case TextCell textCell:
                    Add(text, textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " | " + textCell.Detail), cell, path.Append(cell).ToArray(), textCell.Text, tap, path.Count, indent);
                    break;
            }
        }

        static void RowOfGroup(ListView list, Cell cell)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                for (int i = 0; i < group.Count; i++)
                {
                    if (group[i] == cell) list.NotifyRowTapped(g, i, cell);
                }
            }
        }

        static List<string> ItemsOf(Picker picker) => picker.Items.Count > 0 ? picker.Items.ToList()
            : (picker.ItemsSource ?? new object[0]).Cast<object>().Select(i => picker.ItemDisplayBinding == null ? i?.ToString() : DisplayOf(picker, i)).ToList();

        static string DisplayOf(Picker picker, object item)
        {
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, picker.ItemDisplayBinding);
            return probe.Text;
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri when uri.Uri != null: return System.IO.Path.GetFileName(uri.Uri.AbsolutePath);
                default: return null;
            }
        }

        static string WebText(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url: return url.Url;
                case HtmlWebViewSource html:
                    // Only the text is kept: tags are stripped and no script runs, whereas
                    // Android's web view runs the page's scripts.
                    string plain = System.Text.RegularExpressions.Regex.Replace(html.Html ?? "", "<[^>]*>", " ");
                    plain = System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(plain), @"\s+", " ").Trim();
                    return plain.Length > 300 ? plain.Substring(0, 300) + "…" : plain;
                default: return "";
            }
        }
        #endregion

        #region the user's actions (each runs on the UI thread)
        Line Find(string query, Func<Line, bool> filter = null)
        {
            Draw();
            var candidates = lines.Where(l => l.Key != null && (filter == null || filter(l))).Reverse().ToList();
            return candidates.FirstOrDefault(l => string.Equals(l.Text, query, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(l => string.Equals(l.Key, query, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(l => l.Key.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? candidates.FirstOrDefault(l => l.Text.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new InvalidOperationException("nothing on screen reads \"" + query + "\"");
        }

        /// <summary>
        /// Taps what shows the text: a dialog's button, a tab, a button, or the nearest element
        /// with a tap gesture, list row or check box it stands in.
        /// </summary>
        public void Tap(string query) => host.Ui.Invoke(() =>
        {
            Draw();
            Dialog dialog = dialogs.LastOrDefault();
            if (dialog != null)
            {
                string button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, query, StringComparison.OrdinalIgnoreCase))
                    ?? throw new InvalidOperationException(dialog.Text + ": the dialog has no button \"" + query + "\"");
                dialogs.Remove(dialog);
                dialog.Answer(button);
                return;
            }
            TabbedPage tabs = Pages().OfType<TabbedPage>().LastOrDefault();
            Page tab = tabs?.Children.FirstOrDefault(c => string.Equals(c.Title, query, StringComparison.OrdinalIgnoreCase));
            if (tab != null)
            {
                // As the Android tab bar does: on select and on reselect.
                (tabs as MainPageTabs)?.switchHomeCarouselAndProductPageContent();
                tabs.CurrentPage = tab;
                return;
            }
            if (TapLink(query)) return;
            Activate(Find(query));
        }).Wait();

        /// <summary>
        /// A link of a web view on screen, found by its text: as the renderer's web client does,
        /// the page's Navigating handlers see it first, and it is loaded unless they cancel it.
        /// </summary>
        bool TapLink(string query)
        {
            // Only links in an HTML source can be found, so a page loaded from an address shows no
            // tappable links here, while on Android any link on it can be tapped.
            foreach (WebView web in lines.Select(l => l.Element).OfType<WebView>().Reverse())
            {
                foreach (System.Text.RegularExpressions.Match link in System.Text.RegularExpressions.Regex.Matches((web.Source as HtmlWebViewSource)?.Html ?? "", "<a[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>"))
                {
                    if (!string.Equals(System.Net.WebUtility.HtmlDecode(link.Groups[2].Value).Trim(), query, StringComparison.OrdinalIgnoreCase)) continue;
                    var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, link.Groups[1].Value);
                    ((IWebViewController)web).SendNavigating(args);
                    if (!args.Cancel) web.Source = link.Groups[1].Value;
                    return true;
                }
            }
            return false;
        }

        static void Activate(Line line)
        {
            if (line.Element is Button button)
            {
                ((IButtonController)button).SendPressed();
                ((IButtonController)button).SendReleased();
                ((IButtonController)button).SendClicked();
                return;
            }
            for (int i = line.Path.Length - 1; i >= 0; i--)
            {
                if (i == line.RowDepth && line.TapRow != null)
                {
                    line.TapRow();
                    return;
                }
                if (line.Path[i] is View view)
                {
                    var gesture = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (gesture != null)
                    {
                        gesture.SendTapped(view);
                        return;
                    }
                }
            }
            if (line.TapRow != null) line.TapRow();
            else if (line.Element is CheckBox check) check.IsChecked = !check.IsChecked;
            else if (line.Element is Switch toggle) toggle.IsToggled = !toggle.IsToggled;
            else throw new InvalidOperationException("\"" + line.Text + "\" does nothing when tapped");
        }

        /// <summary>
        /// Types into the entry or editor found by its placeholder (or name), then presses enter.
        /// </summary>
        public void Type(string field, string value) => host.Ui.Invoke(() =>
        {
            Line line = Find(field, l => l.Element is InputView || l.Element is SearchBar);
            switch (line.Element)
            {
                // The entry is never focused here, so Focused and Unfocused do not fire, whereas
                // on Android tapping it focuses it first. Completed always fires, as if enter were
                // pressed.
                case Entry entry:
                    entry.Text = value;
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.Text = value;
                    break;
                case SearchBar search:
                    search.Text = value;
                    search.OnSearchButtonPressed();
                    break;
            }
        }).Wait();

        /// <summary>
        /// Picks the item of a picker (found by its title) that reads the text; on a multi-choice
        /// picker, ticks it or clears its tick.
        /// </summary>
        public void Pick(string picker, string item) => host.Ui.Invoke(() =>
        {
            // Of pickers with the same title, the one that offers the item.
            Picker found = (Picker)Find(picker, l => l.Element is Picker p && ItemsOf(p).Any(i => i != null && i.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0)).Element;
            var items = ItemsOf(found);
            int index = items.FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
            if (index < 0) index = items.FindIndex(i => i != null && i.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0) throw new InvalidOperationException("the picker has no item \"" + item + "\"");
            if (found is MultiChoicePicker multi)
            {
                // As its renderer's dialog: focused while open, the item's tick turned over on
                // confirm, and the unfocusing on close tells the page.
                var ticks = multi.MultiSelected.ToList();
                ticks[index] = !ticks[index];
                ((IElementController)multi).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                multi.MultiSelected = ticks;
                ((IElementController)multi).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                return;
            }
            // The picker is set without being focused, unlike Android's picker renderer, which
            // marks it focused while its dialog is open and unfocused when the dialog closes.
            found.SelectedIndex = index;
        }).Wait();

        /// <summary>
        /// The back key: the top popup closes, else the pages handle it as on Android.
        /// </summary>
        public void Back() => host.Ui.Invoke(() =>
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                var popup = PopupNavigation.Instance.PopupStack.Last();
                if (!popup.SendBackButtonPressed()) _ = PopupNavigation.Instance.PopAsync();
                return;
            }
            Application.Current.MainPage.SendBackButtonPressed();
        }).Wait();

        /// <summary>
        /// Hands the scanner on screen the text a camera would read.
        /// </summary>
        public void Scan(string code) => host.Ui.Invoke(() =>
        {
            Draw();
            var scanner = lines.Select(l => l.Element).OfType<ZXingScannerView>().LastOrDefault()
                ?? throw new InvalidOperationException("no camera on screen");
            scanner.RaiseScanResult(code);
        }).Wait();

        /// <summary>
        /// A new push token, as the Android messaging service sends it.
        /// </summary>
        public void NewToken(string token) => host.Ui.Invoke(() =>
            MessagingCenter.Send<Application, string>(Application.Current, "firebaseToken", token)).Wait();
        #endregion
    }
}
