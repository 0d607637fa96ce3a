/*
 * Hosts a set of tab views in one page and keeps their lifecycle in step with the page and the
 * selected tab of the Switcher. Both OnAppearing and a tab change re-run Init on the child views
 * that were found. OnAppearing also loads localized menu labels into application resources. The
 * page title follows the tab. The scanner is created only on tab 0 and the native update-center
 * call is raised with true only on tab 3; OnDisappearing turns both off. switchToUpdateCenter only
 * sets a flag, and the switch to tab 3 happens on the next OnAppearing.
 */
using System;
using Dalvato.Constants;
using Dalvato.renrelor.web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class ServicesPage : ContentPage
    {
        // MARK: Varibales
        int? selectedViewModelIndex;
        private QRCodePage qrCodePage;
        private ManualHtmlPage manualHtmlPage;
        private ArchivePage archivePage;
        private UpdateCenterPage updateCenterPage;
        private MenuLabels menuLabels;

        /// <summary>
        /// Set by switchToUpdateCenter and cleared by the next OnAppearing, so the switch to the
        /// update center tab runs once per request.
        /// </summary>
        private bool isEntryPoint = false;

        public string appColor = "#ef6c0e";

        #region constructor
        public ServicesPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // FindByName gives null when no element has that name, so each child field may stay
            // null and every later use checks it first.
            qrCodePage = FindByName("QRCodePage") as QRCodePage;
            manualHtmlPage = (ManualHtmlPage)this.FindByName("ManualHtmlPage");
            archivePage = (ArchivePage)this.FindByName("ArchivePage");
            updateCenterPage = (UpdateCenterPage)this.FindByName("UpdateCenterPage");

            // With -1 no tab is selected, so the first OnAppearing neither creates the scanner nor
            // passes true to the native call.
            this.Switcher.SelectedIndex = -1;
        }
        #endregion

        #region helper methods
        protected override void OnAppearing()
        {
            Xamarin.Essentials.Preferences.Set(ApplicationPreferences.PageTitle, this.Title);

            if (manualHtmlPage != null)
            {
                manualHtmlPage.Init();
            }
            if (archivePage != null)
            {
                archivePage.Init();
            }
            if (updateCenterPage != null)
            {
                updateCenterPage.Init();
            }

            //Label indicators
            var labelsMenu = HomePage.dataAccess.GetMenuLabelFromLanguage(App.Current.Properties["language"] as string);
            // Only the last item returned is kept. Both the resource assignments and SetPageTitle
            // read menuLabels.
            foreach (MenuLabels item in labelsMenu)
            {
                menuLabels = item;
            }
            Application.Current.Resources["qrCodeLabel"] = menuLabels.QrText;
            Application.Current.Resources["manualLabel"] = menuLabels.ManText;
            Application.Current.Resources["archiveLabel"] = menuLabels.ArcText;
            Application.Current.Resources["ucLabel"] = menuLabels.UcText;
            Application.Current.Resources["selectMenuLabel"] = menuLabels.SelectMenuText;

            // This runs after the labels are loaded so that the title uses the text for the
            // current language.
            SetPageTitle(selectedViewModelIndex ?? -1);
            
            // For example, a main page 800 wide gives 100 and one 720 wide gives 30.
            Application.Current.Resources["ICON_SIZE"] = Application.Current.MainPage.Width > 720 ? 100 : 30;
            
            if (updateCenterPage != null)
            {
                updateCenterPage.RaiseCallToNativeMethod(this.Switcher.SelectedIndex == 3);
            }
            if (archivePage != null)
            {
                archivePage.ShowArchive();
            }

            if (qrCodePage != null)
            {
                if (this.Switcher.SelectedIndex == 0)
                    qrCodePage.CreateScanner();
            }

            // The flag is cleared before the switch so that a later appearance does not force tab
            // 3 again.
            if (isEntryPoint)
            {
                isEntryPoint = false;
                entryPointUpdateCenter();
            }
        }

        protected override void OnDisappearing()
        {
            if ( updateCenterPage != null)
            {
                // Passes false whatever the selected tab is, matching the release of the scanner
                // below.
                updateCenterPage.RaiseCallToNativeMethod(false);
            }

            if (qrCodePage != null)
            {
                qrCodePage.ReleaseScanner();
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Tabs 0 to 3 take their text from menuLabels; any other index, such as -1, falls back to
        /// the page Title.
        /// </summary>
        private void SetPageTitle(int tabIndex)
        {
            if (NavigationBar != null)
            {
                switch (tabIndex)
                {
                    case 0:
                        NavigationBar.Title = menuLabels.QrText;
                        break;
                    case 1:
                        NavigationBar.Title = menuLabels.ManText;
                        break;
                    case 2:
                        NavigationBar.Title = menuLabels.ArcText;
                        break;
                    case 3:
                        NavigationBar.Title = menuLabels.UcText;
                        break;
                    default:
                        NavigationBar.Title = this.Title;
                        break;
                }
            }
        }

        #endregion helper methods

        #region events
        //Switching between tabs
        private void TabHostView_SelectedTabIndexChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            selectedViewModelIndex = (int)e.SelectedPosition;

            // The settings button shows only on tab 3 and the filter button only on tab 1,
            // matching the two tap handlers below.
            this.SettingsButton.IsVisible = selectedViewModelIndex == 3;
            this.FilterButton.IsVisible = selectedViewModelIndex == 1;
            SetPageTitle(selectedViewModelIndex ?? -1);

            if (manualHtmlPage != null)
            {
                manualHtmlPage.Init();
            }
            if (archivePage != null)
            {
                archivePage.Init();
            }
            if (updateCenterPage != null)
            {
                updateCenterPage.Init();
                // The native call follows the tab, as in OnAppearing.
                updateCenterPage.RaiseCallToNativeMethod(selectedViewModelIndex == 3);
            }

            if (archivePage != null)
            {
                archivePage.ShowArchive();
            }

            if (qrCodePage != null)
            {
                // When the user leaves tab 0 the scanner is released, so it only exists while the
                // QR tab is shown.
                if (this.Switcher.SelectedIndex == 0)
                {
                    qrCodePage.CreateScanner();

                }
                else
                {
                    qrCodePage.ReleaseScanner();
                }
            }
        }


        //open UC settings if user is on UC tab
        private void SettingsButton_OnTapped(object sender, EventArgs e)
        {
            updateCenterPage?.navigateToUcPrefs();
        }

        //open filter popup if user is on Manual tab
        private void FilterButton_OnTapped(object sender, EventArgs e)
        {
            manualHtmlPage?.openFilterPopup();
        }

        #endregion Events

        /// <summary>
        /// Does not change tabs itself, because the switch is deferred to OnAppearing through
        /// isEntryPoint.
        /// </summary>
        public void switchToUpdateCenter()
        {
            isEntryPoint = true;
        }

        public void entryPointUpdateCenter()
        {
            // Index 3 is the same tab that SetPageTitle, the settings button and the native call
            // treat as the update center.
            this.Switcher.SelectedIndex = 3;
        }
    }
}
