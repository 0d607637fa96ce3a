/*
 * Each time the page appears, it resets the switcher to its first item and saves its title to
 * preferences and the navigation bar. It then loads the support labels for the current language
 * and publishes the two tab labels, upper-cased, as application resources.
 */
using Dalvato.Constants;
using Dalvato.renrelor.web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportPageTabs : ContentPage
    {
        private int _selectedViewModelIndex;
        private SupportPageLabels supportPageLabels;

        public int SelectedViewModelIndex
        {
            get { return _selectedViewModelIndex; }
            set { _selectedViewModelIndex = value; }
        }

        public SupportPageTabs()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Switcher.SelectedIndex = 0;
            Xamarin.Essentials.Preferences.Set(ApplicationPreferences.PageTitle, Title);
            NavigationBar.Title = this.Title;

            // When several label sets come back for the language, only the last one is kept.
            foreach (var item in HomePage.dataAccess.GetSupportPageLabelsFromLanguage
              (Application.Current.Properties["language"] as string))
            {
                supportPageLabels = item;
            }

            // The upper-cased texts replace any earlier values under these resource keys.
            Application.Current.Resources["labelTech"] = supportPageLabels.LabelTech.ToUpper();
            Application.Current.Resources["labelComm"] = supportPageLabels.LabelComm.ToUpper();
        }
    }
}
