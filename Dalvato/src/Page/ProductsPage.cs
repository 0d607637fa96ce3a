/*
 * Shows products in two modes: a part-number search with autocomplete, and a four-level tree of
 * pickers that narrows down to one part number. Each picker handler stores the chosen tree Id in
 * cl1–cl3 or pnInApp. The matching show method then awaits a request.Request call and refills the
 * next picker from HomePage.dataAccess. Once a product is chosen, getProductDetailAndDA fetches
 * its data. A header over listView then offers tabs for specifications, documents, academy and
 * schemes, and showListElement fills the list for the selected tab. switchPNA records which mode
 * is shown, and OnPropertyChanged hooks the hosting ContentPage so that OnAppearing reloads labels
 * and resets the pickers. The static partNumber and productPageLabels are shared by every
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalvato.Constants;
using Dalvato.Controls;
using Dalvato.View;
using Xamarin.Forms;
using Dalvato.renrelor;
using Xamarin.Forms.PlatformConfiguration;
using XLabs.Forms.Controls;
using Dalvato;

using static Dalvato.Constants.ApplicationPreferences;

namespace Dalvato.Page

{
    /// <summary>
    /// Builds its whole view tree in init; nothing is laid out in XAML.
    /// </summary>
    public class ProductsPage : ContentView
    {
        #region Member Variables

        /// <summary>
        /// cl1–cl3 hold the Id of the tree node picked at levels 1–3. An empty string means nothing
        /// is picked, and the showL2/showL3/showL4 guards then skip loading.
        /// </summary>
        private string cl1 = "";
        private string cl2 = "";
        private string cl3 = "";
        private string cl4 = "";

        private StackLayout productLine;
        private Label productName;
        private ContentView mainLayout;
        private StackLayout mainPNLayout;

        private AutoCompleteView autoCompleteView;
        private StackLayout detailsLayout;
        private MyListView listView;
        private DigitalAcademyPage digitalAcademyPage;
        private Image productImage;

        private List<Image> badgeImages;
        private StackLayout switchLeftLayout;
        private StackLayout switchRightLayout;
        private MyPickerVisualArrow productDetailCard;
        /// <summary>
        /// Text of the tab currently picked in productDetailCard. showListElement compares it
        /// against the label texts, and OnAppearing reselects it after rebuilding the tab items.
        /// </summary>
        private string selectedCard;
        private StackLayout applicationsLayout;
        private StackLayout header;
        private ScrollView scrollableApp;

        private ActivityIndicator load;
        private ActivityIndicator load0;

        /// <summary>
        /// Starts false, which createMainSwitchLayout sets, while the search layout is shown.
        /// switchClick reads it to pick the branch and then flips it, so it is true exactly while
        /// the tree pickers are on screen.
        /// </summary>
        private bool switchPNA;

        /// <summary>
        /// Static, so every instance shares the label row last loaded for the current language.
        /// </summary>
        public static renrelor.web.ProductPageLabels productPageLabels;
        public static renrelor.web.MenuLabels menuLabels;

        DataTemplate detailCell;
        DataTemplate fileCell;
        DataTemplate daSliderCell;
        DataTemplate schemeSliderCell;

        /// <summary>
        /// Tree lists for levels 1–4. Each picker handler queries its list again on every selection
        /// instead of relying on these cached values.
        /// </summary>
        IEnumerable<renrelor.web.Tree> mainTrees;
        IEnumerable<renrelor.web.Tree> secondTrees;
        IEnumerable<renrelor.web.Tree> thirdTrees;
        IEnumerable<renrelor.web.Tree> fourTrees;

        MyPicker lv1, lv2, lv3;
        MyPickerPN lv4;
        Button goButton;
        private string _badgesPartNumber = "";

        /// <summary>
        /// Static part number of the product currently shown, shared by all instances. An empty
        /// string means no product, and the tab methods then leave the list empty.
        /// </summary>
        public static string partNumber;

        ICommand suggestionCommand;
        ICommand goCommand;

        private Xamarin.Forms.ContentPage _parentPage;
        private bool _registered;
        /// <summary>
        /// True only when the part-number constructor received a non-blank value. It decides
        /// whether the navigation bar with the back button is visible.
        /// </summary>
        private readonly bool _isPartNumberPage;
        /// <summary>
        /// Id of the level-4 node picked in lv4. goButtonAction copies it into partNumber and
        /// _badgesPartNumber.
        /// </summary>
        public string pnInApp = "";
        /// <summary>
        /// The badge image row and its divider. GetBadgesCell creates them, and showBadges rebuilds
        /// the row and replaces the divider.
        /// </summary>
        private StackLayout _imagesStack;
        private BoxView _boxview;

        #endregion Member Variables

        #region Constructors

        /// <summary>
        /// Search-only page: init gets an empty pn, so no product is loaded up front.
        /// </summary>
        public ProductsPage()
        {
            init("");
        }

        /// <summary>
        /// A whitespace-only pn keeps the bar hidden but still reaches showForceProduct, because
        /// init only compares pn with the empty string.
        /// </summary>
        public ProductsPage(string pn)
        {
            _isPartNumberPage = !string.IsNullOrWhiteSpace(pn);
            // Set before init so that GetBadgesCell, which runs inside init, already reads this
            // part number.
            _badgesPartNumber = pn;
            init(pn);
        }

        #endregion Constructors

        #region Initialization

        /// <summary>
        /// Order matters here. The commands and productPageLabels must exist before the pickers and
        /// the autocomplete are built, and load0, productLine, header and listView must exist
        /// before showForceProduct runs at the end.
        /// </summary>
        public void init(string  pn = "")
        {

            // Created first because createAutoCompleteView assigns suggestionCommand and goButton
            // assigns goCommand. If they were created later, both would receive null.
            suggestionCommand = new Command(showProduct);
            goCommand = new Command(goButtonAction);

            // Clears the shared static so a new instance does not start with the product of an
            // earlier one.
            partNumber = "";

            detailCell = new DataTemplate(typeof(ProdDetailCell));
            fileCell = new DataTemplate(typeof(DocumentCell));
            daSliderCell = new DataTemplate(typeof(DASliderCell));
            schemeSliderCell = new DataTemplate(typeof(SchemeSliderCell));


            mainLayout = new ContentView() 
            { 
                VerticalOptions = LayoutOptions.Start, 
                HorizontalOptions = LayoutOptions.FillAndExpand 
            };

            scrollableApp = new ScrollView() 
            { 
                Margin = new Thickness(16, 32, 16, 0), 
                IsVisible = false 
            };

            applicationsLayout = new StackLayout() 
            { 
                VerticalOptions = LayoutOptions.Start 
            };


            // Keeps the last row returned for the language. If none comes back, the static keeps
            // whatever an earlier instance stored.
            foreach (renrelor.web.ProductPageLabels label in HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                productPageLabels = label;
            }

            foreach (renrelor.web.MenuLabels label in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
            {
                menuLabels = label;
            }

            // All four pickers start with the same "select" prompt. OnAppearing resets them to it
            // again.
            string lv1Title = productPageLabels.SelectText;
            string lv2Title = productPageLabels.SelectText;
            string lv3Title = productPageLabels.SelectText;
            string lv4Title = productPageLabels.SelectText;


            lv1 = new MyPicker 
            { 
                Title = lv1Title,
                VerticalOptions = LayoutOptions.Center, 
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = productPageLabels.CancelText
            };

            // Finds the picked node by walking a fresh level-1 query with a counter until it
            // equals SelectedIndex. The query must return nodes in the same order that filled
            // lv1's items, or the wrong Id is stored.
            lv1.SelectedIndexChanged += (sender, args) =>
            {
                // Hides Go and shows the spinner while the next level loads. showL2 or showL3Jump
                // reverses this when it finishes.
                goButton.IsVisible = false;
                load.IsVisible = true;

                mainTrees = HomePage.dataAccess.GetTreeFromLevel(1);

                int count = 0;

                foreach (var tree in mainTrees)
                {
                    if (lv1.SelectedIndex == count)
                    {
                        cl1 = tree.Id;
                        // Picking a new level-1 node clears every deeper selection, so stale Ids
                        // are never sent with the new parent.
                        cl2 = "";
                        cl3 = "";
                        cl4 = "";

                        // A node flagged JumpL3 skips level 2. lv2 stays empty and disabled, and
                        // lv3 is filled straight from cl1.
                        if (tree.JumpL3)
                        {
                            showL3Jump();
                        }
                        else
                        {
                            showL2();
                        }
                    }

                    count++;
                }

            };


            // First fill of lv1. This runs after the handler is attached, but adding items does
            // not change SelectedIndex, so the handler does not fire here.
            mainTrees = HomePage.dataAccess.GetTreeFromLevel(1);

            foreach (var tree in mainTrees)
            {
                lv1.Items.Add(tree.Name);
            }

            applicationsLayout.Children.Add(lv1);

            lv2 = new MyPicker 
            { 
                Title = lv2Title, 
                VerticalOptions = LayoutOptions.Center, 
                Margin = new Thickness(16, 16, 16, 0),
                IsEnabled = false,
                CancelButtonText = productPageLabels.CancelText
            };

            // Same counting lookup as lv1, against level 2. It keeps cl1 and clears the deeper Ids
            // before loading level 3.
            lv2.SelectedIndexChanged += (sender, args) =>
            {
                goButton.IsVisible = false;
                load.IsVisible = true;

                secondTrees = HomePage.dataAccess.GetTreeFromLevel(2);

                int count = 0;

                foreach (var tree in secondTrees)
                {
                    if (lv2.SelectedIndex == count)
                    {
                        cl2 = tree.Id;
                        cl3 = "";
                        cl4 = "";

                        showL3();
                    }

                    count++;
                }
              

            };

            

            // cl1 is still empty during init, so this returns at the guard. That guard matters
            // because goButton and load are not created until further down.
            showL2();

            applicationsLayout.Children.Add(lv2);

            lv3 = new MyPicker 
            { 
                Title = lv3Title, 
                VerticalOptions = LayoutOptions.Center, 
                Margin = new Thickness(16, 16, 16, 0),
                IsEnabled = false,
                CancelButtonText = productPageLabels.CancelText
            };

        // Level-3 pick: stores cl3 and loads level 4. After a JumpL3 branch, cl2 is still empty
        // when showL4 sends it.
        lv3.SelectedIndexChanged += (sender, args) =>
            {

                goButton.IsVisible = false;
                load.IsVisible = true;

                thirdTrees = HomePage.dataAccess.GetTreeFromLevel(3);

                int count = 0;

                foreach (var tree in thirdTrees)
                {
                    if (lv3.SelectedIndex == count)
                    {
                        cl3 = tree.Id;
                        cl4 = "";

                        showL4();
                    }

                    count++;
                }


            };

            // Also returns at once during init, because cl2 is empty.
            showL3();

            applicationsLayout.Children.Add(lv3);

            // Unlike the other pickers, lv4 takes the cancel text through its constructor, along
            // with a new ContentPage whose Content is this view.
            lv4 = new MyPickerPN(new Xamarin.Forms.ContentPage() { Content = this }, productPageLabels.CancelText) 
            { 
                Title = lv4Title,
                VerticalOptions = LayoutOptions.Center, 
                Margin = new Thickness(16, 16, 16, 0),
                IsEnabled = false
                
            };

            // The picked level-4 node's Id becomes pnInApp, the candidate part number.
            // showGoButton then prefetches its details, and Go is enabled only after that fetch
            // succeeds.
            lv4.SelectedIndexChanged += (sender, args) =>
            {
                goButton.IsVisible = false;
                load.IsVisible = true;

                fourTrees = HomePage.dataAccess.GetTreeFromLevel(4);

                int count = 0;

                foreach (var tree in fourTrees)
                {
                    if (lv4.SelectedIndex == count)
                    {
                        pnInApp = tree.Id;

                        showGoButton();
                    }

                    count++;
                }


                return true;
            };



            // Returns at the guard during init, because cl3 is empty.
            showL4();

            applicationsLayout.Children.Add(lv4);


           

             // Created after the picker handlers that use it. Those handlers only run on user
             // picks, when load already exists.
             load = new ActivityIndicator 
            {
                Margin = new Thickness(0, 32, 0, 0),
                IsVisible = false,
                IsRunning = true
            };

             // Starts disabled. showGoButton enables it once the part number's data has been
             // fetched.
             goButton = new MyButton 
            { 
                Margin = new Thickness(0, 32, 0, 0), 
                Text = productPageLabels.GoText, 
                HorizontalOptions = LayoutOptions.Center,
                IsEnabled = false
            };

            goButton.Command= goCommand;

            applicationsLayout.Children.Add(goButton);


            applicationsLayout.Children.Add(load);


            scrollableApp.Content = applicationsLayout;


            // Needs productPageLabels, suggestionCommand and detailCell, all assigned above.
            createPartNumberFrame();

            // The initial mode is the search layout, which matches switchPNA starting false.
            mainLayout.Content = mainPNLayout;

            // Device.OnPlatform takes iOS, Android and Windows values in that order, so only iOS
            // gets 20 units of top padding.
            Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);


            // Stack order is the navigation bar, an empty switch area, then mainLayout, whose
            // Content switchClick swaps.
            StackLayout _baseLayout = new StackLayout();
            _baseLayout.Children.Add(CreateNavigationBar());
            _baseLayout.Children.Add(createMainSwitchLayout());
            _baseLayout.Children.Add(mainLayout);

            Content = _baseLayout;


            // Runs last because showForceProduct touches load0, productLine, header and listView.
            // It is async void, so the constructor returns at its first await.
            if (pn != "") {
                showForceProduct(pn);
            }

        }

        /// <summary>
        /// The back image pops this view's navigation stack when tapped. The title comes from the
        /// PageTitle preference that showProduct writes, so it shows the last product picked
        /// through search.
        /// </summary>
        private Xamarin.Forms.View CreateNavigationBar()
        {
            var imageTap = new TapGestureRecognizer();
            imageTap.Tapped += TapGestureRecognizerOnTapped;
            var backImage = new Image
            {
                Source = "ico_back",
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            backImage.GestureRecognizers.Add(imageTap);

            return new Controls.NavigationBar
            {
                Title = Xamarin.Essentials.Preferences.Get(ApplicationPreferences.PageTitle, string.Empty),
                LeftToolbarItems = { backImage },
                IsVisible = _isPartNumberPage,
            };
        }

        /// <summary>
        /// Pops without awaiting, so the handler returns before the page is gone.
        /// </summary>
        private void TapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Used by the part-number page so that the search box is hidden when a product is forced.
        /// </summary>
        public void hideAutoCompleteView()
        {
            autoCompleteView.IsVisible = false;
        }

        /// <summary>
        /// Resets lv2–lv4 and Go, then awaits the level-2 request for cl1 and reads level 2 back
        /// from dataAccess into lv2. The method is async void, so the lv1 handler that calls it has
        /// already returned when the items arrive.
        /// </summary>
        public async void showL2()
        {
            if (cl1 != null && cl1 != "")
            {
                lv2.Items.Clear();
                lv2.IsEnabled = false;

                lv3.Items.Clear();
                lv3.IsEnabled = false;


                lv4.Items.Clear();
                lv4.clear();
                lv4.IsEnabled = false;

                goButton.IsEnabled = false;


                // Defaults are GB and en. Each property overrides its default only when the key
                // exists, and a value that is not a string becomes null through the as cast.
                renrelor.web.Country c = new renrelor.web.Country() { Code = "GB", Language = "en" };

                if (Application.Current.Properties.ContainsKey("country"))
                {
                    c.Code = Application.Current.Properties["country"] as string;
                }

                if (Application.Current.Properties.ContainsKey("language"))
                {
                    c.Language = Application.Current.Properties["language"] as string;
                }

                // Awaited before reading dataAccess, so the read happens only after this request
                // has completed.
                await request.Request.GetTreeL2(c, cl1, true);


                secondTrees = HomePage.dataAccess.GetTreeFromLevel(2);

                foreach (var tree in secondTrees)
                {
                    lv2.Items.Add(tree.Name);
                }

                // Undoes what the lv1 handler set: lv2 is usable, the spinner is hidden and the Go
                // button shows again, though it stays disabled.
                lv2.IsEnabled = true;
                load.IsVisible = false;
                goButton.IsVisible = true;
            }
        }

        /// <summary>
        /// Same pattern as showL2, one level down. It needs cl2, sends both cl1 and cl2, and leaves
        /// lv2 untouched so the user can go back one level.
        /// </summary>
        public async void showL3()
        {
            if (cl2 != null && cl2 != "")
            {
                lv3.Items.Clear();
                lv3.IsEnabled = false;

                lv4.Items.Clear();
                lv4.clear();
                lv4.IsEnabled = false;

                goButton.IsEnabled = false;


                renrelor.web.Country c = new renrelor.web.Country() { Code = "GB", Language = "en" };

                if (Application.Current.Properties.ContainsKey("country"))
                {
                    c.Code = Application.Current.Properties["country"] as string;
                }

                if (Application.Current.Properties.ContainsKey("language"))
                {
                    c.Language = Application.Current.Properties["language"] as string;
                }



                await request.Request.GetTreeL3(c, cl1, cl2, true);

                thirdTrees = HomePage.dataAccess.GetTreeFromLevel(3);

                foreach (var tree in thirdTrees)
                {
                    lv3.Items.Add(tree.Name);
                }

                lv3.IsEnabled = true;
                load.IsVisible = false;
                goButton.IsVisible = true;
            }
        }

        /// <summary>
        /// Path for JumpL3 nodes: it clears lv2 like showL2 but fills lv3 from cl1 alone. lv2 is
        /// left empty and disabled, and cl2 stays empty.
        /// </summary>
        public async void showL3Jump()
        {
            if (cl1 != null && cl1 != "")
            {
                lv2.Items.Clear();
                lv2.IsEnabled = false;

                lv3.Items.Clear();
                lv3.IsEnabled = false;


                lv4.Items.Clear();
                lv4.clear();
                lv4.IsEnabled = false;

                goButton.IsEnabled = false;


                renrelor.web.Country c = new renrelor.web.Country() { Code = "GB", Language = "en" };

                if (Application.Current.Properties.ContainsKey("country"))
                {
                    c.Code = Application.Current.Properties["country"] as string;
                }

                if (Application.Current.Properties.ContainsKey("language"))
                {
                    c.Language = Application.Current.Properties["language"] as string;
                }



                await request.Request.GetTreeL3Jump(c, cl1, true);

                thirdTrees = HomePage.dataAccess.GetTreeFromLevel(3);

                foreach (var tree in thirdTrees)
                {
                    lv3.Items.Add(tree.Name);
                }

                lv3.IsEnabled = true;
                load.IsVisible = false;
                goButton.IsVisible = true;
            }
        }

        /// <summary>
        /// Needs cl3 and sends all three Ids. The cl2 Id is empty after a jump.
        /// </summary>
        public async void showL4()
        {
            if (cl3 != null && cl3 != "")
            {
                lv4.Items.Clear();
                lv4.clear();
                lv4.IsEnabled = false;

                goButton.IsEnabled = false;



                renrelor.web.Country c = new renrelor.web.Country() { Code = "GB", Language = "en" };

                if (Application.Current.Properties.ContainsKey("country"))
                {
                    c.Code = Application.Current.Properties["country"] as string;
                }

                if (Application.Current.Properties.ContainsKey("language"))
                {
                    c.Language = Application.Current.Properties["language"] as string;
                }


                await request.Request.GetTreeL4(c, cl1, cl2, cl3, true);

                fourTrees = HomePage.dataAccess.GetTreeFromLevel(4);

                foreach (var tree in fourTrees)
                {
                    // Items show both name and Id. For example, a node named Valve with Id V-100
                    // appears as "Valve (V-100)", which lets the user see the part number before
                    // pressing Go.
                    lv4.Items.Add(tree.Name + " (" + tree.Id + ")");
                }

                lv4.IsEnabled = true;
                load.IsVisible = false;
                goButton.IsVisible = true;
            }
        }

        /// <summary>
        /// Fetches the detail and academy data for pnInApp up front, so Go can open the product at
        /// once. On failure Go stays disabled and an alert is shown.
        /// </summary>
        public async void showGoButton()
        {

            renrelor.web.Country c = new renrelor.web.Country() { Code = "GB", Language = "en" };

            if (Application.Current.Properties.ContainsKey("country"))
            {
                c.Code = Application.Current.Properties["country"] as string;
            }

            if (Application.Current.Properties.ContainsKey("language"))
            {
                c.Language = Application.Current.Properties["language"] as string;
            }

            try
            {
                await getProductDetailAndDA(c, pnInApp);

                // Enabled only after both awaits inside getProductDetailAndDA have completed.
                goButton.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Connection error",
                "It is not possible get this content offline.\nCheck your connection and retry.", "Ok");
            }

            // Runs on success and on failure alike, so the spinner never stays on.
            load.IsVisible = false;
            goButton.IsVisible = true;
        }

        /// <summary>
        /// Opens the product passed to the part-number constructor. It fetches the data, shows the
        /// header and list, sets the name and image, and then builds tabs that offer only sections
        /// with content.
        /// </summary>
        public async void showForceProduct(string pn)
        {
            // The search box is hidden, so the part-number page shows only this one product.
            hideAutoCompleteView();
            load0.IsVisible = true;

            renrelor.web.Country c = new renrelor.web.Country() { Code = "GB", Language = "en" };

            if (Application.Current.Properties.ContainsKey("country"))
            {
                c.Code = Application.Current.Properties["country"] as string;
            }

            if (Application.Current.Properties.ContainsKey("language"))
            {
                c.Language = Application.Current.Properties["language"] as string;
            }

            try
            {
                await getProductDetailAndDA(c, pn);

                load0.IsVisible = false;
                productLine.IsVisible = false;
                header.IsVisible = true;
                listView.IsVisible = true;

                // Set after the fetch and before the tabs are built, because
                // initProductDetailsTabsForApplication and the tab methods read the static.
                partNumber = pn;

                IEnumerable<renrelor.web.MainDetails> mainDetails = HomePage.dataAccess.GetMainDetails(pn);

                renrelor.web.MainDetails mainDetail = null;
                // Keeps the last row. mainDetail stays null when no row exists, and the image is
                // then cleared.
                foreach (var detail in mainDetails)
                {
                    mainDetail = detail;
                }

                if (mainDetail != null)
                {
                    productName.Text = mainDetail.Product_name;

                    // A null or empty URL clears the image. A malformed URL makes the Uri
                    // constructor throw, and that lands in the catch below.
                    if (mainDetail.ImageUrl != null && mainDetail.ImageUrl.Length > 0)
                    {
                        productImage.Source = ImageSource.FromUri(new Uri(mainDetail.ImageUrl));
                    }
                    else
                    {
                        productImage.Source = null;
                    }
                }
                else
                {
                    productImage.Source = null;
                }

                // Tabs are rebuilt first so that showListElement sees Specifications selected.
                initProductDetailsTabsForApplication();
                showListElement();
            }
            catch (Exception ex)
            {
                load0.IsVisible = false;
                productLine.IsVisible = false;
                header.IsVisible = false;
                listView.IsVisible = false;
                // partNumber is still set on failure, so the logging below and later tab switches
                // refer to the requested part.
                partNumber = pn;

                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Connection error",
                    "It is not possible get this content offline.\nCheck your connection and retry.", "Ok");
            }



            // Resets the autocomplete after both success and failure.
            clear();

            // Logs the part number whether or not the fetch succeeded.
            Preferences.Helper.LogContent("partnumber", partNumber);
        }

        /// <summary>
        /// Runs when a suggestion is chosen; the selected item must be an renrelor.web.Product, and the
        /// cast throws if it is anything else.
        /// </summary>
        public async void showProduct()
        {
            // Turns on the spinner above the product line while the fetch runs. Both the success
            // path and the catch hide it again.
            load0.IsVisible = true;

            renrelor.web.Country c = new renrelor.web.Country() { Code = "GB", Language = "en" };

            if (Application.Current.Properties.ContainsKey("country"))
            {
                c.Code = Application.Current.Properties["country"] as string;
            }

            if (Application.Current.Properties.ContainsKey("language"))
            {
                c.Language = Application.Current.Properties["language"] as string;
            }

            try
            {
                // Uses the selected suggestion's PartNumber. The same cast is repeated below to
                // read its name and number again.
                await getProductDetailAndDA(c, ((renrelor.web.Product)autoCompleteView.SelectedItem).PartNumber);

                load0.IsVisible = false;
                // Puts the search box back to Start, undoing the FillAndExpand that TextChanged
                // set while the user typed.
                autoCompleteView.VerticalOptions = LayoutOptions.Start;
                productLine.IsVisible = false;
                header.IsVisible = true;
                listView.IsVisible = true;

                productName.Text = ((renrelor.web.Product)autoCompleteView.SelectedItem).Name;
                // Saves the name as PageTitle, which CreateNavigationBar reads when a later
                // instance is built. The message then announces that a product was opened.
                Xamarin.Essentials.Preferences.Set(ApplicationPreferences.PageTitle,
                                                   ((renrelor.web.Product)autoCompleteView.SelectedItem).Name);
                MessagingCenter.Send(new utils.TitleHelper(),
                                     "ApplicationsProductPage",
                                     true);


                partNumber = ((renrelor.web.Product)autoCompleteView.SelectedItem).PartNumber;
                // Also stored here so that showBadges and OnAppearing use this product instead of
                // an earlier one.
                _badgesPartNumber = ((renrelor.web.Product)autoCompleteView.SelectedItem).PartNumber;

                IEnumerable<renrelor.web.MainDetails> mainDetails = HomePage.dataAccess.GetMainDetails(((renrelor.web.Product)autoCompleteView.SelectedItem).PartNumber);

                // As in showForceProduct, the last MainDetails row wins.
                renrelor.web.MainDetails mainDetail = null;
                foreach (var detail in mainDetails)
                {
                    mainDetail = detail;
                }

                if (mainDetail != null)
                {
                    if (mainDetail.ImageUrl != null && mainDetail.ImageUrl.Length > 0)
                    {
                        productImage.Source = ImageSource.FromUri(new Uri(mainDetail.ImageUrl));
                    }
                    else
                    {
                        productImage.Source = null;
                    }
                }
                else
                {
                    productImage.Source = null;
                }

                // The tabs are rebuilt with Specifications selected; the count checks in
                // reInitproductDetailCardItems mean only tabs that have content for this part
                // number are offered.
                reInitproductDetailCardItems(productPageLabels.SpecSwitchText);
                showListElement();
            }
            catch (Exception ex)
            {
                // On failure partNumber is not updated, so the logging below records whatever
                // value it already had.
                load0.IsVisible = false;
                autoCompleteView.VerticalOptions = LayoutOptions.Start;
                productLine.IsVisible = false;
                header.IsVisible = false;
                listView.IsVisible = false;

                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Connection error",
                    "It is not possible get this content offline.\nCheck your connection and retry.", "Ok");

            }



            // Clears the search text and selection after either path.
            clear();

            Preferences.Helper.LogContent("partnumber", partNumber);
        }



        /// <summary>
        /// Both switch entry points toggle the same way. The mode that results depends only on
        /// switchPNA.
        /// </summary>
        public void switchLClick()
        {

            switchClick(0);
        }

        public void switchRClick()
        {
            switchClick(1);
        }


        /// <summary>
        /// Swaps mainLayout between the search layout and the tree pickers, using switchPNA to pick
        /// the branch, and then flips switchPNA.
        /// </summary>
        public void switchClick(int x)
        {
            if (digitalAcademyPage != null)
                detailsLayout.Children.Remove(digitalAcademyPage.Content);

            

            // The tree is on screen, so this returns to search and, if partNumber is set, rebuilds
            // the product view from local data without any request.
            if (switchPNA)
            {
                autoCompleteView.IsVisible = true;
                scrollableApp.IsVisible = false;
                
                if (partNumber != null && partNumber != "")
                {
                    productLine.IsVisible = false;

                    // Every match is applied in turn, so the last product returned decides the
                    // name, the search text and the selected item.
                    foreach (var product in HomePage.dataAccess.GetFilteredProducts(partNumber))
                    {
                        productName.Text = product.Name;
                        autoCompleteView.SearchText = product.PartNumber;
                        autoCompleteView.SelectedItem = product;
                    }

                    header.IsVisible = true;
                    listView.IsVisible = true;
                    // Fills the list for the current tab before the image is set.
                    showListElement();


                    IEnumerable<renrelor.web.MainDetails> mainDetails = HomePage.dataAccess.GetMainDetails(partNumber);

                    renrelor.web.MainDetails mainDetail = null;
                    foreach (var detail in mainDetails)
                    {
                        mainDetail = detail;
                    }

                    if (mainDetail != null)
                    {
                        if (mainDetail.ImageUrl != null && mainDetail.ImageUrl.Length > 0)
                        {
                            productImage.Source = ImageSource.FromUri(new Uri(mainDetail.ImageUrl));
                        }
                        else
                        {
                            productImage.Source = null;
                        }
                    }
                    else
                    {
                        productImage.Source = null;
                    }

                    // showListElement has already run above; this second call comes after
                    // the image is set.
                    showListElement();
                }

                

                mainLayout.Content = mainPNLayout;

            }
            else if (!switchPNA)
            {
                // The tree is on screen from here on. Clearing ItemsSource leaves the hidden list
                // empty.
                autoCompleteView.IsVisible = false;
                productLine.IsVisible = false;
                header.IsVisible = false;
                listView.ItemsSource = null;
                scrollableApp.IsVisible = true;

                mainLayout.Content = scrollableApp;
            }

            // Flipped after the branch has run, so the next call takes the other branch.
            switchPNA = !switchPNA;
        }

        #endregion Initialization

        #region Partnumber designation

        /// <summary>
        /// Rebuilds the badge row from _badgesPartNumber and adds a new divider. The divider is
        /// #eeeeee when there are badges and transparent when there are none, so with zero badges
        /// the header gets an invisible two-unit line.
        /// </summary>
        public void showBadges()
        {
            _imagesStack.Children.Clear();

            var badges = HomePage.dataAccess.GetBadgesFromPN(_badgesPartNumber).ToList();
            foreach (var badge in badges)
            {
                _imagesStack.Children.Add(new Image
                {
                    Source = badge.Image,
                    HeightRequest = 45,
                    WidthRequest = 100,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                });
            }

            _imagesStack.Padding = new Thickness(15, 0);

            // For example, three badges give a grey divider, and none gives a transparent one.
            var color = badges.Count > 0
                ? Color.FromHex("#eeeeee")
                : Color.Transparent;

            // Remove before add keeps a single image row and divider in the header.
            header.Children.Remove(_boxview);
            header.Children.Remove(_imagesStack);
            header.Children.Add(_imagesStack);

            _boxview = new BoxView
            {
                HeightRequest = 2,
                Background = color,
                Margin = new Thickness(15, 0)
            };
            header.Children.Add(_boxview);
        }

        /// <summary>
        /// Removing a child that is not in the header does nothing, so this is harmless when no
        /// badges are shown.
        /// </summary>
        public void hideBadges()
        {
            header.Children.Remove(_boxview);
            header.Children.Remove(_imagesStack);
        }

        /// <summary>
        /// Specifications is the only tab that shows badges. The other tabs call hideBadges.
        /// </summary>
        public void showProductSpecification()
        {
            // Every tab turns Alternate off, even though createListView starts it on.
            listView.Alternate = false;
            listView.ItemsSource = null;
            if (partNumber != null && partNumber != "")
            {
                showBadges();                

                IEnumerable<renrelor.web.FeatureDetails> featureDetails = HomePage.dataAccess.GetFeatureDetailsFromPN(partNumber);

                // A non-null but empty result still sets the source, which gives an empty list
                // under the header.
                if (featureDetails != null)
                {
                    listView.ItemsSource = featureDetails;
                    listView.ItemTemplate = detailCell;
                }
            }
        }

        /// <summary>
        /// Documents also set a white background and hide separators. No other tab restores these,
        /// so they persist after switching tabs.
        /// </summary>
        public void showDocuments()
        {
            listView.ItemsSource = null;
            listView.Alternate = false;
            if (partNumber != null && partNumber != "")
            {
                hideBadges();
                IEnumerable<renrelor.web.Document> documents = HomePage.dataAccess.GetDocumentsFromPN(partNumber);

                if (documents != null)
                {
                    listView.ItemsSource = documents;
                    listView.ItemTemplate = fileCell;
                    listView.BackgroundColor = Color.FromHex("#ffffff");
                    listView.SeparatorVisibility = SeparatorVisibility.None;
                    listView.SeparatorColor = Color.White;
                }


            }
        }

        /// <summary>
        /// The whole preview sequence is wrapped as the single item of a list. daSliderCell
        /// therefore renders one row that holds every preview.
        /// </summary>
        public void showAcademy()
        {
            listView.ItemsSource = null;
            listView.Alternate = false;
            if (partNumber != null && partNumber != "")
            {
                hideBadges();
                IEnumerable<renrelor.web.DigitalAcademyPreview> digitalAcademyPreview = HomePage.dataAccess.GetDigitalAcademyPreviewForPn(partNumber);

                if (digitalAcademyPreview != null)
                {
                    // A non-generic IList is used so the sequence itself is added as one element
                    // instead of being expanded.
                    IList _list = new List<IEnumerable<renrelor.web.DigitalAcademyPreview>>();
                    _list.Add(digitalAcademyPreview);
                    listView.ItemsSource = _list;
                    listView.ItemTemplate = daSliderCell;
                }


            }
        }

        /// <summary>
        /// Same single-row wrapping as showAcademy, but with schemeSliderCell.
        /// </summary>
        public void showScheme()
        {
            listView.ItemsSource = null;
            listView.Alternate = false;
            if (partNumber != null && partNumber != "")
            {
                hideBadges();
                IEnumerable <renrelor.web.Scheme> schemes = HomePage.dataAccess.GetSchemesFromPN(partNumber);

                if (schemes != null)
                {
                    IList _list = new List<IEnumerable<renrelor.web.Scheme>>();
                    _list.Add(schemes);
                    listView.ItemsSource = _list;
                    listView.ItemTemplate = schemeSliderCell;
                }
            }
        }

        /// <summary>
        /// Runs when the hosting page appears. It restores this instance's part number, reloads the
        /// labels for the possibly changed language, rebuilds the tabs and resets all four pickers
        /// to a fresh level 1.
        /// </summary>
        public virtual void OnAppearing()
        {
            // partNumber is static and another instance may have changed it, so this instance's
            // own value is put back.
            if (!string.IsNullOrEmpty(_badgesPartNumber))
            {
                partNumber = _badgesPartNumber;
            }

            // With no product, the product line, header and list are all hidden.
            if (string.IsNullOrEmpty(partNumber))
            {
                productLine.IsVisible = false;
                header.IsVisible = false;
                listView.IsVisible = false;
            }


            IEnumerable<renrelor.web.ProductPageLabels> _productPageLabels = HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string);

            if (productPageLabels != null)
            {
                foreach (renrelor.web.ProductPageLabels label in _productPageLabels)
                {
                    productPageLabels = label;
                }
            }

           

            if (productPageLabels != null)
            {
                lv1.Title = productPageLabels.SelectText;
                lv2.Title = productPageLabels.SelectText;
                lv3.Title = productPageLabels.SelectText;
                lv4.Title = productPageLabels.SelectText;

                if (!string.IsNullOrEmpty(productName.Text))
                {
                    // Sends the product name so the tab title can follow it.
                    MessagingCenter.Send(new utils.TitleHelper(), "PartNumberTabTitle", productName.Text);
                }

                // Rebuilds the tabs for the restored partNumber and tries to keep the tab that was
                // selected before.
                reInitproductDetailCardItems(selectedCard);

                goButton.Text = productPageLabels.GoText;
                autoCompleteView.Placeholder = productPageLabels.EnterText;
            }

            // The pickers lose their items and selections here, but cl1–cl3 and pnInApp keep their
            // values.
            if (lv1 != null)
            {
                lv1.Items.Clear();

                lv2.Items.Clear();
                lv2.IsEnabled = false;

                lv3.Items.Clear();
                lv3.IsEnabled = false;

                lv4.Items.Clear();
                lv4.clear();
                lv4.IsEnabled = false;

                goButton.IsEnabled = false;

                mainTrees = HomePage.dataAccess.GetTreeFromLevel(1);

                foreach (var tree in mainTrees)
                {
                    lv1.Items.Add(tree.Name);
                }
            }

           

            // Resets both spinners and shows Go, so an interrupted load does not leave a spinner
            // running.
            load.IsVisible = false;
            load0.IsVisible = false;
            goButton.IsVisible = true;
        }

        /// <summary>
        /// An empty hook that the Disappearing adapter calls. Subclasses can override it.
        /// </summary>
        protected virtual void OnDisappearing()
        {
        }


        #endregion Partnumber designation

        #region Content printing
        public static void hideProductContent()
        {
        }

        /// <summary>
        /// The details were already fetched by showGoButton. This sets the part number and switches
        /// from the tree view to the search layout, where switchClick builds the product view from
        /// local data.
        /// </summary>
        public void goButtonAction() 
        {

            partNumber = pnInApp;
            _badgesPartNumber = pnInApp;

            switchLClick();

        }
        #endregion Content printing



        /// <summary>
        /// Also resets switchPNA to false, which matches the search layout that init shows first.
        /// The returned layout is empty.
        /// </summary>
        private RelativeLayout createMainSwitchLayout()
        {
            switchPNA = false;

            return new RelativeLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        /// <summary>
        /// The search box goes above the details stack, which holds the spinner, product line and
        /// list.
        /// </summary>
        private void createPartNumberFrame()
        {
            mainPNLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            createAutoCompleteView();
            
            mainPNLayout.Children.Add(autoCompleteView);

            createDetails();
            mainPNLayout.Children.Add(detailsLayout);
        }

        /// <summary>
        /// Suggestions are the full product list, and each row binds FullName. Picking a row runs
        /// suggestionCommand, which is showProduct, and that command must already exist when this
        /// runs.
        /// </summary>
        private void createAutoCompleteView()
        {
            string entryText = productPageLabels.EnterText;

            autoCompleteView = new AutoCompleteView
            {
                Placeholder = entryText,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(16, 0, 16, 0),
                Suggestions = HomePage.dataAccess.GetAllProducts(),
                SelectedCommand = suggestionCommand,
                ShowSearchButton = false,
                BackgroundColor = Color.FromHex("#eeeeee"),
                SearchBorderColor = Color.FromHex("#ef6c0e"),
                TextBackgroundColor = Color.FromHex("#eeeeee"),
                SuggestionItemDataTemplate = new DataTemplate(() =>
                {
                    StackLayout item = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Spacing = 0
                    };

                    Label label = new Label
                    {
                        Margin = new Thickness(16, 16, 16, 16),
                        TextColor = Color.FromHex("#ef6c0e"),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                        FontFamily = "Raleway - Regular.ttf",
                    };

                    item.Children.Add(label);

                    BoxView separator = new BoxView
                    {
                        HeightRequest = 1,
                        Color = Color.FromHex("#ef6c0e"),
                    };

                    item.Children.Add(separator);

                    // Set up data bindings.
                    label.SetBinding(Label.TextProperty, "FullName");

                    return new ViewCell { View = item };
                })
           };

            // Any change to the text hides the current product and clears partNumber. The tab
            // methods and switchClick then show no product until a new one is picked.
            autoCompleteView.TextChanged += (s, e) =>
            {
                autoCompleteView.VerticalOptions = LayoutOptions.FillAndExpand;

                productLine.IsVisible = false;
                listView.IsVisible = false;
                autoCompleteView.VerticalOptions = LayoutOptions.FillAndExpand;
                partNumber = "";
            };
        }

        /// <summary>
        /// load0 comes first, so the spinner sits above the product line and the list.
        /// </summary>
        private void createDetails()
        {
            detailsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            load0 = new ActivityIndicator
            {
                Margin = new Thickness(0, 32, 0, 0),
                IsVisible = false,
                IsRunning = true
            };

            detailsLayout.Children.Add(load0);

            createPartNumberTitle();

            detailsLayout.Children.Add(productLine);

            createListView();
            detailsLayout.Children.Add(listView);
        }

        /// <summary>
        /// Builds _imagesStack from the badges for _badgesPartNumber. With at least one badge it
        /// returns the row wrapped with a grey divider. With none it returns the thin transparent
        /// _boxview as a placeholder.
        /// </summary>
        private Xamarin.Forms.View GetBadgesCell()
        {
            var badges = HomePage.dataAccess.GetBadgesFromPN(_badgesPartNumber).ToList();

            _boxview = new BoxView()
            {
                HeightRequest = 1,
                Background = Color.Transparent
            };

            _imagesStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 15,
                Padding = new Thickness(0, 0),
            };

            foreach (var badge in badges)
            {
                _imagesStack.Children.Add(new Image
                {
                    Source = badge.Image,
                    HeightRequest = 45,
                    WidthRequest = 100,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                });
            }

            var l_boxview = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.FromHex("#eeeeee"),
                Margin = new Thickness(0),
            };

          if (badges.Count>0)
            {
                return new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 0,
                    Spacing = 0,
                    Margin = new Thickness(20, 0),
                    Padding = new Thickness(4),

                    Children =
                    {
                        _imagesStack,
                        l_boxview
                    }
                };
            }

            return _boxview;
        }

        /// <summary>
        /// An orange bar with the centered white product name. It starts hidden.
        /// </summary>
        private void createPartNumberTitle()
        {
            productName = new MyLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#ffffff"),
                VerticalOptions = LayoutOptions.Start
            };

            productLine = new StackLayout
            {
                BackgroundColor = Color.FromHex("#ef6c0e"),
                Padding = new Thickness(16, 16, 16, 16),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Children =
                {
                    productName
                }
            };
        }

        /// <summary>
        /// The header holds the product image, the tab picker and the badges. It is the ListView's
        /// Header, so it scrolls together with the rows.
        /// </summary>
        private void createListView()
        {
            header = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            productImage = new Image
            {
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 120,
                Margin = new Thickness(16, 0, 16, 0),
            };

            header.Children.Add(productImage);

            productDetailCard = new MyPickerVisualArrow
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = productPageLabels.CancelText
            };

            // Only Specifications and Documents are offered at first. reInitproductDetailCardItems
            // and initProductDetailsTabsForApplication replace them per product.
            productDetailCard.Items.Add(productPageLabels.SpecSwitchText);
            productDetailCard.Items.Add(productPageLabels.DocSwitchText);

            selectedCard = productPageLabels.SpecSwitchText;

            productDetailCard.SelectedItem = selectedCard;

            // Every tab change refills the list through showListElement.
            productDetailCard.SelectedIndexChanged +=
                    (sender, args) =>
                    {
                        showListElement();


                    };

            header.Children.Add(productDetailCard);

            // Reads _badgesPartNumber, which the part-number constructor has already set at this
            // point.
            header.Children.Add(GetBadgesCell());


            listView = new MyListView
            {
                HasUnevenRows = true,
                SeparatorColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = detailCell,
                Header = header,
                Alternate = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                IsVisible = false,
                SelectionMode = ListViewSelectionMode.None
            };
        }

        /// <summary>
        /// Resets the autocomplete's text, search text and selected item.
        /// </summary>
        private void clear()
        {
            autoCompleteView.SearchText = "";
            autoCompleteView.Text = "";
            autoCompleteView.SelectedItem = "";
        }

        /// <summary>
        /// Awaits the product details first and then the academy list, one after the other. Any
        /// failure reaches the callers, which show the connection alert.
        /// </summary>
        private async Task getProductDetailAndDA(renrelor.web.Country c, string partNumber)
        {
            try
            {
                await request.Request.SaveProductDetailsAsync(c, partNumber, true);

                await request.Request.GetDigitalAcademyListForPn(c, partNumber, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void showAlert()
        {
        }

        /// <summary>
        /// Maps the picked tab's text to the matching show method. Nothing happens at index -1.
        /// Each check is a separate if, so if two labels had the same text, both methods would run
        /// and the later one would decide the list.
        /// </summary>
        private void showListElement()
        {
            if (productDetailCard.SelectedIndex != -1)
            {
                selectedCard = productDetailCard.Items[productDetailCard.SelectedIndex];

                if (selectedCard == productPageLabels.SpecSwitchText)
                {
                    showProductSpecification();
                }

                if (selectedCard == productPageLabels.DocSwitchText)
                {
                    showDocuments();
                }

                if (selectedCard == menuLabels.DgtText)
                {
                    showAcademy();
                }

                if (selectedCard == productPageLabels.SchemeText)
                {
                    showScheme();
                }
            }
        }

        /// <summary>
        /// When the renderer is attached, this finds the nearest ContentPage ancestor and
        /// subscribes to its Appearing and Disappearing events. When the renderer is removed, it
        /// unsubscribes.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                if (DependencyService.Get<IRendererResolver>().HasRenderer(this))
                {
                    // Unregisters first, so a new parent page never leaves handlers behind on the
                    // old one.
                    Unregister();

                    Element current = Parent;
                    // Climbs until it reaches a ContentPage or an element with no parent. The
                    // check below ignores a root that is not a page.
                    while (current?.Parent != null && !(current is Xamarin.Forms.ContentPage))
                        current = current.Parent;

                    if (current is Xamarin.Forms.ContentPage page)
                    {
                        _parentPage = page;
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
        /// The _registered flag keeps each event subscribed at most once.
        /// </summary>
        private void Register()
        {
            if (_parentPage == null || _registered)
                return;

            _parentPage.Appearing += OnAppearing;
            _parentPage.Disappearing += OnDisappearing;

            _registered = true;
        }

        /// <summary>
        /// Also clears _parentPage, so a later Register needs the renderer logic to find the page
        /// again.
        /// </summary>
        private void Unregister()
        {
            if (_parentPage == null || !_registered)
                return;

            _parentPage.Appearing -= OnAppearing;
            _parentPage.Disappearing -= OnDisappearing;

            _registered = false;
            _parentPage = null;
        }

        /// <summary>
        /// These adapters turn the page events into calls to the parameterless virtual hooks.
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
        /// Specifications is always first. Documents, academy and schemes are added only when they
        /// have at least one entry for partNumber, and then the given tab is reselected. For
        /// example, a part with documents and schemes but no academy previews gets Specifications,
        /// Documents and Schemes.
        /// </summary>
        private void reInitproductDetailCardItems(string selectedItem)
        {
            productDetailCard.Items.Clear();

            productDetailCard.Items.Add(productPageLabels.SpecSwitchText);

            IEnumerable<renrelor.web.Document> documents = HomePage.dataAccess.GetDocumentsFromPN(partNumber);

            // Count() runs the whole query just to check for content, and the tab method queries
            // it again when the tab is shown.
            if (documents != null && documents.Count() > 0)
            {
                productDetailCard.Items.Add(productPageLabels.DocSwitchText);
            }

            IEnumerable<renrelor.web.DigitalAcademyPreview> digitalAcademyPreview = HomePage.dataAccess.GetDigitalAcademyPreviewForPn(partNumber);

            if (digitalAcademyPreview != null && digitalAcademyPreview.Count() > 0)
            {
                productDetailCard.Items.Add(menuLabels.DgtText);
            }

            IEnumerable <renrelor.web.Scheme> schemes = HomePage.dataAccess.GetSchemesFromPN(partNumber);

            if (schemes != null && schemes.Count() > 0)
            {
                productDetailCard.Items.Add(productPageLabels.SchemeText);
            }

            productDetailCard.SelectedItem = selectedItem;
        }

        /// <summary>
        /// Builds the same tabs as reInitproductDetailCardItems but always selects Specifications.
        /// showForceProduct uses it for a product that was just loaded.
        /// </summary>
        private void initProductDetailsTabsForApplication()
        {
            productDetailCard.Items.Clear();

            productDetailCard.Items.Add(productPageLabels.SpecSwitchText);

            IEnumerable<renrelor.web.Document> documents = HomePage.dataAccess.GetDocumentsFromPN(partNumber);

            if (documents != null && documents.Count() > 0)
            {
                productDetailCard.Items.Add(productPageLabels.DocSwitchText);
            }

            IEnumerable<renrelor.web.DigitalAcademyPreview> digitalAcademyPreview = HomePage.dataAccess.GetDigitalAcademyPreviewForPn(partNumber);

            if (digitalAcademyPreview != null && digitalAcademyPreview.Count() > 0)
            {
                productDetailCard.Items.Add(menuLabels.DgtText);
            }

            IEnumerable<renrelor.web.Scheme> schemes = HomePage.dataAccess.GetSchemesFromPN(partNumber);

            if (schemes != null && schemes.Count() > 0)
            {
                productDetailCard.Items.Add(productPageLabels.SchemeText);
            }


            productDetailCard.SelectedItem = productPageLabels.SpecSwitchText;
        }
    }
}
