/*
 * Shows a popup with an entry for a new email and edit and cancel buttons, labelled from stored
 * texts for the current language. Edit closes this popup, shows a loading popup and sends the
 * typed address with the stored user id. The request reports back through onResult, which shows
 * its message and, on success, moves to the authentication page. A thrown exception removes the
 * loading popup and shows a connection alert.
 */
using System;
using Dalvato.request;
using Dalvato.renrelor.web;
using Dalvato.Page;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Dalvato.View {
    class ChangeEmailPopup : Rg.Plugins.Popup.Pages.PopupPage {

        ProfileLabels profilePageLabels;
        MenuLabels menuLabels;

        MaterialEntry emailEntry;

        public ChangeEmailPopup() {
            Initialize();
        }

        private void Initialize() {

            // Each loop keeps the last row returned for the language; the labels are used below
            // without a null check, so at least one row must exist. The "language" key is read
            // with the indexer, so it must already be stored.
            foreach (MenuLabels label in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string)) {
                menuLabels = label;
            }
            foreach (ProfileLabels label in HomePage.dataAccess.GetProfileLabelsFromLanguage(Application.Current.Properties["language"] as string)) {
                profilePageLabels = label;
            }

            StackLayout containerMain = new StackLayout();
            containerMain.Padding = 5;

            MyLabel title = new MyLabel {
                TextColor = Color.FromHex("#ef6c0e"),
                FontSize = 18,
                Text = profilePageLabels.MailChangeText,
                HorizontalOptions = LayoutOptions.Start
            };

            emailEntry = new MaterialEntry {
                Placeholder = profilePageLabels.MailChangeNewText,
                ReturnType = ReturnType.Done,
                HorizontalTextAlignment = TextAlignment.Start
            };

            containerMain.Children.Add(title);
            containerMain.Children.Add(emailEntry);

            StackLayout buttonContainer = new StackLayout() {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            Button edit = new Button {
                Text = profilePageLabels.EditText,
                TextColor = Color.FromHex("#ef6c0e"),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                Command = new Command(changeEmail)
            };

            Button cancel = new Button {
                Text = menuLabels.CancelText,
                TextColor = Color.FromHex("#555"),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                Command = new Command(closePopup)
            };

            buttonContainer.Children.Add(edit);
            buttonContainer.Children.Add(cancel);

            containerMain.Children.Add(buttonContainer);

            Frame frame = new Frame {
                BackgroundColor = Color.FromHex("#ffffff"),
                HasShadow = true,
                CornerRadius = 10,
                Margin = new Thickness(20, 0, 20, 0),
                VerticalOptions = LayoutOptions.Center,
                Content = containerMain
            };

            Content = frame;
        }

        private void closePopup() {
            Application.Current.MainPage.Navigation.PopPopupAsync();
        }

        public async void changeEmail() {

            string email = emailEntry.Text;
            string id = Application.Current.Properties["user_id"] as string;
            // Closes the edit popup before the request so only the loading popup shows meanwhile;
            // this pop and the push below are not awaited.
            Application.Current.MainPage.Navigation.PopPopupAsync();

            Navigation.PushPopupAsync(new LoadingPopup());
            try {
               
                await Request.ChangeEmail(id, email, onResult);
                // Removes the loading popup once the awaited request returns, whatever result
                // onResult was given.
                Application.Current.MainPage.Navigation.PopPopupAsync();

            } catch (Exception) {
                // Any exception from the request, whatever its cause, is reported as a connection
                // problem.
                Application.Current.MainPage.Navigation.PopPopupAsync();
                Application.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok", FlowDirection.LeftToRight);
            }
        }

        /// <summary>
        /// Callback passed to Request.ChangeEmail: failure only shows the message, while success
        /// also pushes a page so the user signs in again.
        /// </summary>
        public void onResult(bool success, string message) {
            if (!success) {
                // This popup has already been popped, so the alert goes through the main page.
                Application.Current.MainPage.DisplayAlert("Error", message, "Ok");
                return;
            }

            Application.Current.MainPage.DisplayAlert("Complete", message, "Ok");
            // AuthPage is a view, so it is wrapped in a new ContentPage pushed on the main
            // navigation stack.
            Application.Current.MainPage.Navigation.PushAsync(new ContentPage { Content = new AuthPage() });

        }
    }
}
