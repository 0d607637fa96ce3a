/*
 * Hosts a two-tab product page whose Switcher picks between an applications view (index 0) and a
 * part-number view (index 1), keeping a separate header title for each tab. Titles reach it
 * through MessagingCenter messages sent by TitleHelper, and whichever title is shown is also
 * written to the PageTitle preference. That preference is read back by SetPageTitle. On appearing
 * it loads language-specific labels from HomePage.dataAccess into shared application resources.
 * The back button hands navigation to the applications page.
 */
using System;
using Dalvato.Page.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Constants = Dalvato.Constants;
using Dalvato.renrelor.web;
using Dalvato.utils;
using Dalvato.Page;

namespace Dalvato.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductPageTabs : BasePage
    {
        public ProductPageLabels productPageLabels { get; private set; }
        /// <summary>
        /// Mirrors Switcher.SelectedIndex; 0 selects the applications title and back-button rule, 1
        /// selects the part-number title.
        /// </summary>
        private int selectedViewModelIndex = 0;

        private string lastPnTitle = "";
        private string lastApplicationsTitle = "";
        /// <summary>
        /// Updated only while tab 0 is active, so switching back to tab 0 can restore its
        /// back-button state.
        /// </summary>
        private bool isZeroLevelLayout = true;

        MenuLabels menuLabels;

        ProductsPage productsPage;
        public ApplicationsProductPage applicationsProductPage;

        public ProductPageTabs()
        {
            InitializeComponent();
            init();
        }
        public void init()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            MessagingCenter.Subscribe<TitleHelper, bool>(this, "ApplicationsProductPage", SetPageTitle);
            MessagingCenter.Subscribe<TitleHelper, string>(this, "PartNumberTabTitle", SetPnPageTitle);

            // Either lookup yields null if the name is absent or the element has another type;
            // BackButton_OnTapped tolerates a null applications page.
            productsPage = FindByName("ProductsPage") as ProductsPage;
            applicationsProductPage = FindByName("ApplicationsProductPage") as ApplicationsProductPage;
        }


        /// <summary>
        /// The title is always remembered, but it is shown and stored only if the part-number tab
        /// is active; otherwise tab switching applies it later.
        /// </summary>
        void SetPnPageTitle(TitleHelper arg, string newPnTitle)
        {
            lastPnTitle = newPnTitle;

            if (selectedViewModelIndex == 1)
            {
                PageTitle.Text = lastPnTitle;
                Xamarin.Essentials.Preferences.Set(Constants.ApplicationPreferences.PageTitle, lastPnTitle);
            }
        }
        void SetPageTitle(TitleHelper sender, bool isZeroLayout)
        {
            // The message carries only the layout flag, so the title comes from the stored
            // preference rather than from the message.
            string title = Xamarin.Essentials.Preferences.Get(Constants.ApplicationPreferences.PageTitle, string.Empty);
            PageTitle.Text = title;
            BackButton.IsVisible = !isZeroLayout;

            // A zero-level layout hides the back button, for example isZeroLayout true gives
            // IsVisible false.
            if (selectedViewModelIndex == 0)
            {
                isZeroLevelLayout = isZeroLayout;
            }

            switch (selectedViewModelIndex)
            {
                case 0:
                    lastApplicationsTitle = title;
                    BackButton.IsVisible = !isZeroLayout;
                    break;
                case 1:
                    lastPnTitle = title;
                    // On the part-number tab the back button stays hidden whatever the layout flag
                    // says.
                    BackButton.IsVisible = false; ;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Calls BasePage's OnAppearing directly, skipping this class's override, so no labels are
        /// loaded and no titles are reset.
        /// </summary>
        public void ToggleOnAppearing() => base.OnAppearing();
        protected override void OnAppearing()
        {
            if (Switcher.SelectedIndex < 0)
            {
                Switcher.SelectedIndex = 0;
            }

            // If several labels are returned, the last one wins.
            foreach (MenuLabels label in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
            {
                menuLabels = label;
            }
            Title = menuLabels.PrdText;

            foreach (ProductPageLabels label in HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                productPageLabels = label;
            }

            // ToUpper uses the current culture.
            Application.Current.Resources["productLabel"] = productPageLabels.PnSwitchText.ToUpper();
            Application.Current.Resources["applicationsLabel"] = productPageLabels.AppSwitchText.ToUpper();

            ProductsPage.partNumber = "";
            // When the applications page is at level 1, both remembered titles are reset to the
            // page's Title, and that title is stored.
            if (applicationsProductPage != null && applicationsProductPage.currentLevel == 1)
            {
                PageTitle.Text = Title;
                lastApplicationsTitle = lastPnTitle = Title;
                Xamarin.Essentials.Preferences.Set(Constants.ApplicationPreferences.PageTitle, PageTitle.Text);
            }
        }


        void BackButton_OnTapped(object sender, EventArgs e)
        {
            applicationsProductPage?.navigateToPrevious();
        }

        void TabHostView_OnSelectedTabIndexChanged(object sender, Xamarin.Forms.SelectedPositionChangedEventArgs e)
        {
            selectedViewModelIndex = Switcher.SelectedIndex;
            switch (selectedViewModelIndex)
            {
                case 0:
                    PageTitle.Text = lastApplicationsTitle;
                    BackButton.IsVisible = isZeroLevelLayout ? false : true;
                    break;
                case 1:
                    PageTitle.Text = lastPnTitle;
                    BackButton.IsVisible = false;
                    break;
                default:
                    break;
            }

            // Storing the visible title keeps the preference in step, because SetPageTitle reads
            // its title from it.
            Xamarin.Essentials.Preferences.Set(Constants.ApplicationPreferences.PageTitle, PageTitle.Text);
        }

    }
}
