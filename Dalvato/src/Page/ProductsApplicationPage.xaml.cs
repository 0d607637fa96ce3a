/*
 * Builds a product browser with two modes that share static product state: a part-number search
 * driven by an autocomplete list, and an application tree of four cascading pickers that narrow
 * down to a part number. A choice at each tree level stores that level's Id and clears the deeper
 * levels. It then asks the request layer for the next level and fills the next picker from
 * HomePage.dataAccess. Picking a level-4 entry downloads that part's details and academy data, and
 * Go copies its Id into partNumber and flips to the part-number view. That view shows name, image
 * and a list chosen by a card picker: specification, documents, academy or schemes. switchClick
 * toggles the two modes, and the view hooks its nearest ContentPage's Appearing event to reload
 * labels and reset the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.DownloadManager.Abstractions;
using Plugin.DownloadManager;
using XLabs.Forms.Controls;
using Dalvato.renrelor.web;

namespace Dalvato.Page
{
    /// <summary>
    /// A ContentView rather than a page, so it finds its host ContentPage at runtime (see
    /// OnPropertyChanged) to receive appearing callbacks.
    /// </summary>
    public class ProductsApplicationPage : ContentView
    {
        private StackLayout productLine;
        private Label productName;
        /// <summary>
        /// Holder whose Content is swapped by switchClick between mainPNLayout (part-number view)
        /// and scrollableApp (tree view).
        /// </summary>
        private ContentView mainLayout;
        private StackLayout mainPNLayout;
        private AutoCompleteView autoCompleteView;
        private StackLayout detailsLayout;
        private View.MyListView listView;
        private DigitalAcademyPage digitalAcademyPage;
        private Image productImage;
        private StackLayout switchLeftLayout;
        private StackLayout switchRightLayout;
        private View.MyPickerVisualArrow productDetailCard;
        /// <summary>
        /// Label text of the entry last chosen in productDetailCard; OnAppearing passes it back in
        /// after rebuilding the card's items.
        /// </summary>
        private string selectedCard;
        private StackLayout applicationsLayout;
        private StackLayout header;
        private ScrollView scrollableApp;
        private ActivityIndicator load;
        private ActivityIndicator load0;
        /// <summary>
        /// True while the tree view is on screen and false while the part-number view is;
        /// switchClick reads it to pick the direction of the flip and then inverts it.
        /// </summary>
        private bool switchPNA;
        private DataTemplate detailCell;
        private DataTemplate fileCell;
        private DataTemplate daSliderCell;
        private DataTemplate schemeSliderCell;
        /// <summary>
        /// Latest GetTreeFromLevel results for levels 1 to 4; the selection handlers re-read them
        /// so that a picker index can be mapped back to a Tree.
        /// </summary>
        private IEnumerable<Tree> mainTrees;
        private IEnumerable<Tree> secondTrees;
        private IEnumerable<Tree> thirdTrees;
        private IEnumerable<Tree> fourTrees;
        private View.MyPicker lv1;
        private View.MyPicker lv2;
        private View.MyPicker lv3;
        private View.MyPickerPN lv4;
        private Button goButton;
        /// <summary>
        /// Static, so every instance shares the last loaded labels and the current part number.
        /// </summary>
        public static ProductPageLabels productPageLabels;
        public static MenuLabels menuLabels;
        /// <summary>
        /// Part number whose details the list shows; an empty string means no product, and the
        /// show* list methods then leave the list empty. init resets it for each new instance.
        /// </summary>
        public static string partNumber;
        private ICommand suggestionCommand;
        private ICommand goCommand;
        private ContentPage _parentPage;
        /// <summary>
        /// Keeps Register from subscribing twice to the parent page's events, which would run
        /// OnAppearing twice per appearance.
        /// </summary>
        private bool _registered;
        /// <summary>
        /// Ids chosen at tree levels 1 to 3 (cl4 is only ever reset); an empty string marks a level
        /// with no choice, and the guards in the showL* methods test for it.
        /// </summary>
        private string cl1 = "";
        private string cl2 = "";
        private string cl3 = "";
        private string cl4 = "";
        /// <summary>
        /// Id of the chosen level-4 entry, which is the part number picked in the tree;
        /// goButtonAction copies it into partNumber.
        /// </summary>
        public string pnInApp = "";

        /// <summary>
        /// switchRClick runs while switchPNA is still false from createMainSwitchLayout, so the
        /// view opens on the tree pickers and switchPNA becomes true.
        /// </summary>
        public ProductsApplicationPage()
        {
            init();
            switchRClick();
        }

        public ProductsApplicationPage(string pn)
        {
            init(pn);
            // A given part number stays on the part-number view, where init shows it.
            if (pn == "") switchRClick();
        }

        /// <summary>
        /// Builds every control in a fixed order: pickers, then load and goButton, then the
        /// part-number frame, and finally Content. The picker handlers refer to load and goButton,
        /// which works only because handlers fire after init has returned. A non-empty pn loads
        /// that product at once.
        /// </summary>
        public void init(string pn = "")
        {
            suggestionCommand = new Command(showProduct);
            goCommand = new Command(goButtonAction);
            partNumber = "";

            detailCell = new DataTemplate(typeof(Dalvato.View.ProdDetailCell));
            fileCell = new DataTemplate(typeof(Dalvato.View.DocumentCell));
            daSliderCell = new DataTemplate(typeof(Dalvato.View.DASliderCell));
            schemeSliderCell = new DataTemplate(typeof(Dalvato.View.SchemeSliderCell));

            mainLayout = new ContentView { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };
            scrollableApp = new ScrollView
            {
                Margin = new Thickness(16, 32, 16, 0),
                IsVisible = false
            };

            applicationsLayout = new StackLayout { VerticalOptions = LayoutOptions.Start };
            // Keeps the last label record returned for the current language. The "language"
            // property must already be set, and at least one record must exist unless an earlier
            // instance has already filled the static.
            foreach (ProductPageLabels pPL in HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                productPageLabels = pPL;
            }
            // In this view menuLabels is read only for DgtText, the label of the academy card.
            foreach (MenuLabels menuLabel in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
            {
                menuLabels = menuLabel;
            }

            string select_level1 = productPageLabels.SelectText;
            string select_level2 = productPageLabels.SelectText;
            string select_level3 = productPageLabels.SelectText;
            string select_level4 = productPageLabels.SelectText;

            lv1 = new View.MyPicker { Title = select_level1, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(16, 16, 16, 0), CancelButtonText = productPageLabels.CancelText};
            // Maps the picker index back to a Tree by walking a fresh level-1 query in order, so
            // the store must return entries in the order they were added to lv1. For SelectedIndex
            // 2, the third Tree's Id becomes cl1. If nothing matches, the spinner stays on and Go
            // stays hidden.
            lv1.SelectedIndexChanged += (sender, args) =>
            {
                goButton.IsVisible = false;
                load.IsVisible = true;
                mainTrees = HomePage.dataAccess.GetTreeFromLevel(1);
                int index = 0;
                foreach (Tree mainTree in mainTrees)
                {
                    if (lv1.SelectedIndex == index)
                    {
                        cl1 = mainTree.Id;
                        cl2 = "";
                        cl3 = "";
                        cl4 = "";
                        // A level-1 entry flagged JumpL3 skips level 2: lv2 is left empty and
                        // disabled, and lv3 is filled straight from cl1.
                        if (mainTree.JumpL3)
                            showL3Jump();
                        else
                            showL2();
                    }
                    index++;
                }
            };
            mainTrees = HomePage.dataAccess.GetTreeFromLevel(1);
            foreach (Tree mTree in mainTrees)
            {
                lv1.Items.Add(mTree.Name);
            }

            applicationsLayout.Children.Add(lv1);

            lv2 = new View.MyPicker { Title = select_level2, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(16, 16, 16, 0), IsEnabled = false, CancelButtonText = productPageLabels.CancelText };
            lv2.SelectedIndexChanged += (sender, args) =>
            {
                goButton.IsVisible = false;
                load.IsVisible = true;
                // Same index walk over level 2; a choice here resets cl3 and cl4 but keeps cl1.
                secondTrees = HomePage.dataAccess.GetTreeFromLevel(2);
                int index = 0;
                foreach (Tree secondTree in secondTrees)
                {
                    if (lv2.SelectedIndex == index)
                    {
                        cl2 = secondTree.Id;
                        cl3 = "";
                        cl4 = "";
                        showL3();
                    }
                    index++;
                }
            };
            // cl1 is still empty here, so showL2 returns at its guard without touching lv3, lv4,
            // goButton or load, none of which exist yet. The same holds for the showL3 and showL4
            // calls below.
            showL2();
            applicationsLayout.Children.Add(lv2);

            lv3 = new View.MyPicker { Title = select_level3, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(16, 16, 16, 0), IsEnabled = false, CancelButtonText = productPageLabels.CancelText };
            lv3.SelectedIndexChanged += (sender, args) =>
            {

                goButton.IsVisible = false;
                load.IsVisible = true;
                // A choice at level 3 resets cl4 and loads level 4, keyed by cl1, cl2 and cl3.
                thirdTrees = HomePage.dataAccess.GetTreeFromLevel(3);
                int index = 0;
                foreach (Tree thirdTree in thirdTrees)
                {
                    if (lv3.SelectedIndex == index)
                    {
                        cl3 = thirdTree.Id;
                        cl4 = "";
                        showL4();
                    }
                    index++;
                }
            };
            showL3();
            applicationsLayout.Children.Add(lv3);

            // lv4 gets a new ContentPage whose Content is this view, plus the cancel text. Its
            // selection handler returns a bool, hence the return true below.
            lv4 = new View.MyPickerPN(new Xamarin.Forms.ContentPage { Content = this }, productPageLabels.CancelText) { Title = select_level4, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(16, 16, 16, 0), IsEnabled = false };
            lv4.SelectedIndexChanged += (sender, args) =>
            {

                goButton.IsVisible = false;
                load.IsVisible = true;
                fourTrees = HomePage.dataAccess.GetTreeFromLevel(4);
                int index = 0;
                foreach (Tree fourTree in fourTrees)
                {
                    if (lv4.SelectedIndex == index)
                    {
                        // The level-4 Id is the part number itself; showGoButton downloads its
                        // data before Go can be used.
                        pnInApp = fourTree.Id;
                        showGoButton();
                    }
                    index++;
                }

                return true;
            };
            showL4();
            applicationsLayout.Children.Add(lv4);

            load = new ActivityIndicator
            {
                Margin = new Thickness(0, 32, 0, 0),
                IsVisible = false,
                IsRunning = true
            };

            // Go starts disabled; only showGoButton enables it, after a successful download.
            goButton = new View.MyButton
            {
                Margin = new Thickness(0, 32, 0, 0),
                Text = productPageLabels.GoText,
                HorizontalOptions = LayoutOptions.Center,
                IsEnabled = false,
                Command = goCommand
            };
            applicationsLayout.Children.Add(goButton);
            applicationsLayout.Children.Add(load);
            scrollableApp.Content = applicationsLayout;
            // Runs after the labels and DataTemplates above are ready, because the autocomplete
            // and the list read them.
            createPartNumberFrame();

            mainLayout.Content = mainPNLayout;

            // Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so only
            // iOS gets a 20-unit top inset.
            Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);
            // createMainSwitchLayout, called here, also resets switchPNA to false, which the
            // constructors' switchRClick relies on.
            Content = new StackLayout
            {
                Children =
                {
                    createMainSwitchLayout(),
                    mainLayout
                }
            };

            if (pn != "")
                showForceProduct(pn);

        }

        /// <summary>
        /// Refreshes level 2 for cl1. It clears and disables every deeper picker and Go, then
        /// awaits GetTreeL2 for the current country and language. Only after that does it fill lv2
        /// from HomePage.dataAccess. Being async void, callers such as the lv1 handler do not wait
        /// for it.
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
                // Defaults to GB and en, and takes each app property only when its key exists; the
                // same pattern repeats in every fetch method below.
                Country country = new Country { Code = "GB", Language = "en" };
                if (Application.Current.Properties.ContainsKey("country"))
                    country.Code = Application.Current.Properties["country"] as string;
                if (Application.Current.Properties.ContainsKey("language"))
                    country.Language = Application.Current.Properties["language"] as string;

                await request.Request.GetTreeL2(country, cl1,true);
                secondTrees = HomePage.dataAccess.GetTreeFromLevel(2);
                foreach (Tree sTree in secondTrees)
                {
                    lv2.Items.Add(sTree.Name);
                }
                lv2.IsEnabled = true;
                load.IsVisible = false;
                goButton.IsVisible = true;
            }
        }

        /// <summary>
        /// Same as showL2 one level down, keyed by cl1 and cl2; lv2 keeps its entries so that level
        /// 2 can still be changed.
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
                Country country = new Country { Code = "GB", Language = "en" };
                if (Application.Current.Properties.ContainsKey("country"))
                    country.Code = Application.Current.Properties["country"] as string;
                if (Application.Current.Properties.ContainsKey("language"))
                    country.Language = Application.Current.Properties["language"] as string;

                await request.Request.GetTreeL3(country, cl1, cl2, true);
                thirdTrees = HomePage.dataAccess.GetTreeFromLevel(3);
                foreach (Tree sTree in thirdTrees)
                {
                    lv3.Items.Add(sTree.Name);
                }
                lv3.IsEnabled = true;
                load.IsVisible = false;
                goButton.IsVisible = true;
            }
        }

        /// <summary>
        /// Variant for JumpL3 entries: it also clears lv2 and asks for level 3 with only cl1. cl2
        /// stays empty, and showL4 later passes it on as it is.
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
                Country country = new Country { Code = "GB", Language = "en" };
                if (Application.Current.Properties.ContainsKey("country"))
                    country.Code = Application.Current.Properties["country"] as string;
                if (Application.Current.Properties.ContainsKey("language"))
                    country.Language = Application.Current.Properties["language"] as string;

                await request.Request.GetTreeL3Jump(country, cl1, true);
                thirdTrees = HomePage.dataAccess.GetTreeFromLevel(3);
                foreach (Tree sTree in thirdTrees)
                {
                    lv3.Items.Add(sTree.Name);
                }
                lv3.IsEnabled = true;
                load.IsVisible = false;
                goButton.IsVisible = true;
            }
        }

        /// <summary>
        /// Same pattern for level 4, keyed by cl1 to cl3; it clears only lv4, since the levels
        /// above stay valid.
        /// </summary>
        public async void showL4()
        {
            if (cl3 != null && cl3 != "")
            {
                lv4.Items.Clear();
                lv4.clear();
                lv4.IsEnabled = false;
                goButton.IsEnabled = false;
                Country country = new Country { Code = "GB", Language = "en" };
                if (Application.Current.Properties.ContainsKey("country"))
                    country.Code = Application.Current.Properties["country"] as string;
                if (Application.Current.Properties.ContainsKey("language"))
                    country.Language = Application.Current.Properties["language"] as string;

                await request.Request.GetTreeL4(country, cl1, cl2, cl3, true);
                fourTrees = HomePage.dataAccess.GetTreeFromLevel(4);
                foreach (Tree sTree in fourTrees)
                {
                    // Shows the part number next to the name: a Tree named Valve with Id 1234 is
                    // listed as "Valve (1234)".
                    lv4.Items.Add(sTree.Name + " (" + sTree.Id + ")");
                }
                lv4.IsEnabled = true;
                load.IsVisible = false;
                goButton.IsVisible = true;
            }

        }

        /// <summary>
        /// Downloads details and academy data for pnInApp. Go is enabled only when both requests
        /// succeed. A failure shows the connection alert without enabling Go. The spinner is hidden
        /// either way.
        /// </summary>
        public async void showGoButton()
        {
            Country country = new Country { Code = "GB", Language = "en" };
            if (Application.Current.Properties.ContainsKey("country"))
                country.Code = Application.Current.Properties["country"] as string;
            if (Application.Current.Properties.ContainsKey("language"))
                country.Language = Application.Current.Properties["language"] as string;
            try
            {
                await getProductDetailAndDA(country, pnInApp);
                goButton.IsEnabled = true;
            }
            catch (Exception x)
            {
                Application.Current.MainPage.DisplayAlert("Connection error", "It is not possible get this content offline.\nCheck your connection and retry.", "Ok", FlowDirection.LeftToRight);
            }
            load.IsVisible = false;
            goButton.IsVisible = true;
        }

        /// <summary>
        /// Loads the product passed to the constructor. After both downloads succeed, it reveals
        /// the product line, header and list, sets partNumber, and takes name and image from the
        /// stored MainDetails for pn. The search box is reset and the part number logged whether or
        /// not the download worked.
        /// </summary>
        public async void showForceProduct(string pn)
        {
            load0.IsVisible = true;
            Country country = new Country { Code = "GB", Language = "en" };
            if (Application.Current.Properties.ContainsKey("country"))
                country.Code = Application.Current.Properties["country"] as string;
            if (Application.Current.Properties.ContainsKey("language"))
                country.Language = Application.Current.Properties["language"] as string;
            try
            {
                await getProductDetailAndDA(country, pn);
                load0.IsVisible = false;
                productLine.IsVisible = true;
                header.IsVisible = true;
                listView.IsVisible = true;
                partNumber = pn;
                IEnumerable<MainDetails> details = HomePage.dataAccess.GetMainDetails(pn);
                MainDetails pnDetails = null;
                // Keeps only the last row; with no rows, pnDetails stays null and the image is
                // cleared.
                foreach (MainDetails detail in details)
                {
                    pnDetails = detail;
                }
                if (pnDetails != null)
                {
                    productName.Text = pnDetails.Product_name;
                    if (pnDetails.ImageUrl != null && pnDetails.ImageUrl.Length > 0)
                        productImage.Source = ImageSource.FromUri(new Uri(pnDetails.ImageUrl));
                    else
                        productImage.Source = null;
                }
                else
                {
                    productImage.Source = null;
                }

                showListElement();
            }
            catch (Exception x)
            {
                load0.IsVisible = false;
                productLine.IsVisible = false;
                header.IsVisible = false;
                listView.IsVisible = false;
                // partNumber is set even after a failure, so a later switch to this view tries to
                // show the part from whatever is already stored.
                partNumber = pn;
                Application.Current.MainPage.DisplayAlert("Connection error", "It is not possible get this content offline.\nCheck your connection and retry.", "Ok", FlowDirection.LeftToRight);
            }
            clear();
            Preferences.Helper.LogContent("partnumber", partNumber);

        }

        /// <summary>
        /// Runs as the autocomplete's SelectedCommand and takes the part number from the selected
        /// Product. Unlike showForceProduct, it rebuilds the card picker for this part, with the
        /// specification entry selected, before filling the list.
        /// </summary>
        public async void showProduct()
        {
            load0.IsVisible = true;

            Country country = new Country { Code = "GB", Language = "en" };
            if (Application.Current.Properties.ContainsKey("country"))
                country.Code = Application.Current.Properties["country"] as string;
            if (Application.Current.Properties.ContainsKey("language"))
                country.Language = Application.Current.Properties["language"] as string;

            try
            {
                await getProductDetailAndDA(country, (autoCompleteView.SelectedItem as Product).PartNumber);
                load0.IsVisible = false;
                autoCompleteView.VerticalOptions = LayoutOptions.Start;
                productLine.IsVisible = true;
                header.IsVisible = true;
                listView.IsVisible = true;

                productName.Text = (autoCompleteView.SelectedItem as Product).Name;
                partNumber = (autoCompleteView.SelectedItem as Product).PartNumber;
                IEnumerable<MainDetails> details = HomePage.dataAccess.GetMainDetails((autoCompleteView.SelectedItem as Product).PartNumber);
                MainDetails pnDetails = null;
                foreach (MainDetails detail in details)
                {
                    pnDetails = detail;
                }
                if (pnDetails != null)
                {
                    if (pnDetails.ImageUrl != null && pnDetails.ImageUrl.Length > 0)
                        productImage.Source = ImageSource.FromUri(new Uri(pnDetails.ImageUrl));
                    else
                        productImage.Source = null;
                }
                else
                {
                    productImage.Source = null;
                }
                // Rebuilt after the downloads so that the optional entries (documents, academy,
                // schemes) match what is now stored for this part.
                reInitproductDetailCardItems(productPageLabels.SpecSwitchText);
                showListElement();
            }
            catch (Exception x)
            {
                load0.IsVisible = false;
                autoCompleteView.VerticalOptions = LayoutOptions.Start;
                productLine.IsVisible = false;
                header.IsVisible = false;
                listView.IsVisible = false;

                Application.Current.MainPage.DisplayAlert("Connection error", "It is not possible get this content offline.\nCheck your connection and retry.", "Ok", FlowDirection.LeftToRight);
            }
            // clear comes after every read of SelectedItem above, because it replaces the
            // selection with an empty string.
            clear();
            Preferences.Helper.LogContent("partnumber", partNumber);

        }

        public void switchLClick()
        {
            switchClick(0);
        }

        public void switchRClick()
        {
            switchClick(1);
        }

        /// <summary>
        /// Flips between the two modes according to switchPNA, after removing any
        /// DigitalAcademyPage content from detailsLayout. Entering the part-number view with a
        /// partNumber set refills the search box from the matching product and shows the list and
        /// image. Entering the tree view hides the search parts and empties the list.
        /// </summary>
        public void switchClick(int x)
        {
            if (digitalAcademyPage != null)
                detailsLayout.Children.Remove(digitalAcademyPage.Content);
            if (switchPNA)
            {
                autoCompleteView.IsVisible = true;
                scrollableApp.IsVisible = false;
                if (partNumber != null && partNumber != "")
                {
                    productLine.IsVisible = true;
                    // GetFilteredProducts may return several matches; the last one sets the name,
                    // search text and selection.
                    foreach (Product p in HomePage.dataAccess.GetFilteredProducts(partNumber))
                    {
                        productName.Text = p.Name;
                        autoCompleteView.SearchText = p.PartNumber;
                        autoCompleteView.SelectedItem = p;
                    }
                    header.IsVisible = true;
                    listView.IsVisible = true;
                    showListElement();
                    IEnumerable<MainDetails> details = HomePage.dataAccess.GetMainDetails(partNumber);
                    MainDetails pnDetails = null;
                    foreach (MainDetails detail in details)
                    {
                        pnDetails = detail;
                    }
                    if (pnDetails != null)
                    {
                        if (pnDetails.ImageUrl != null && pnDetails.ImageUrl.Length > 0)
                            productImage.Source = ImageSource.FromUri(new Uri(pnDetails.ImageUrl));
                        else
                            productImage.Source = null;
                    }
                    else
                    {
                        productImage.Source = null;
                    }
                    showListElement();
                }
                mainLayout.Content = mainPNLayout;
            }
            else if (!switchPNA)
            {
                autoCompleteView.IsVisible = false;
                productLine.IsVisible = false;
                header.IsVisible = false;
                // The list is emptied here and rebuilt by showListElement when this view switches
                // back with a part number set.
                listView.ItemsSource = null;
                scrollableApp.IsVisible = true;
                mainLayout.Content = scrollableApp;
            }
            switchPNA = !switchPNA;
        }

        /// <summary>
        /// Only the specification list sets Alternate; the document, academy and scheme lists turn
        /// it off.
        /// </summary>
        public void showProductSpecification()
        {
            listView.Alternate = true;
            // Cleared first, so an empty partNumber or a null result leaves an empty list instead
            // of the previous product's rows.
            listView.ItemsSource = null;
            if (partNumber != null && partNumber != "")
            {
                IEnumerable<FeatureDetails> featureDetails = HomePage.dataAccess.GetFeatureDetailsFromPN(partNumber);
                if (featureDetails != null)
                {
                    listView.ItemsSource = featureDetails;
                    listView.ItemTemplate = detailCell;
                }
            }
        }

        public void showDocuments()
        {
            listView.ItemsSource = null;
            listView.Alternate = false;
            if (partNumber != null && partNumber != "")
            {
                IEnumerable<Document> documents = HomePage.dataAccess.GetDocumentsFromPN(partNumber);
                if (documents != null)
                {
                    listView.ItemsSource = documents;
                    listView.ItemTemplate = fileCell;
                }
            }
        }

        /// <summary>
        /// Shows the academy previews stored for partNumber in the slider cell, with the same
        /// empty-list fallback as the specification view.
        /// </summary>
        public void showAcademy()
        {
            listView.ItemsSource = null;
            listView.Alternate = false;
            if (partNumber != null && partNumber != "")
            {
                IEnumerable<DigitalAcademyPreview> dap = HomePage.dataAccess.GetDigitalAcademyPreviewForPn(partNumber);
                if (dap != null)
                {
                    // The whole collection is wrapped in a one-element list, so the list shows a
                    // single row whose item is the collection, handed to the slider cell.
                    IList data = new List<IEnumerable<DigitalAcademyPreview>>();
                    data.Add(dap);
                    listView.ItemsSource = data;
                    listView.ItemTemplate = daSliderCell;
                }
            }
        }

        /// <summary>
        /// Same single-row wrapping as showAcademy, applied to the part's schemes with the scheme
        /// slider cell.
        /// </summary>
        public void showScheme()
        {
            listView.ItemsSource = null;
            listView.Alternate = false;
            if (partNumber != null && partNumber != "")
            {
                IEnumerable<Scheme> schemes = HomePage.dataAccess.GetSchemesFromPN(partNumber);
                if (schemes != null)
                {
                    IList data = new List<IEnumerable<Scheme>>();
                    data.Add(schemes);
                    listView.ItemsSource = data;
                    listView.ItemTemplate = schemeSliderCell;
                }
            }
        }

        /// <summary>
        /// Reached through the parent page's Appearing event (see Register). It reloads labels for
        /// the current language, retitles the pickers and rebuilds the card picker with the
        /// previous choice. Then it empties and disables lv2 to lv4 and refills lv1, so each
        /// appearance restarts the tree selection. cl1 to cl3 and pnInApp keep their earlier
        /// values.
        /// </summary>
        protected virtual void OnAppearing()
        {
            var pageLabels = HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string);
            // The loop runs only when the static is already set, so here the labels are refreshed
            // but never loaded for the first time.
            if (productPageLabels != null)
            {
                foreach (ProductPageLabels pPL in pageLabels)
                {
                    productPageLabels = pPL;
                }
            }
            if (productPageLabels != null)
            {
                lv1.Title = productPageLabels.SelectText;
                lv2.Title = productPageLabels.SelectText;
                lv3.Title = productPageLabels.SelectText;
                lv4.Title = productPageLabels.SelectText;
                reInitproductDetailCardItems(selectedCard);
                goButton.Text = productPageLabels.GoText;
                autoCompleteView.Placeholder = productPageLabels.EnterText;
            }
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
                foreach (Tree mTree in mainTrees)
                {
                    lv1.Items.Add(mTree.Name);
                }
            }
            // Both spinners are hidden and Go is shown regardless of any fetch still running.
            load.IsVisible = false;
            load0.IsVisible = false;
            goButton.IsVisible = true;
        }


        protected virtual void OnDisappearing()
        {
        }

        /// <summary>
        /// Called from the tree view, where switchPNA is true, so switchLClick flips to the
        /// part-number view, which then shows pnInApp's details.
        /// </summary>
        public void goButtonAction()
        {
            partNumber = pnInApp;
            switchLClick();
        }

        /// <summary>
        /// Besides returning the empty RelativeLayout placed above mainLayout, sets switchPNA to
        /// false, so the first switchClick opens the tree view.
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
        /// The autocomplete is added before the details block, so the search box sits above the
        /// product line and list.
        /// </summary>
        private void createPartNumberFrame()
        {
            mainPNLayout = new StackLayout { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };
            createAutoCompleteView();
            mainPNLayout.Children.Add(autoCompleteView);
            createDetails();
            mainPNLayout.Children.Add(detailsLayout);
        }

        /// <summary>
        /// Suggestions are loaded once from all stored products; choosing one runs
        /// suggestionCommand, which is showProduct.
        /// </summary>
        private void createAutoCompleteView()
        {
            string entryText = productPageLabels.EnterText;
            autoCompleteView = new AutoCompleteView
            {
                Placeholder = entryText,
                VerticalOptions = LayoutOptions.Start,

                Margin = new Thickness(16, 16, 16, 0),
                Suggestions = HomePage.dataAccess.GetAllProducts(),
                SelectedCommand = suggestionCommand,
                ShowSearchButton = false,
                SuggestionItemDataTemplate = new DataTemplate(() =>
                {
                    Label label = new Label
                    {
                        Margin = new Thickness(16, 16, 16, 16),
                        TextColor = Color.FromHex("#ef6c0e"),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                        FontFamily = "Raleway - Regular.ttf"
                    };

                    // Each suggestion row shows the Product's FullName.
                    label.SetBinding(Label.TextProperty, "FullName");


                    return new ViewCell { View = label };
                })
            };
            // Any edit drops the current product: it hides the product line and list and empties
            // partNumber, so a later view switch won't reload it. The handler uses productLine and
            // listView, which createDetails builds after this method.
            autoCompleteView.TextChanged += (sender, e) =>
            {
                autoCompleteView.VerticalOptions = LayoutOptions.FillAndExpand;
                productLine.IsVisible = false;
                listView.IsVisible = false;
                autoCompleteView.VerticalOptions = LayoutOptions.FillAndExpand;
                partNumber = "";
            };
        }
        /// <summary>
        /// Children stack top to bottom as spinner, product title and list; createPartNumberTitle
        /// and createListView must run before their results are added.
        /// </summary>
        private void createDetails()
        {
            detailsLayout = new StackLayout { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };

            load0 = new ActivityIndicator
            {
                Margin = new Thickness(0, 32, 0, 0),
                IsVisible = false,
                IsRunning = true
            };
            createPartNumberTitle();
            detailsLayout.Children.Add(load0);
            detailsLayout.Children.Add(productLine);

            createListView();
            detailsLayout.Children.Add(listView);
        }

        private void createPartNumberTitle()
        {
            productName = new View.MyLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#ffffff"),
                VerticalOptions = LayoutOptions.Start
            };
            productLine = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Children = { productName }
            };
        }

        /// <summary>
        /// The image and card picker live in header, which becomes the list's Header, so they
        /// scroll with the rows; other methods still toggle header's visibility on its own.
        /// </summary>
        private void createListView()
        {
            header = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            productImage = new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                HeightRequest = 120,
                Margin = new Thickness(16, 0, 16, 0),
            };
            header.Children.Add(productImage);
            // Starts with only the specification and document entries;
            // reInitproductDetailCardItems later rebuilds the entries for each part.
            productDetailCard = new View.MyPickerVisualArrow { VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(16, 16, 16, 0), CancelButtonText = productPageLabels.CancelText };
            productDetailCard.Items.Add(productPageLabels.SpecSwitchText);
            productDetailCard.Items.Add(productPageLabels.DocSwitchText);
            selectedCard = productPageLabels.SpecSwitchText;
            productDetailCard.SelectedItem = selectedCard;
            // Changing the card re-renders the list for the new choice.
            productDetailCard.SelectedIndexChanged += (sender, args) =>
            {
                showListElement();
            };
            header.Children.Add(productDetailCard);
            listView = new View.MyListView
            {
                HasUnevenRows = true,
                ItemTemplate = detailCell,
                Header = header,
                Alternate = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                IsVisible = false,
                SelectionMode = ListViewSelectionMode.None
            };
        }
        public static void showAlert()
        {
        }

        /// <summary>
        /// Empties the search box and sets the selection to an empty string, so SelectedItem is no
        /// longer a Product afterwards.
        /// </summary>
        private void clear()
        {
            autoCompleteView.SearchText = "";
            autoCompleteView.Text = "";
            autoCompleteView.SelectedItem = "";
        }

        /// <summary>
        /// Awaits the product-detail save and then the academy list, one after the other; any
        /// exception goes back to the caller, which shows the connection alert. The partNumber
        /// parameter hides the static field of the same name.
        /// </summary>
        private async Task getProductDetailAndDA(Country c, string partNumber)
        {
            try
            {
                await request.Request.SaveProductDetailsAsync(c, partNumber, true);
                await request.Request.GetDigitalAcademyListForPn(c, partNumber, true);
            }
            catch (Exception x)
            {
                throw x;
            }

        }

        /// <summary>
        /// Maps the chosen card label back to a list by comparing its text with the current labels;
        /// with no selection (-1) it does nothing. Each branch replaces ItemsSource, so if two
        /// labels had the same text the later branch's list remains.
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
        /// Treats a change of the Renderer property as attachment to or detachment from the native
        /// UI. With a renderer present, it drops any old subscription and subscribes to the nearest
        /// ContentPage ancestor; otherwise it only unsubscribes.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                if (DependencyService.Get<IRendererResolver>().HasRenderer(this))
                {
                    Unregister();

                    // Find ParentPage.
                    Element element = Parent;
                    // Stops at the first ContentPage or at the root; if the root is not a
                    // ContentPage, nothing is registered.
                    while (element?.Parent != null && !(element is ContentPage))
                    {
                        element = element.Parent;
                    }

                    // If we have parent page then subscribe to appearing events.
                    if (element is ContentPage page)
                    {
                        _parentPage = page;
                        Register();
                    }
                }
                else
                    Unregister();
            }
        }
        /// <summary>
        /// Acts only when a parent page is known and no subscription is live, so repeated calls
        /// never add duplicate handlers.
        /// </summary>
        private void Register()
        {
            if (_parentPage != null && !_registered)
            {
                _parentPage.Appearing += OnAppearing;
                _parentPage.Disappearing += OnDisappearing;
                _registered = true;
            }
        }

        /// <summary>
        /// Also forgets _parentPage, so a later Register does nothing until OnPropertyChanged finds
        /// the page again.
        /// </summary>
        private void Unregister()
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
        /// Adapts the event signature to the parameterless OnAppearing, which does the actual
        /// refresh.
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
        /// Rebuilds the card picker and then reselects selectedItem by label. Specification is
        /// always listed; documents, academy and schemes appear only when the stored data for
        /// partNumber has at least one entry. A part with documents and schemes but no academy gets
        /// specification, documents, schemes.
        /// </summary>
        private void reInitproductDetailCardItems(string selectedItem)
        {
            productDetailCard.Items.Clear();
            productDetailCard.Items.Add(productPageLabels.SpecSwitchText);
            IEnumerable<Document> documents = HomePage.dataAccess.GetDocumentsFromPN(partNumber);
            if (documents != null && documents.Count() > 0)
            {
                productDetailCard.Items.Add(productPageLabels.DocSwitchText);
            }
            IEnumerable<DigitalAcademyPreview> dap = HomePage.dataAccess.GetDigitalAcademyPreviewForPn(partNumber);
            if (dap != null && dap.Count() > 0)
            {
                productDetailCard.Items.Add(menuLabels.DgtText);
            }

            IEnumerable<Scheme> schemes = HomePage.dataAccess.GetSchemesFromPN(partNumber);
            if (schemes != null && schemes.Count() > 0)
            {
                productDetailCard.Items.Add(productPageLabels.SchemeText);
            }
            productDetailCard.SelectedItem = selectedItem;
        }

        /// <summary>
        /// Same logic as the lv1 handler attached in init, written as a method with the
        /// event-handler signature.
        /// </summary>
        private void onLevel1SelectedIndexChanged(object sender, System.EventArgs args)
        {
            goButton.IsVisible = false;
            load.IsVisible = true;
            mainTrees = HomePage.dataAccess.GetTreeFromLevel(1);
            int index = 0;
            foreach (Tree mainTree in mainTrees)
            {
                if (lv1.SelectedIndex == index)
                {
                    cl1 = mainTree.Id;
                    cl2 = "";
                    cl3 = "";
                    cl4 = "";
                    if (mainTree.JumpL3)
                        showL3Jump();
                    else
                        showL2();
                }
                index++;
            }
        }

        /// <summary>
        /// Same logic as the lv2 handler in init: it stores the chosen level-2 Id, resets cl3 and
        /// cl4, and loads level 3.
        /// </summary>
        private void onLevel2SelectedIndexChanged(object sender, System.EventArgs args)
        {
            goButton.IsVisible = false;
            load.IsVisible = true;
            secondTrees = HomePage.dataAccess.GetTreeFromLevel(2);
            int index = 0;
            foreach (Tree secondTree in secondTrees)
            {
                if (lv2.SelectedIndex == index)
                {
                    cl2 = secondTree.Id;
                    cl3 = "";
                    cl4 = "";
                    showL3();
                }
                index++;
            }
        }

        /// <summary>
        /// Same logic as the lv3 handler in init: it stores the chosen level-3 Id, resets cl4, and
        /// loads level 4.
        /// </summary>
        private void onLevel3SelectedIndexChanged(object sender, System.EventArgs args)
        {
            goButton.IsVisible = false;
            load.IsVisible = true;
            thirdTrees = HomePage.dataAccess.GetTreeFromLevel(3);
            int index = 0;
            foreach (Tree thirdTree in thirdTrees)
            {
                if (lv3.SelectedIndex == index)
                {
                    cl3 = thirdTree.Id;
                    cl4 = "";
                    showL4();
                }
                index++;
            }
        }

        /// <summary>
        /// Same logic as the lv4 handler in init, including its return of true.
        /// </summary>
        private bool onLevel4SelectedIndexChanged(object sender, object args)
        {
            goButton.IsVisible = false;
            load.IsVisible = true;
            fourTrees = HomePage.dataAccess.GetTreeFromLevel(4);
            int index = 0;
            foreach (Tree fourTree in fourTrees)
            {
                if (lv4.SelectedIndex == index)
                {
                    pnInApp = fourTree.Id;
                    showGoButton();
                }
                index++;
            }

            return true;
        }
    }
}
