/*
 * Asks whether to go on to login, showing the product page's login-required message with Login and
 * Cancel buttons. Subscribers to OnRedirectionConfirmed are told only when Login is pressed, and
 * either button then pops the popup. Labels for the current language come from HomePage.dataAccess
 * when the popup is constructed.
 */
using System;
using Dalvato.renrelor.web;
using Dalvato.Page;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Dalvato.View
{
    public class RedirectConfirmationPopup : PopupPage
    {
        private ProductPageLabels productPageLabels;
        private LoginLabels loginPageLabels;

        /// <summary>
        /// Raised with empty args before the popup is popped, so handlers run while it is still
        /// showing.
        /// </summary>
        public event EventHandler OnRedirectionConfirmed;


        public RedirectConfirmationPopup()
        {
            Initialize();
        }


        private void Initialize()
        {
            // Loops keep the last label set of each kind; if either query returns nothing the
            // field stays null and building the labels below throws.
            foreach (var e in HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                this.productPageLabels = e;
            }

            foreach (var e in HomePage.dataAccess.GetLoginLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                this.loginPageLabels = e;
            }


            var stackLayout = new StackLayout
            {
                Padding = 5,
                Spacing = 0
            };


            var messageText = new MyLabel()
            {
                TextColor = Color.FromHex("#555"),
                FontSize = 16,
                Text = this.productPageLabels.LoginRequiredText,
                HorizontalOptions = LayoutOptions.Start
            };

            stackLayout.Children.Add(messageText);

            // Horizontal row aligned to the end, so Login and Cancel sit at the right side by side
            // with no spacing.
            var hStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Spacing = 0
            };

            var confirmButton = new Button
            {
                Text = this.loginPageLabels.LoginText,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                TextColor = Color.FromHex("#ef6c0e")
            };
            // Both buttons route to OnClose; true marks confirmation and false a plain cancel.
            confirmButton.Command = new Command(()=> {OnClose(true);});


            var cancel = new Button
            {
                Text = this.productPageLabels.CancelText,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                TextColor = Color.FromHex("#555")
            };
            cancel.Command = new Command(() => { OnClose(false); });


            hStack.Children.Add(confirmButton);
            hStack.Children.Add(cancel);
            stackLayout.Children.Add(hStack);

            // The frame pads 20 on the left and top only, and its 20-unit side margins keep the
            // card off the screen edges.
            var fr = new Frame 
            {
                BackgroundColor = Color.FromHex("#ffffff"),
                HasShadow = true,
                CornerRadius = 10,
                Margin = new Thickness(20, 0,20,0),
                Padding = new Thickness(20,20,0,0),
                VerticalOptions = LayoutOptions.Center,
                Content = stackLayout,
                
            };

            Content = fr;

        

        }


        private void OnClose(bool decision)
        {
            if (decision)
            {
                // The null-conditional invoke skips raising when nobody has subscribed.
                OnRedirectionConfirmed?.Invoke(this,System.EventArgs.Empty);
            }

            // Not awaited, so OnClose may return before the popup has finished closing.
            Application.Current.MainPage.Navigation.PopPopupAsync();
        }




    }
}
