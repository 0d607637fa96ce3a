/*
 * Builds the bottom tab bar from five pages: a switchable home carousel/product page, services,
 * digital academy, support and profile. Tab titles come from the menu label row for the stored
 * language. The profile title is the stored "name" when a "user_id" is also stored. On iOS the
 * tabs are added in reverse order and the product tab is selected, so RefreshLabels maps indexes
 * per platform. Refresh discards every tab and rebuilds them all with new page instances.
 */
using Dalvato.renrelor.web;
using Dalvato.View;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;
using Application = Xamarin.Forms.Application;

namespace Dalvato.Page
{
    public class MainPageTabs : Xamarin.Forms.TabbedPage
    {
        MenuLabels menuLabels;
        LoginLabels loginPageLabels;

        SwitchableContentPage homeCarouselAndProductPage;
        HomePageCaroussel homePage;
        ProductPageTabs productPage;

        ServicesPage servicesPage;

        public MainPageTabs()
        {
            // Hides the navigation bar when this page sits inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);

            Init();
        }

        void Init() {
            BarBackgroundColor = Color.FromHex("#eeeeee");

            DigitalAcademyPage digitalAcademyPage;
            SupportPageTabs supportPage;

			ProfileMenu profilePage;

            // Keeps the last row returned. The "language" property must be set and have a row;
            // otherwise, on the first call, menuLabels stays null and the title lookups below
            // throw.
            foreach (MenuLabels menuLabel in HomePage.dataAccess.GetMenuLabelFromLanguage((string)Application.Current.Properties["language"]))
            {
                menuLabels = menuLabel;
            }

            foreach (LoginLabels loginLabel in HomePage.dataAccess.GetLoginLabelsFromLanguage((string)Application.Current.Properties["language"]))
            {
                loginPageLabels = loginLabel;
            }

            // These Android-only settings place the tabs at the bottom and turn off swipe paging
            // and animated tab scrolling.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            On<Android>().SetIsSwipePagingEnabled(false);
            On<Android>().SetIsSmoothScrollEnabled(false);

            homePage = new HomePageCaroussel();
            productPage = new ProductPageTabs();

            homeCarouselAndProductPage = new SwitchableContentPage(homePage, productPage);
            homeCarouselAndProductPage.IconImageSource = "ico_prd_on";
            homeCarouselAndProductPage.Title = menuLabels.PrdText;

            servicesPage = new ServicesPage();
            servicesPage.IconImageSource = "ico_3_stelle";
            servicesPage.Title = menuLabels.ServText;

            digitalAcademyPage = new DigitalAcademyPage();
            digitalAcademyPage.IconImageSource = "ico_dac_on";
            digitalAcademyPage.Title = menuLabels.DgtText;

            supportPage = new SupportPageTabs();
            supportPage.IconImageSource = "ico_sup_on";
            supportPage.Title = menuLabels.SupText;

			profilePage = new ProfileMenu();
			new AuthPage();
			new CountryPage();
            
            profilePage.IconImageSource = "ico_profilo";
            profilePage.Title = getProfileTitle();

            // Setta la pagina corrente
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Children.Add(profilePage);
                this.Children.Add(supportPage);
                this.Children.Add(digitalAcademyPage);
                this.Children.Add(servicesPage);
                this.Children.Add(homeCarouselAndProductPage);
                // Index 4 is the product tab on iOS because the order is reversed. Selecting it
                // makes iOS open on the same tab that Android shows first.
                this.CurrentPage = this.Children[4];
            }
            else {
                this.Children.Add(homeCarouselAndProductPage);
                this.Children.Add(servicesPage);
                this.Children.Add(digitalAcademyPage);
                this.Children.Add(supportPage);
                this.Children.Add(profilePage);
            }
        }

        public void Refresh()
        {
            // Clearing first is required because Init appends. Without it the bar would hold ten
            // tabs, and the indexes in RefreshLabels would hit the old pages.
            Children.Clear();

            Init();
        }

        /// <summary>
        /// Only retitles the existing tabs, so it needs the five tabs added by Init. It does not
        /// re-read the login label row.
        /// </summary>
        public void RefreshLabels()
        {
            foreach (MenuLabels menuLabel in HomePage.dataAccess.GetMenuLabelFromLanguage((string)Application.Current.Properties["language"]))
            {
                menuLabels = menuLabel;
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                // The index map mirrors Init: on iOS index 0 is profile and index 4 is products;
                // on Android it is the reverse.
                this.Children[4].Title = menuLabels.PrdText;
                this.Children[3].Title  = menuLabels.ServText;
                this.Children[2].Title = menuLabels.DgtText;
                this.Children[1].Title = menuLabels.SupText;
                this.Children[0].Title = getProfileTitle();
            }
            else {
                this.Children[0].Title = menuLabels.PrdText;
                this.Children[1].Title = menuLabels.ServText;
                this.Children[2].Title = menuLabels.DgtText;
                this.Children[3].Title = menuLabels.SupText;
                this.Children[4].Title = getProfileTitle();
            }
        }

        private string getProfileTitle() {
            // Example: with "user_id" but no "name" stored, the generic profile label is shown.
            // With both stored, the name is shown, or null if that value is not a string.
            if (Application.Current.Properties.ContainsKey("user_id")) {
                if (Application.Current.Properties.ContainsKey("name"))
                    return Application.Current.Properties["name"] as string;
                else
                    return menuLabels.ProText;
            }
            else {
                return menuLabels.ProText;
            }
        }

        public void switchHomeCarouselAndProductPageContent() {
            this.homeCarouselAndProductPage?.ForceOverride();
        }

        public void openOnUpdateCenter() {
            // Switches the services page to its update center first, then selects that tab so it
            // opens already showing that view.
            if (this.servicesPage != null) {
                this.servicesPage.switchToUpdateCenter();
            }
            this.CurrentPage = servicesPage;
        }

    }
}
