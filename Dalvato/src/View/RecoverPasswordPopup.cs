/*
 * Asks for an address and requests a password recovery for it. On creation the popup loads menu,
 * login and recovery labels for the current language. It then builds a card with a title, an entry
 * and Send and Cancel buttons, wiring Send to recoverPassword and Cancel to closePopup.
 * recoverPassword closes this popup and shows a loading popup while Request.RecoverPassword runs.
 * onResult, passed to that call, reports success or error in an alert on the main page.
 */
using System;
using Dalvato.Page;

namespace Dalvato.View
{
    using Dalvato.renrelor.web;
    using Dalvato.request;
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;
    using Xamarin.Forms;

    class RecoverPasswordPopup : PopupPage
    {
        /// <summary>
        /// Each label field keeps the last set the data access returns; an empty result leaves it
        /// null and the label lookups below throw.
        /// </summary>
        private MenuLabels menuLabels;
        private LoginLabels loginPageLabels;
        private RecPassLabels recPassPopupLabels;

        private MaterialEntry emailEntry;
        private ContentPage contentPage;

        public RecoverPasswordPopup(ContentPage contentPage)
        {
            this.contentPage = contentPage;
            Initialize();
        }

        private void Initialize()
        {
            foreach (var e in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
            {
                menuLabels = e;
            }


            foreach (var e in HomePage.dataAccess.GetLoginLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                loginPageLabels = e;
            }

            foreach (var e in HomePage.dataAccess.GetRecPassLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                recPassPopupLabels = e;
            }


            var stackLayout = new StackLayout
            {
                Padding = 5
            };


            var forgotPassText = new MyLabel
            {
                TextColor = Color.FromHex("#ef6c0e"), FontSize = 18,
                Text = recPassPopupLabels.PassRecText,
                HorizontalOptions = LayoutOptions.Start
            };

            // The placeholder reuses the login page's username text.
            this.emailEntry = new MaterialEntry()
            {
                Placeholder = loginPageLabels.UsernameText, ReturnType = ReturnType.Done, HorizontalTextAlignment = TextAlignment.Start
            };



            stackLayout.Children.Add(forgotPassText);
            stackLayout.Children.Add(emailEntry);

            // EndAndExpand pushes the button pair to the right edge of the card.
            var hStack = new StackLayout(){Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand};
            
            var confirmButton = new Button
            {
                Text = recPassPopupLabels.SendText,
                BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = 0, TextColor = Color.FromHex("#ef6c0e"),
            };
            confirmButton.Command = new Command(recoverPassword);
       

                var cancel = new Button
                {
                    Text = menuLabels.CancelText, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = 0,TextColor = Color.FromHex("#555")
                };
            cancel.Command = new Command(closePopup);

            hStack.Children.Add(confirmButton);
            hStack.Children.Add(cancel);
            stackLayout.Children.Add(hStack);

            var fr = new Frame()
            {
                BackgroundColor = Color.FromHex("#ffffff"), HasShadow = true,
                CornerRadius = 10,
                Margin = new Thickness(20, 0, 20, 0),
                VerticalOptions = LayoutOptions.Center,
                Content = stackLayout,
            };

            Content = fr;
        }

        private void closePopup()
        {
            Application.Current.MainPage.Navigation.PopPopupAsync();
        }

        public async void recoverPassword()
        {
            // The text is captured first because this popup, with its entry, is popped on the next
            // line.
            var email = this.emailEntry.Text;
            Application.Current.MainPage.Navigation.PopPopupAsync();
            // The pop after the request, or in the catch, removes the topmost popup, which at that
            // point is this loading popup if nothing else was pushed.
            this.Navigation.PushPopupAsync(new LoadingPopup());
            try
            {
                await Request.RecoverPassword(email, onResult);
                Application.Current.MainPage.Navigation.PopPopupAsync();
            }
            catch (Exception)
            {
                // Any exception from the request ends with the loading popup removed and a fixed
                // connection alert that does not come from the labels.
                Application.Current.MainPage.Navigation.PopPopupAsync();
                Application.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok", FlowDirection.LeftToRight);


            }
        }

       

        /// <summary>
        /// Result callback handed to Request.RecoverPassword; both outcomes alert with the recovery
        /// title, choosing ErrorText on failure and SuccText on success.
        /// </summary>
        public void onResult(bool success, string message)
        {
            if (!success)
            {
                
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(this.recPassPopupLabels.PassRecText, this.recPassPopupLabels.ErrorText, "Ok");
                return;
            }

         

            Xamarin.Forms.Application.Current.MainPage.DisplayAlert(this.recPassPopupLabels.PassRecText, this.recPassPopupLabels.SuccText, "Ok");
        }



    }
}
