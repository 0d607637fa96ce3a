/*
 * Shows a popup with old, new and repeated password entries, labelled from stored texts for the
 * current language. Edit first checks that the new and repeated entries match, marking both with
 * an error if not. Otherwise it closes this popup, shows a loading popup and sends both passwords
 * with the stored user id. The callback shows the message and, on success, drops the stored user
 * id and roles and pushes the authentication page. A thrown exception removes the loading popup
 * and shows a connection alert.
 */
using System;
using Dalvato.request;
using System.Collections.Generic;
using Dalvato.renrelor.web;
using Dalvato.Page;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Dalvato.View {
    class ChangePasswordPopup : Rg.Plugins.Popup.Pages.PopupPage {

        ProfileLabels profilePageLabels;
        MenuLabels menuLabels;
        SignInLabels signPageLabels;

        MaterialEntry oldPass;
        MaterialEntry newPass;
        MaterialEntry repeatPass;

        public ChangePasswordPopup() {
            Initialize();
        }

        private void Initialize() {

            // Each lookup keeps the last row for the stored language; the sign-in labels only
            // supply the mismatch error text.
            foreach (MenuLabels label in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string)) {
                menuLabels = label;
            }
            foreach (ProfileLabels label in HomePage.dataAccess.GetProfileLabelsFromLanguage(Application.Current.Properties["language"] as string)) {
                profilePageLabels = label;
            }
            foreach(SignInLabels label in HomePage.dataAccess.GetSignInLabelsFromLanguage(Application.Current.Properties["language"] as string) ) {
                signPageLabels = label;
            }

            StackLayout containerMain = new StackLayout();
            containerMain.Padding = 5;

            MyLabel title = new MyLabel {
                TextColor = Color.FromHex("#ef6c0e"),
                FontSize = 18,
                Text = profilePageLabels.PswChangeText,
                HorizontalOptions = LayoutOptions.Start
            };

            oldPass = new MaterialEntry {
                Placeholder = profilePageLabels.PswChangeOldText,
                ReturnType = ReturnType.Done,
                HorizontalTextAlignment = TextAlignment.Start,
                IsPassword = true
            };

            newPass = new MaterialEntry {
                Placeholder = profilePageLabels.PswChangeNewText,
                ReturnType = ReturnType.Done,
                HorizontalTextAlignment = TextAlignment.Start,
                IsPassword = true
            };

            repeatPass = new MaterialEntry {
                Placeholder = profilePageLabels.PswChangeConfText,
                ReturnType = ReturnType.Done,
                HorizontalTextAlignment = TextAlignment.Start,
                IsPassword = true
            };

            containerMain.Children.Add(title);
            containerMain.Children.Add(oldPass);
            containerMain.Children.Add(newPass);
            containerMain.Children.Add(repeatPass);

            StackLayout buttonContainer = new StackLayout(){ Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand  };

            Button edit = new Button {
                Text = profilePageLabels.EditText,
                TextColor = Color.FromHex("#ef6c0e"),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                Command = new Command(changePassword)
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

        public async void changePassword() {
            // Plain ordinal comparison: "Abc" and "abc" differ, while two blank entries match and
            // go on to the request.
            if (newPass.Text != repeatPass.Text) {
                // These error texts are not cleared here, so they stay after a later matching
                // attempt.
                newPass.ErrorMessage = signPageLabels.PasswordMatchErrText;
                repeatPass.ErrorMessage = signPageLabels.PasswordMatchErrText;
                return;
            }
            string id = Application.Current.Properties["user_id"] as string;
            // The popup closes only after the match check passes, so on a mismatch it stays open
            // showing the errors.
            Application.Current.MainPage.Navigation.PopPopupAsync();

            Navigation.PushPopupAsync(new LoadingPopup());
            try {
                await Request.ChangePassword(id, oldPass.Text, newPass.Text, onResult);
                // Removes the loading popup once the awaited request returns, on either result.
                Application.Current.MainPage.Navigation.PopPopupAsync();

            } catch (Exception) {
                // Any exception from the request is reported as a connection problem.
                Application.Current.MainPage.Navigation.PopPopupAsync();
                Application.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok", FlowDirection.LeftToRight);
            }
        }

        private void clearAllEntry() {
            oldPass.clearError();
            newPass.clearError();
            repeatPass.clearError();
        }

        /// <summary>
        /// Callback passed to Request.ChangePassword: failure only shows the message, while success
        /// also logs the user out.
        /// </summary>
        public void onResult(bool success, string message) {
            if (!success) {
                Application.Current.MainPage.DisplayAlert("Error", message, "Ok");
                return;
            }

            Application.Current.MainPage.DisplayAlert("Complete", message, "Ok");
            logout();
        }

        private async void logout() {
            // Only the user id and roles are removed; the token, name, email and company keys stay
            // in the properties.
            Application.Current.Properties.Remove("user_id");
            Application.Current.Properties.Remove("roles");
            // AuthPage is pushed wrapped in a new ContentPage on top of the current stack.
            await Application.Current.MainPage.Navigation.PushAsync(new ContentPage {
                Content = new AuthPage()
            });
        }
    }
}
