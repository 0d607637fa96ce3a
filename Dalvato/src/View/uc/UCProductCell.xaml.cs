/*
 * Turns a tap on a product cell into navigation. The bound UCProduct is captured whenever the
 * binding context changes. On tap, its trimmed name is saved as the page-title preference, and a
 * BasePage wrapping a ProductsPage for its part number is pushed onto the main page's navigation
 * stack.
 */
using Dalvato.Constants;
using Dalvato.Page;
using Dalvato.Page.Base;
using Dalvato.renrelor.web;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.View.uc
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UCProductCell : StackLayout
    {

        private UCProduct ucProduct;

        public UCProductCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            try
            {
                // A context that is not a UCProduct throws here and the exception is swallowed, so
                // the previously captured product stays; a null context casts to null.
                ucProduct = (UCProduct)BindingContext;
            }
            catch (Exception)
            {
            }
            base.OnBindingContextChanged();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Taps that arrive before any product is bound are ignored.
            if(ucProduct != null)
            {
                Xamarin.Essentials.Preferences.Set(ApplicationPreferences.PageTitle, ucProduct.Name.Trim());
                navigateToProductPage(ucProduct.PartNumber);
            }
        }

        private async void navigateToProductPage(string productNumber)
        {
            BasePage p = new BasePage
            {
                Content = new ProductsPage(productNumber),
                Title = "Testing title"
            };

            await Application.Current.MainPage.Navigation.PushAsync(p);
        }
    }
}
