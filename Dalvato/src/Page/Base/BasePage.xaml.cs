/*
 * Base page whose constructor loads its XAML layout, then hides the navigation bar and back
 * button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.Page.Base
{
    public partial class BasePage : ContentPage
    {
        public BasePage()
        {
            InitializeComponent();
            // These attached settings take effect only when the page is hosted inside a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
