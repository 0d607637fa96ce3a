/*
 * Hosts three tab views (sign-in/profile, country, feedback) in the Switcher grid, and keeps the
 * app-wide label resources and the navigation bar title in step with the current language and
 * login state. Init reads localized labels through HomePage.dataAccess, writes them into
 * Application.Current.Resources and wires the child callbacks. A child's change callback refreshes
 * that child, then runs Init again, so labels and titles follow the new language or login state.
 * Tab changes record the selected index, which SetPageTitle maps to a title.
 */
using Dalvato.Constants;
using Dalvato.renrelor.web;
using System;

using Sharpnado.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Dalvato.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileMenu : ContentPage
    {
        public Dalvato.renrelor.web.LoginLabels loginPageLabels { get; private set; }


        /// <summary>
        /// Null until a tab is chosen; readers turn null into -1, which falls through to the page's
        /// own Title.
        /// </summary>
        private int? selectedViewModelIndex;
        private MenuLabels menuLabels;
        private FeedbackLabels feedbackLabels;

		private AuthPage authPage;
		private CountryPage countryPage;
		private FeedBackPage feedBackPage;


        public string appColor = "#ef6c0e";


		public ProfileMenu()
        {
            InitializeComponent();

			// The sign-in view sends this message after a secondary login, and the handler reloads
			// whichever AuthPage instance the field holds at that moment.
			MessagingCenter.Subscribe<AuthPage, object>(this, "SecondaryLoginSuccess", OnSecondaryLoginSuccess);

			authPage = FindByName("AuthPage") as AuthPage;
			countryPage = FindByName("CountryPage") as CountryPage;
            feedBackPage = FindByName("FeedBackPage") as FeedBackPage;
        }

        public void Init()
        {
            // -1 leaves the switcher with no tab selected before the user has chosen one.
            if (selectedViewModelIndex == null)
                Switcher.SelectedIndex = -1;
            

            // Set again on every Init because ActionChangeCallback swaps in new AuthPage
            // instances, which must get the callback too.
            countryPage.ActionChangeCallback = new Action(this.ActionChangeCallback);
            authPage.ActionChangeCallback = new Action(this.ActionChangeCallbackProfile);
            

            // Only the last item of each query is kept; an empty result leaves the field as it
            // was.
            foreach (MenuLabels menuLabel in HomePage.dataAccess.GetMenuLabelFromLanguage(App.Current.Properties["language"] as string))
            {
                menuLabels = menuLabel;
            }
            foreach (FeedbackLabels feedbackLabel in HomePage.dataAccess.GetFeedbackLabelsFromLanguage(App.Current.Properties["language"] as string))
            {
                feedbackLabels = feedbackLabel;
            }
            foreach (LoginLabels loginLabel in HomePage.dataAccess.GetLoginLabelsFromLanguage(App.Current.Properties["language"] as string))
            {
                loginPageLabels = loginLabel;
            }
            Application.Current.Resources["countryLabel"] = menuLabels.CouText;

            // A stored user_id counts as logged in, so the first tab is labelled as the profile
            // rather than the login.
            if (Application.Current.Properties.ContainsKey("user_id"))
                Application.Current.Resources["loginLabel"] = menuLabels.ProText;
            else
                Application.Current.Resources["loginLabel"] = loginPageLabels.LoginText;

            Application.Current.Resources["feedbackLabel"] = feedbackLabels.FeedbackText;

            Application.Current.Resources["selectMenuLabel"] = menuLabels.SelectMenuText;

            // Wide screens get large icons: a main page 800 wide gives 100, one 400 wide gives 30.
            Application.Current.Resources["ICON_SIZE"] = Application.Current.MainPage.Width > 720 ? 100 : 30;

            SetPageTitle(selectedViewModelIndex ?? -1);
        }

        protected override void OnAppearing()
		{
            Init();

            // Stores the page's own Title, not the tab-specific one.
            Xamarin.Essentials.Preferences.Set(ApplicationPreferences.PageTitle, Title);
            NavigationBar.Title = Title;

            // Runs after the line above, which set the bar to the page Title, so a selected tab's
            // title takes its place.
            SetPageTitle(selectedViewModelIndex ?? -1);
		}


		private void SetPageTitle(int tabIndex)
        {
            switch (tabIndex)
            {
                case 0:
                    if (Application.Current.Properties.ContainsKey("user_id"))
                        NavigationBar.Title = menuLabels.ProText;
                    else
                        NavigationBar.Title = loginPageLabels.LoginText;
                    break;
                case 1:
                    NavigationBar.Title = menuLabels.CouText;
                    break;
                case 2:
                    NavigationBar.Title = feedbackLabels.FeedbackText;
                    break;
                default:
                    NavigationBar.Title = Title;
                    break;
            }
        }

		private void OnSecondaryLoginSuccess(AuthPage sender, object arg)
		{
			authPage?.reloadPageContent();
		}

		public void ActionChangeCallback()
		{
            // Aggiorno le labels della CountryPage
            if (countryPage != null)
            {
                countryPage.Init();
            }
            // Tabs 0 and 2 are replaced with new instances so they are built with the new labels;
            // the authPage and feedBackPage fields follow them.
            Grid grid = Switcher;
            // The new instances replace the grid children at those indices, and Init below then
            // reloads the labels and wires the new AuthPage.
            grid.Children[0] = authPage = new AuthPage();
            grid.Children[2] = feedBackPage = new FeedBackPage();
            Init();
        }

        public void ActionChangeCallbackProfile()
        {
            if (authPage != null)
            {
                authPage.Init();
            }
            Init();
        }

        void TabHostView_SelectedTabIndexChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            selectedViewModelIndex = Switcher.SelectedIndex;

			// Re-initializing the feedback view each time its tab is selected keeps its content
			// current.
			if(feedBackPage != null && selectedViewModelIndex == 2)
			{
				feedBackPage?.Init();
			}
	

            SetPageTitle(selectedViewModelIndex ?? -1);
        }
    }
}
