/*
 * Shows a four-level drill-down of Tree items, with one collection per level and only one level's
 * layout visible at a time. Level 1 is read straight from HomePage.dataAccess. Each deeper level
 * is first fetched through Request, using the parent ids and the country and language, then read
 * back from the same data access. Tapping an item pushes its name on _titleNames and opens the
 * next level, or opens level 3 directly when the item has JumpL3; a level-4 tap opens
 * ProductsPage. navigateToPrevious pops the title stack and reloads the level above, and the
 * parent ContentPage's Appearing event redisplays the current level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalvato.Constants;
using Dalvato.renrelor.web;
using Dalvato.request;
using Dalvato.utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationsProductPage : ContentView
    {
        
        /// <summary>
        /// Each holds the items last read for one level, and the matching collection's ItemsSource
        /// points to the same sequence.
        /// </summary>
        public IEnumerable<Tree> mainTrees;
        public IEnumerable<Tree> secondTrees;
        public IEnumerable<Tree> thirdTrees;
        public IEnumerable<Tree> fourthTrees;

        public IEnumerable<Tree> _previousTrees;
        /// <summary>
        /// This is the title stack. Index 0 is the stored page title from when a level-1 item was
        /// chosen, followed by one name per level entered, and the last entry is the title shown.
        /// Example: ["Home","A","B"] at level 3 shows "B"; going back removes "B" and shows "A".
        /// </summary>
        public List<string> _titleNames;
        

        /// <summary>
        /// These are the ids of the items chosen at levels 1 to 3, passed to the fetches for deeper
        /// levels. A null secondSelectedId at level 3 or 4 marks the path that skipped level 2
        /// through JumpL3, and back navigation and redisplay branch on it.
        /// </summary>
        public string firstSelectedId { get; private set; }
        public string secondSelectedId { get; private set; }
        public string thirdSelectedId { get; private set; }


        public bool eventAdded = false;
        /// <summary>
        /// This is the level now shown, 1 to 4; back navigation and OnAppearing choose their target
        /// from it.
        /// </summary>
        public int currentLevel;

        /// <summary>
        /// Set when a back step starts and cleared by each display method once its fetch completes,
        /// so further back requests during the await are ignored.
        /// </summary>
        public bool processingBack;


        /// <summary>
        /// This is the nearest ContentPage ancestor whose Appearing and Disappearing events this
        /// view is subscribed to; _registered keeps it from being subscribed twice.
        /// </summary>
        ContentPage _parentPage;
        bool _registered;

        public ApplicationsProductPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = this;
            init();
        }

        /// <summary>
        /// Returns to level 1, which needs no fetch: only its layout is shown, the first two
        /// selected ids are cleared and the level-1 items are reloaded. It also empties the main
        /// page's toolbar and ends any back step in progress.
        /// </summary>
        private void init()
        {
            currentLevel = 1;
            level1Layout.IsVisible = true;
            level2Layout.IsVisible = false;
            level3Layout.IsVisible = false;
            level4Layout.IsVisible = false;

            firstSelectedId = null;
            secondSelectedId = null;
            mainTrees = HomePage.dataAccess.GetTreeFromLevel(1);
            mainCollection.ItemsSource = mainTrees;

            Application.Current.MainPage.ToolbarItems.Clear();

            processingBack = false;
        }

        /// <summary>
        /// Opens level 2 below a level-1 id. Because this is async void, callers return at the
        /// await. The title changes before the fetch, but the layouts switch only after the new
        /// items are set, so the old level stays visible meanwhile. Clearing secondSelectedId keeps
        /// a stale level-2 choice from surviving.
        /// </summary>
        public async void displayLevel2(string id, bool isInto)
        {
            SetTitle(isInto);
            currentLevel = 2;
            var countryAndLanguage = getCountryAndLanguage();
            firstSelectedId = id;
            secondSelectedId = null;
            await Request.GetTreeL2(countryAndLanguage, id, true);
            secondTrees = HomePage.dataAccess.GetTreeFromLevel(2);
            level2Collection.ItemsSource = secondTrees;

            level1Layout.IsVisible = false;
            level2Layout.IsVisible = true;
            level3Layout.IsVisible = false;
            level4Layout.IsVisible = false;

            processingBack = false;
        }

        /// <summary>
        /// Opens level 3 below a level-2 id, fetching with the level-1 id held in firstSelectedId.
        /// </summary>
        public async void displayLevel3(string id, bool isInto)
        {
            SetTitle(isInto);
            currentLevel = 3;
            var countryAndLanguage = getCountryAndLanguage();
            secondSelectedId = id;
            await Request.GetTreeL3(countryAndLanguage, firstSelectedId, id, true);
            thirdTrees = HomePage.dataAccess.GetTreeFromLevel(3);
            level3Collection.ItemsSource = thirdTrees;

            level1Layout.IsVisible = false;
            level2Layout.IsVisible = false;
            level3Layout.IsVisible = true;
            level4Layout.IsVisible = false;

            processingBack = false;
        }

        /// <summary>
        /// Opens level 3 straight from a level-1 item flagged JumpL3. Setting secondSelectedId to
        /// null later tells back navigation to return to level 1 instead of level 2.
        /// </summary>
        public async void displayLevel3Jump(string id, bool isInto)
        {
            SetTitle(isInto);
            currentLevel = 3;
            var countryAndLanguage = getCountryAndLanguage();
            firstSelectedId = id;
            secondSelectedId = null;
            await Request.GetTreeL3Jump(countryAndLanguage, id, true);
            thirdTrees = HomePage.dataAccess.GetTreeFromLevel(3);
            level3Collection.ItemsSource = thirdTrees;

            level1Layout.IsVisible = false;
            level2Layout.IsVisible = false;
            level3Layout.IsVisible = true;
            level4Layout.IsVisible = false;

            processingBack = false;
        }

        /// <summary>
        /// Opens level 4 using all three ids; on the jump path secondSelectedId is passed as null.
        /// </summary>
        public async void displayLevel4(string id, bool isInto)
        {
            SetTitle(isInto);
            currentLevel = 4;
            var countryAndLanguage = getCountryAndLanguage();
            thirdSelectedId = id;
            await Request.GetTreeL4(countryAndLanguage, firstSelectedId, secondSelectedId, id, true);
            fourthTrees = HomePage.dataAccess.GetTreeFromLevel(4);
            level4Collection.ItemsSource = fourthTrees;

            level1Layout.IsVisible = false;
            level2Layout.IsVisible = false;
            level3Layout.IsVisible = false;
            level4Layout.IsVisible = true;

            processingBack = false;
        }

        /// <summary>
        /// Going back (isInto false) first pops the current level's name, so the shown title is the
        /// new top of the stack; going in relies on the caller having already pushed the new name.
        /// The title is saved to preferences, and the message carries isZeroLevel, which is true
        /// when returning to level 1.
        /// </summary>
        private void SetTitle(bool isInto, bool isZeroLevel = false)
        {
            if (!isInto)
            {
                _titleNames.RemoveAt(_titleNames.Count - 1);
            }

            string title = _titleNames[_titleNames.Count - 1];

            Xamarin.Essentials.Preferences.Set(ApplicationPreferences.PageTitle, title);

            MessagingCenter.Send<TitleHelper, bool>(new TitleHelper(), "ApplicationsProductPage", isZeroLevel);
        }

        private void OnMainSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Assumes a single selection. Setting ItemsSource to null, or clearing the selection,
            // can raise this event with an empty CurrentSelection, which is no choice.
            if (e.CurrentSelection.Count == 0) return;
            // Starts a fresh title stack based on the title stored in preferences at the moment
            // the drill-down begins.
            _titleNames = new List<string>();
            _titleNames.Add(Xamarin.Essentials.Preferences.Get(ApplicationPreferences.PageTitle, string.Empty));

            var tree = (e.CurrentSelection[0] as Tree);
            _titleNames.Add(tree.Name.Trim());

            if (tree.JumpL3)
            {
                displayLevel3Jump(tree.Id, true);
            }
            else
            {
                displayLevel2(tree.Id, true);
            }
        }

        private void OnL2SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection.Count == 0) return;
            var tree = (e.CurrentSelection[0] as Tree);
            _titleNames.Add(tree.Name.Trim());

            displayLevel3(tree.Id, true);
        }

        private void OnL3SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection.Count == 0) return;
            var tree = (e.CurrentSelection[0] as Tree);
            _titleNames.Add(tree.Name.Trim());

            displayLevel4(tree.Id, true);
        }

        private void OnL4SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection.Count == 0) return;
            var tree = (e.CurrentSelection[0] as Tree);
            // Level-4 items open a product rather than a level. The stored title becomes the
            // product's name, and the title stack is left unchanged.
            Xamarin.Essentials.Preferences.Set(ApplicationPreferences.PageTitle, tree.Name.Trim());

            navigateToProductPage(tree.Id);
        }

        async void navigateToProductPage(string productNumber)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new Base.BasePage { Title = "Testing title", Content = new ProductsPage(productNumber) });
        }

        /// <summary>
        /// Shows level 1 and drops the deeper collections' items; currentLevel, the selected ids
        /// and the title stack keep their values.
        /// </summary>
        void CancelOperation()
        {
            level1Layout.IsVisible = true;
            level2Layout.IsVisible = false;
            level3Layout.IsVisible = false;
            level4Layout.IsVisible = false;

            level2Collection.ItemsSource = null;
            level3Collection.ItemsSource = null;
            level4Collection.ItemsSource = null;
        }

        /// <summary>
        /// Builds the country and language sent with each fetch: GB and en unless application
        /// properties hold "country" or "language". A stored value that is not a string becomes
        /// null through the as cast.
        /// </summary>
        private Country getCountryAndLanguage()
        {
            Country country = new Country
            {
                Code = "GB",
                Language = "en"
            };
            if (Application.Current.Properties.ContainsKey("country"))
            {
                country.Code = Application.Current.Properties["country"] as string;
            }

            if (Application.Current.Properties.ContainsKey("language"))
            {
                country.Language = Application.Current.Properties["language"] as string;
            }
            return country;
        }

        /// <summary>
        /// Runs when the parent page appears. Below level 1 the current level is fetched and shown
        /// again under the same title; at level 1 the view is reset by init.
        /// </summary>
        protected virtual void OnAppearing()
        {
            if (currentLevel > 1)
            {
                displayLevel(currentLevel);
            }
            else
            {
                init();
            }
        }

        protected virtual void OnDisappearing()
        {

        }

        /// <summary>
        /// When the Renderer property changes, any old page subscription is dropped. If the
        /// resolver reports a renderer, the view walks up Parent links to the first ContentPage and
        /// subscribes to it; if the walk reaches the top without finding one, no subscription is
        /// made.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                if (DependencyService.Get<IRendererResolver>().HasRenderer(this))
                {
                    Unregister();
                    Element view = this.Parent;
                    while (view?.Parent != null && !(view is ContentPage))
                    {
                        view = view.Parent;
                    }

                    if (view is ContentPage contentPage)
                    {
                        _parentPage = contentPage;
                        Register();
                    }
                }
                else
                {
                    Unregister();
                }
            }
        }

        /// <summary>
        /// The method groups bind to the two-argument handler overloads below.
        /// </summary>
        void Register()
        {
            if (_parentPage != null && !_registered)
            {
                _parentPage.Appearing += OnAppearing;
                _parentPage.Disappearing += OnDisappearing;
                _registered = true;
            }
        }

        /// <summary>
        /// Also forgets the page, so a later Register needs OnPropertyChanged to find it again.
        /// </summary>
        void Unregister()
        {
            if (_parentPage != null && _registered)
            {
                _parentPage.Appearing -= OnAppearing;
                _parentPage.Disappearing -= OnDisappearing;
                _registered = false;
                _parentPage = null;
            }
        }

        /// <summary>
        /// These two handlers adapt the page events to the parameterless virtual methods.
        /// </summary>
        private void OnAppearing(object sender, EventArgs e)
        {
            OnAppearing();
        }

        private void OnDisappearing(object sender, EventArgs e)
        {
            OnDisappearing();
        }

        /// <summary>
        /// Reloads a level without changing the title stack, except at level 1, which pops the last
        /// name and sends the zero-level flag before resetting. Level 3 chooses the normal or jump
        /// fetch by whether secondSelectedId is set.
        /// </summary>
        public void displayLevel(int level)
        {
            if (level == 1)
            {
                SetTitle(false, true);
                init();
            }
            else if (level == 2)
            {
                displayLevel2(firstSelectedId, true);
            }
            else if (currentLevel == 3)
            {
                if (secondSelectedId != null)
                {
                    displayLevel3(secondSelectedId, true);
                }
                else
                {
                    displayLevel3Jump(firstSelectedId, true);
                }
            }
            else if (currentLevel == 4)
            {
                displayLevel4(thirdSelectedId, true);
            }
        }

        /// <summary>
        /// Moves up one level, and every branch passes isInto false so SetTitle pops one name.
        /// Example: at level 4 on the jump path (secondSelectedId null), it reloads level 3 with
        /// displayLevel3Jump. At level 3 on that path it goes straight to level 1, since no level 2
        /// was shown.
        /// </summary>
        public void navigateToPrevious()
        {
            if (!processingBack)
            {
                processingBack = true;
                if (currentLevel == 4)
                {
                    if (secondSelectedId != null)
                    {
                        displayLevel3(secondSelectedId, false);
                    }
                    else
                    {
                        displayLevel3Jump(firstSelectedId, false);
                    }
                }
                else if (currentLevel == 3)
                {
                    if (secondSelectedId != null)
                    {
                        displayLevel2(firstSelectedId, false);
                    }
                    else
                    {
                        SetTitle(false, true);
                        init();
                    }
                }
                else if (currentLevel == 2)
                {
                    SetTitle(false, true);
                    init();
                }
            }
        }
    }
}
