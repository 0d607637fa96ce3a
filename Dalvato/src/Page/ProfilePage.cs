/*
 * Builds a profile screen showing the stored user's name, email, company, a masked password and a
 * list of roles, with captions taken from the data-access layer for the language saved in
 * application properties. init assembles the whole layout once, from the constructor; updateRoles
 * later refills only the roles area, which starts empty. Tapping the email or password row opens a
 * popup, and a shared flag blocks a second popup while one push is pending. Logout and confirmed
 * account deletion both clear the stored user id and roles, refresh the main page, then invoke the
 * callback given to the constructor, while a role request goes through Request.ChangeRole behind a
 * loading popup.
 */
using System;
using System.Collections.Generic;
using Dalvato;
using Dalvato.View;
using Dalvato.renrelor.web;
using Dalvato.request;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalvato.Page
{
    public class ProfilePage : ContentPage
    {
        /// <summary>
        /// Each label field holds the last row returned for the current language; if a query
        /// returns no rows the field stays null and the first .Text read from it in init throws
        /// NullReferenceException.
        /// </summary>
        MenuLabels menuLabels;
        ProfileLabels profilePageLabels;
        SignInLabels signInPageLabels;
        LoginLabels loginPageLabels;

        /// <summary>
        /// Kept as a field so updateRoles can clear and refill it after the rest of the page has
        /// been built.
        /// </summary>
        StackLayout rolesLayout;

        /// <summary>
        /// Shared by both popup methods: set before awaiting the push and cleared afterwards, so
        /// taps arriving while a push is awaited are ignored.
        /// </summary>
        private bool popUpShowed = false;

        /// <summary>
        /// Invoked by routeToProfile after logout; may be null, which the null-conditional call
        /// allows.
        /// </summary>
        private Action logoutCallback;

        public Action ActionChangeCallback;

        public ProfilePage(Action logoutCallback)
        {
            this.logoutCallback = logoutCallback;
            init();
        }

        private void init()
        {
            // The Properties indexer throws KeyNotFoundException when "language" has never been
            // stored, so that key must exist before this page is created.
            foreach (MenuLabels menu in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))

            {
                menuLabels = menu;
            }
            foreach (ProfileLabels profile in HomePage.dataAccess.GetProfileLabelsFromLanguage(Application.Current.Properties["language"] as string))

            {
                profilePageLabels = profile;
            }
            foreach (SignInLabels signIn in HomePage.dataAccess.GetSignInLabelsFromLanguage(Application.Current.Properties["language"] as string))

            {
                signInPageLabels = signIn;
            }
            foreach (LoginLabels login in HomePage.dataAccess.GetLoginLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                loginPageLabels = login;
            }

            // Used as the fixed page header above the divider rather than inside the scrolling
            // content.
            MyLabel lblLname = new MyLabel { TextColor = Color.FromHex("#ef6c0e"), VerticalOptions = LayoutOptions.Start, FontSize = 18, Text = profilePageLabels.LnameText};
            MyLabel lblName = new MyLabel { TextColor = Color.FromHex("#ef6c0e"), VerticalOptions = LayoutOptions.Start, FontSize = 18, Margin = new Thickness(16, 16, 16, 0), Text = profilePageLabels.FnameText + " " + profilePageLabels.LnameText };
            MyLabel lblSsoEmail = new MyLabel { TextColor = Color.FromHex("#ef6c0e"), VerticalOptions = LayoutOptions.Start, FontSize = 18, Margin = new Thickness(16, 16, 16, 0), Text = signInPageLabels.EmailText };
            MyLabel lblSsoCompany = new MyLabel { TextColor = Color.FromHex("#ef6c0e"), VerticalOptions = LayoutOptions.Start, FontSize = 18, Margin = new Thickness(16, 16, 16, 0), Text = signInPageLabels.CompanyText };
            MyLabel lblSsoPassword = new MyLabel { TextColor = Color.FromHex("#ef6c0e"), VerticalOptions = LayoutOptions.Start, FontSize = 18, Margin = new Thickness(16, 16, 16, 0), Text = signInPageLabels.PasswordText };
            MyLabel lblRoles = new MyLabel { TextColor = Color.FromHex("#ef6c0e"), VerticalOptions = LayoutOptions.Start, FontSize = 18, Margin = new Thickness(16, 16, 16, 0), Text = profilePageLabels.RolesText };



            MyLabel lblUserFname = new MyLabel { TextColor = Color.FromHex("#555"), VerticalOptions = LayoutOptions.Start, FontSize = 16, Text = "-" };
            MyLabel lblUserName = new MyLabel { TextColor = Color.FromHex("#555"), VerticalOptions = LayoutOptions.Start, Margin = new Thickness(16, 4, 16, 0), FontSize = 16, Text = "-" };

            // Read through the indexer, so a missing "name" key throws here; a stored value that
            // is not a string becomes null through "as" and the placeholder "-" stays.
            string name = Application.Current.Properties["name"] as string;
            if (name != null)
            {
                lblUserName.Text = name;
            }

            MyLabel lblEmail = new MyLabel { TextColor = Color.FromHex("#555"), VerticalOptions = LayoutOptions.Start, Margin = new Thickness(16, 4, 16, 0), FontSize = 16, Text = "-" };
            string email = Application.Current.Properties["email"] as string;
            if (email != null)
            {
                lblEmail.Text = email;
            }


            // Device.OnPlatform picks the edit icon on iOS and Android and an empty file source on
            // Windows Phone.
            Image imgEmail = new Image() { WidthRequest = 24, HeightRequest = 24, HorizontalOptions = LayoutOptions.End, Margin = new Thickness(16, 0, 16, 0), Source = Device.OnPlatform<ImageSource>(iOS: ImageSource.FromFile("edit.png"), Android: ImageSource.FromFile("edit.png"), WinPhone: ImageSource.FromFile("") )};

            StackLayout layoutSsoEmail = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Children = {
                    new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Children = { lblSsoEmail, lblEmail }},
                    imgEmail
                }
            };

            // The recognizer sits on the whole row, so tapping the caption, the address or the
            // icon all open the email popup.
            layoutSsoEmail.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => changeEmailPopup())
            }); MyLabel lblSsoCompanyCS = new MyLabel { TextColor = Color.FromHex("#555"), VerticalOptions = LayoutOptions.Start, Margin = new Thickness(16, 4, 16, 0), FontSize = 16, Text = "-" };
            // Company is checked with ContainsKey first, so a missing key leaves "-" instead of
            // throwing as the name and email reads would.
            if (Application.Current.Properties.ContainsKey("company"))
            {
                string company = Application.Current.Properties["company"] as string;
                if (company != null)
                {
                    lblSsoCompanyCS.Text = company;
                }
            }


            // The real password is never read; the row always shows this fixed mask and only
            // serves as a tap target.
            MyLabel lblPassword = new MyLabel { TextColor = Color.FromHex("#555"), VerticalOptions = LayoutOptions.Start, Margin = new Thickness(16, 4, 16, 0), FontSize = 16, Text = "******" };

            Image imgPassword = new Image() { WidthRequest = 24, HeightRequest = 24, HorizontalOptions = LayoutOptions.End, Margin = new Thickness(16, 0, 16, 0), 
                Source = Device.OnPlatform<ImageSource>(iOS: ImageSource.FromFile("edit.png"), Android: ImageSource.FromFile("edit.png"), WinPhone: ImageSource.FromFile("")) 
            };

            StackLayout layoutPassword = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Children = { lblSsoPassword, lblPassword }},
                    imgPassword
                }
            };

            layoutPassword.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                    changePasswordPopup())
            });

            Button btnLogout = new MyButton { Text = loginPageLabels.LogoutText, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(16, 32, 16, 8), Padding = new Thickness(16, 0, 16, 0), Command = new Command(() => logout()) };


            // English is the default; the four independent checks replace it for "it", "de", "es"
            // or "fr", and any other code, or a null language, keeps the English text.
            string deleteText = "Delete account in-app";
            if((Application.Current.Properties["language"] as string) == "it")
            {
                deleteText = "Elimina l'account in-app";
            }
            if ((Application.Current.Properties["language"] as string) == "de")
            {
                deleteText = "In-App-Konto löschen";
            }
            if ((Application.Current.Properties["language"] as string) == "es")
            {
                deleteText = "Eliminar cuenta en la aplicación";
            }
            if ((Application.Current.Properties["language"] as string) == "fr")
            {
                deleteText = "Supprimer le compte dans l'application";
            }
            MyLabel lblDelete = new MyLabel { TextColor = Color.FromHex("#ef6c0e"), VerticalOptions = LayoutOptions.Start, Margin = new Thickness(16, 4, 16, 16), FontSize = 16, Text = deleteText, HorizontalTextAlignment = TextAlignment.Center, MaxLines = 3 };
            StackLayout cancelLayout = new StackLayout
            {
                Children = {lblDelete}
            };

            // Tapping anywhere in this layout starts the confirmation flow in cancelAccount.
            cancelLayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => cancelAccount())
            });


            // Left empty here; rows appear only when updateRoles runs.
            rolesLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };

            ScrollView scrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Children = {
                        lblName,
                        lblUserName,
                        layoutSsoEmail,
                        lblSsoCompany, 
                        lblSsoCompanyCS,
                        layoutPassword,
                        lblRoles,
                        rolesLayout,
                        btnLogout,
                        cancelLayout
                    }
                }
            };

            // The header and divider sit outside the ScrollView, so they stay in place while the
            // profile details scroll beneath them.
            Content = new StackLayout
            {
                BackgroundColor = Color.FromHex("#ffffff"),
                VerticalOptions = LayoutOptions.Start,
                Children = {
                    lblLname,
                    new BoxView()
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        BackgroundColor = Color.Black,
                        HeightRequest = 0.5
                    },
                    scrollView
                }
            };
        }



        /// <summary>
        /// Pushes the registration page onto the navigation stack of the application's current main
        /// page, not this page's own stack.
        /// </summary>
        public async void openRegisterPage()
        {
            await App.Current.MainPage.Navigation.PushAsync(new RegisterPage());
        }


        /// <summary>
        /// Only "user_id" and "roles" are removed; Remove returns false for an absent key, so a
        /// repeated logout does not throw. Name, email and company stay in Properties.
        /// </summary>
        public void logout()
        {
            App.Current.Properties.Remove("user_id");
            App.Current.Properties.Remove("roles");
            App.mainPageCS.update();

            routeToProfile();
        }

        /// <summary>
        /// DisplayAlert returns true only for "Ok"; choosing "Cancel" leaves everything unchanged,
        /// while "Ok" runs exactly the same steps as logout.
        /// </summary>
        public async void cancelAccount()
        {
            bool accept = await App.Current.MainPage.DisplayAlert("Delete account", "Are you sure you want delete your in-app account?", "Ok", "Cancel", FlowDirection.LeftToRight);
            if (accept)
            {
                logout();
            }
        }

        /// <summary>
        /// The callback runs before the tab labels are refreshed, so any state it changes is in
        /// place when RefreshLabels reads it.
        /// </summary>
        public void routeToProfile()
        {
            logoutCallback?.Invoke();
            App.mainPageTabs.RefreshLabels();
        }

        /// <summary>
        /// Clearing first makes repeated calls idempotent; each role then adds two children, a row
        /// and a divider, so three roles give six children.
        /// </summary>
        public void updateRoles()
        {
            rolesLayout.Children.Clear();

            foreach(UserRole role in HomePage.dataAccess.GetUserRoles())
            {
                StackLayout layoutRole = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Padding = new Thickness(0, 2, 0, 2),
                    Children = {
                        new MyLabel { VerticalTextAlignment = TextAlignment.Center, TextColor = Color.FromHex("#555"), HorizontalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness(16, 4, 16, 0), FontSize = 18, Text = role.Name }
                    }
                };

                // The status chooses the trailing widget: "request" adds a waiting caption,
                // "not_active" a request button, "active" a check icon; any other status shows
                // only the role name.
                if (role.Status == "request")
                {
                    MyLabel lblWaiting = new MyLabel { TextColor = Color.FromHex("#555"), HorizontalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.End, Margin = new Thickness(16, 0, 16, 0), FontSize = 12, Text = profilePageLabels.WaitingText };
                    layoutRole.Children.Add(lblWaiting);
                }
                if (role.Status == "not_active")
                {
                    // CommandParameter passes role.Id, which Command<string> hands to changeRole
                    // as roleId.
                    MyButton btnRequestRole = new MyButton { HorizontalOptions = LayoutOptions.Center, FontSize = 12, Margin = new Thickness(16, 0, 16, 0), Padding = new Thickness(0, 0, 0, 0), Text = profilePageLabels.RolesReqText, Command = new Command<string>(changeRole), CommandParameter = role.Id };
                    layoutRole.Children.Add(btnRequestRole);
                }
                if (role.Status == "active")
                {
                    Image imgActive = new Image() { WidthRequest = 24, HeightRequest = 24, HorizontalOptions = LayoutOptions.End, Margin = new Thickness(16, 0, 16, 0), 
                        Source = Device.OnPlatform<ImageSource>(iOS: ImageSource.FromFile("check.png"), Android: ImageSource.FromFile("check.png"), WinPhone: ImageSource.FromFile("")),
                        VerticalOptions = LayoutOptions.Center
                    };
                    layoutRole.Children.Add(imgActive);
                }

                rolesLayout.Children.Add(layoutRole);
                BoxView box = new BoxView() { Color = Color.FromHex("#dddddd"), HeightRequest = 0.5, Margin = new Thickness(16, 0, 16, 0), HorizontalOptions = LayoutOptions.FillAndExpand };
                rolesLayout.Children.Add(box);
            }

        }

        /// <summary>
        /// The flag check and set happen synchronously before the first await, so a second tap on
        /// the UI thread sees true and returns immediately.
        /// </summary>
        public async void changePasswordPopup()
        {
            if (!popUpShowed)
            {
                popUpShowed = true;
                await this.Navigation.PushPopupAsync(new ChangePasswordPopup());
                popUpShowed = false;
            }
        }

        /// <summary>
        /// Shares popUpShowed with changePasswordPopup, so an email popup cannot start while a
        /// password popup push is pending, and the reverse.
        /// </summary>
        public async void changeEmailPopup()
        {
            if (!popUpShowed)
            {
                popUpShowed = true;
                await this.Navigation.PushPopupAsync(new ChangeEmailPopup());
                popUpShowed = false;
            }
        }

        public async void changeRole(string roleId)
        {
            // Read through the indexer, so this throws if no user is stored, for example after
            // logout has removed "user_id".
            var userId = Application.Current.Properties["user_id"] as string;

            // The loading popup push is not awaited, so the request starts without waiting for the
            // popup animation to finish.
            _ = this.Navigation.PushPopupAsync(new LoadingPopup());
            try
            {
                // onResult is handed to Request.ChangeRole as its result callback; the loading
                // popup is removed only after this await returns.
                await Request.ChangeRole(userId, roleId, onResult);
                _ = App.Current.MainPage.Navigation.PopPopupAsync();
            }
            catch(Exception)
            {

                // On any exception the loading popup is still removed before the connection alert
                // appears, so the user is not left behind a spinner.
                _ = App.Current.MainPage.Navigation.PopPopupAsync();
                _ = App.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok", FlowDirection.LeftToRight);
            }
        }

        /// <summary>
        /// Neither alert is awaited, so the AuthPage push below runs straight away whatever success
        /// is; the alert title is the only difference between the two branches.
        /// </summary>
        public async void onResult(bool success, string message)
        {
            if(!success)
            {
                App.Current.MainPage.DisplayAlert("Error", message, "Ok");
            }
            else
            {
                App.Current.MainPage.DisplayAlert("Complete", message, "Ok");
            }
            // AuthPage is placed as the Content of a new ContentPage and pushed onto the main
            // page's navigation stack.
            await App.Current.MainPage.Navigation.PushAsync(new ContentPage { Content = new AuthPage()});
        }
    }
}
