/*
 * Builds a user registration page entirely in code, localized from the stored country and language
 * settings, and submits the filled-in form to the server. The constructor loads label sets and
 * roles from HomePage.dataAccess and lays out the entries, a multi-choice role picker, two
 * checkboxes and a submit button. The button runs Registration, which clears old errors, runs
 * validators that throw InvalidFieldException, and checks the privacy state. It then turns the
 * picker's selection flags into role Ids by position and calls SignIn. SignIn wraps Request.SignIn
 * in a loading popup and passes the outcome to OnSignInSuccess, so roles and the picker's flags
 * must stay index-aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvato.Controls;
using Dalvato.renrelor.web;
using Dalvato.Preferences;
using Dalvato.request;
using Dalvato.View;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dalvato.Page
{
    public class RegisterPage : ContentPage
    {
        MaterialEntry name;
        MaterialEntry surname;
        MaterialEntry email;
        MaterialEntry company;

        MaterialEntry password;
        MaterialEntry repeatPassword;

        /// <summary>
        /// Holds one selection flag per role, in the same order as the roles list, because
        /// Registration maps flags back to roles by index.
        /// </summary>
        MultiChoicePicker rolesPicker;

        MaterialEntry city;
        MaterialEntry region;
        MaterialEntry cap;
        MaterialEntry phone;

        CheckBoxText privacyCheckBox;
        CheckBoxText newsLetterCheckBox;

        MenuLabels menuLabels;
        SignInLabels signInPageLabels;
        /// <summary>
        /// Materialized once in the constructor so its order stays fixed and matches the picker's
        /// items.
        /// </summary>
        IList<Role> roles;
        PrivacyLabels privacyPageLabels;

        /// <summary>
        /// Language selects which label rows are loaded, and the whole object is sent with the
        /// sign-in request.
        /// </summary>
        Country country;

        public RegisterPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            TapGestureRecognizer backTapGestureRecognizer = new TapGestureRecognizer();
            backTapGestureRecognizer.Tapped += BackTapGestureRecognizerOnTapped;

            var back = new Image { Source = "ico_back", HeightRequest = 40, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start };
            back.GestureRecognizers.Add(backTapGestureRecognizer);

            var title = new Image { Source = "dalvato_logos", HeightRequest = 50, VerticalOptions=LayoutOptions.Center, HorizontalOptions=LayoutOptions.Start };

            var navigationBar = new NavigationBar();
            navigationBar.LeftToolbarItems.Add(back);
            navigationBar.CentralToolBarItems.Add(title);

            // Defaults to GB/en, then replaced by stored properties when present; a stored value
            // that is not a string becomes null through the as cast.
            country = new Country { Code = "GB", Language = "en" };
            if (Application.Current.Properties.ContainsKey("country"))
            {
                country.Code = Application.Current.Properties["country"] as string;
            }
            if (Application.Current.Properties.ContainsKey("language"))
            {
                country.Language = Application.Current.Properties["language"] as string;
            }
            // Keeps the last row returned for the language; if none is returned, menuLabels stays
            // null and reading CancelText for the picker below throws.
            foreach (var l in HomePage.dataAccess.GetMenuLabelFromLanguage(country.Language))
            {
                menuLabels = l;
            }
            // The page needs at least one sign-in label row for the language, since nearly every
            // text below is read from signInPageLabels.
            foreach (var s in HomePage.dataAccess.GetSignInLabelsFromLanguage(country.Language))
            {
                this.signInPageLabels = s;
            }
            roles = HomePage.dataAccess.GetRoles().ToList();
            // Builds parallel lists, one name and one false flag per role, so the picker starts
            // with nothing selected and index i always refers to roles[i].
            IList<bool> itemsSelected = new List<bool>();
            IList<string> rolesString = new List<string>();
            foreach (var item in roles)
            {
                rolesString.Add(item.Name);
                itemsSelected.Add(false);
            }
            foreach (var p in HomePage.dataAccess.GetPrivacyLabelsFromLanguage(country.Language))
            {
                this.privacyPageLabels = p;
            }
            var titleLabel = new MyLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#ffffff"),
                VerticalOptions = LayoutOptions.Start,
                FontSize = 18,
                Text = this.signInPageLabels.SignInText
            };
  
            var headerLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("#ef6c0e"),
                Padding = new Thickness(16, 16, 16, 16),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { titleLabel },
            };

            this.name = new MaterialEntry { Placeholder = this.signInPageLabels.FnameText, Margin = new Thickness(16, 16, 16, 0), ReturnType = ReturnType.Next };
            this.surname = new MaterialEntry { Placeholder = this.signInPageLabels.LnameText, Margin = new Thickness(16, 16, 16, 0), ReturnType = ReturnType.Next };
            this.email = new MaterialEntry { Placeholder = this.signInPageLabels.EmailText, Margin = new Thickness(16, 16, 16, 0), ReturnType = ReturnType.Next };
            this.company = new MaterialEntry { Placeholder = this.signInPageLabels.CompanyText, Margin = new Thickness(16, 16, 16, 0), ReturnType = ReturnType.Next };
            
            this.rolesPicker = new MultiChoicePicker
            {
                Title = this.signInPageLabels.UserTypeText,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = this.menuLabels.CancelText,
                PositiveButtonText = "Ok",
                ItemsSource = rolesString.ToList(),
                MultiSelected = itemsSelected
            };
            this.city = new MaterialEntry { Placeholder = "CITTÀ", Margin = new Thickness(16, 16, 16, 0), ReturnType = ReturnType.Next };
            this.region = new MaterialEntry { Placeholder = "PROVINCIA", Margin = new Thickness(16, 16, 16, 0), ReturnType = ReturnType.Next };
            this.cap = new MaterialEntry { Placeholder = "CAP", Margin = new Thickness(16, 16, 16, 0), ReturnType = ReturnType.Next };
            this.phone = new MaterialEntry { Placeholder = "TELEFONO", Margin = new Thickness(16, 16, 16, 0), ReturnType = ReturnType.Next };
            // These four extra entries stay hidden until at least one role is picked.
            StackLayout entryOnRoleSelectedLayout = new StackLayout
            {
            Children = { city, region, cap, phone },
            IsVisible = false
            };
	
            // Recomputes on any picker property change by OR-ing every flag; for example, flags
            // [false, true, false] make the block visible, and an empty role list keeps it hidden.
            this.rolesPicker.PropertyChanged += (sender, args) =>
            {
                bool anyRoleSelected=false;
                foreach (var b in rolesPicker.MultiSelected)
                {
                    anyRoleSelected |= b;
                }
                entryOnRoleSelectedLayout.IsVisible = anyRoleSelected;
            };

            this.password = new MaterialEntry { Placeholder = this.signInPageLabels.PasswordText, Margin = new Thickness(16, 16, 16, 0), IsPassword = true, ReturnType = ReturnType.Next };
            this.repeatPassword = new MaterialEntry { Placeholder = this.signInPageLabels.PasswordcText, Margin = new Thickness(16, 16, 16, 0), IsPassword = true };

            // Submitting runs Registration, which does all validation before any network call.
            var signInBtn = new MyButton
            {
                Text = this.signInPageLabels.SignInText,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(16, 32, 16, 8),
                Command = new Command(this.Registration)
            };

            // Tapping the checkbox text opens the privacy page rather than toggling the box.
            this.privacyCheckBox = new CheckBoxText
            {
                Margin = new Thickness(16, 16, 16, 0),
                Text = this.privacyPageLabels.PrivacyText,
                TextColor = Color.FromHex("#ef6c0e"),
                TextAction = new Command(this.ReadPrivacy)
            };

            this.newsLetterCheckBox = new CheckBoxText
            {
                Margin = new Thickness(16, 16, 16, 0),
                Text = this.signInPageLabels.NewsLetterText,
                TextColor = Color.FromHex("#555")
            };

            // Uses the app's safe-area insets as padding when they are known, otherwise no
            // padding.
            var contentLayout = new StackLayout
            {
                Children = {
                    navigationBar,
                    headerLayout,
                    new ScrollView
                    {
                        Content=new StackLayout
                        {
                            Children = {
                               name,  surname, email, company, rolesPicker, entryOnRoleSelectedLayout, password, repeatPassword, privacyCheckBox, newsLetterCheckBox, signInBtn
                            },
                        }
                    }
                },
                BackgroundColor = Color.FromHex("#ffffff"),
                Padding=App.SafeAreaInsets.IsEmpty ? new Thickness(0) : App.SafeAreaInsets
            };

            Content = contentLayout;
        }

        /// <summary>
        /// Runs the steps in a fixed order: clear old errors, validate fields, then check privacy.
        /// Because of the &amp;&amp; short-circuit, the privacy alerts only appear once every field
        /// check has passed.
        /// </summary>
        public void Registration()
        {
            ClearAllEntry();

            if (IsAllEntryValid() && ActionValidation())
            {
                List <string> chosenRolesString= new List<string>();
                IList<bool> chosenRoles = rolesPicker.MultiSelected;
                // Converts flags to Ids by position; for example, flags [true, false, true] over
                // roles A, B, C send the Ids of A and C.
                for (int i = 0; i < chosenRoles.Count; i++)
                {
                    if (chosenRoles[i])
                    {
                        chosenRolesString.Add(roles[i].Id);
                    }
                }
                // Notes are always sent empty, and the privacy flag is true here because
                // CheckPrivacyChecked has already passed.
                this.SignIn(name.Text, surname.Text, email.Text, password.Text, company.Text, city.Text, cap.Text, region.Text, phone.Text, "", this.newsLetterCheckBox.IsChecked, this.privacyCheckBox.IsChecked, country, chosenRolesString.ToArray());
            }
        }

        /// <summary>
        /// Shows a loading popup for the whole request and removes it on both the success path and
        /// the failure path. Any exception, not only network failures, ends in the same generic
        /// connection alert with the exception details discarded.
        /// </summary>
        public async void SignIn(string fname, string lname, string username, string password, string company, string city, string cap, string prov, string tel, string notes, bool newsletter, bool privacy, Country country, string[] permission)
        {
            await Navigation.PushPopupAsync(new LoadingPopup());
            try
            {
                // A stored token is optional; without one, null is passed on to Request.SignIn.
                string token = null;
                if (Application.Current.Properties.ContainsKey("token"))
                {
                    token = Application.Current.Properties["token"] as string;
                }
                // The result reaches the UI only through the OnSignInSuccess callback handed to
                // Request.SignIn.
                await Request.SignIn(fname, lname, username, password, company, city, cap, prov, tel, notes, newsletter, privacy, country, permission, token, this.OnSignInSuccess);
                await Application.Current.MainPage.Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.Navigation.PopPopupAsync();
                await Application.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok");
            }
        }

        /// <summary>
        /// Receives the server outcome: on success it pushes a new ContentPage whose content is an
        /// AuthPage, otherwise it shows the returned message.
        /// </summary>
        public async void OnSignInSuccess(bool access, String message)
        {
            if (access)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new ContentPage { Content = new AuthPage() });
            }
            else
            {
                DisplayAlert("Error", message, "Ok");
            }
        }

        /// <summary>
        /// Resets the error state of the six entries that the validators can mark, so that only the
        /// current attempt's error is shown.
        /// </summary>
        void ClearAllEntry()
        {
            name.clearError();
            surname.clearError();
            email.clearError();
            company.clearError();
            password.clearError();
            repeatPassword.clearError();
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, so at most one kind of error is
        /// shown per attempt. The order matters: EntryValidation guarantees a non-empty password
        /// before MinPasswordLength reads its Length. Every entry carried by the exception gets the
        /// message, so a password mismatch marks both password fields.
        /// </summary>
        bool IsAllEntryValid()
        {
            try
            {
                EntryValidation();
                IsEmailFormat();
                MinPasswordLength();
                PasswordsDoNotMatch();
                return true;
            }
            catch (InvalidFieldException e)
            {
                e.getEntries().ForEach((it) => { this.ShowError(it, e.Message); });
                return false;
            }
        }

        /// <summary>
        /// Both checks may show an alert; the second one runs only when the first one passes.
        /// </summary>
        bool ActionValidation()
        {
            return this.CheckPrivacyReaded() && this.CheckPrivacyChecked();
        }

        /// <summary>
        /// Checks five fields in a fixed order and reports only the first empty one. The message is
        /// the entry's placeholder, a space, and the localized mandatory text.
        /// </summary>
        void EntryValidation()
        {
            String mandatoryError = this.signInPageLabels.MandatoryText;
            
            if (string.IsNullOrEmpty(name.Text))
            {
                throw new InvalidFieldException(name.Placeholder + " "+mandatoryError, name);
            }
            else if (string.IsNullOrEmpty(surname.Text))
            {
                throw new InvalidFieldException(surname.Placeholder + " " + mandatoryError, surname);
            }
            else if (string.IsNullOrEmpty(email.Text))
            {
                throw new InvalidFieldException(email.Placeholder + " " + mandatoryError, email);
            }
            else if (string.IsNullOrEmpty(company.Text))
            {
                throw new InvalidFieldException(company.Placeholder + " " + mandatoryError, company);
            }
            else if (string.IsNullOrEmpty(password.Text))
            {
                throw new InvalidFieldException(password.Placeholder + " " + mandatoryError, password);
            }
        }

        void MinPasswordLength()
        {
            String passwordMinCharError = this.signInPageLabels.PasswordMinCharText;
            // Lengths below 6 fail: a 5-character password is rejected and a 6-character one
            // passes.
            if(password.Text.Length < 6)
            {
                throw new InvalidFieldException(passwordMinCharError, password);
            }
        }

        void PasswordsDoNotMatch()
        {
            String passwordMatchError = this.signInPageLabels.PasswordMatchErrText;
            // Uses an exact ordinal comparison, so a difference only in letter case counts as a
            // mismatch.
            if (password.Text != repeatPassword.Text)
            {
                throw new InvalidFieldException(passwordMatchError, password, repeatPassword);
            }
        }

        bool CheckPrivacyReaded()
        {
            // Passes only when the "policy_readed" property holds the string "true"; a missing
            // key, any other string, or a non-string value all count as unread.
            if (Application.Current.Properties.ContainsKey("policy_readed") && Application.Current.Properties["policy_readed"] as string=="true")
            {
                return true;
            }
            else
            {
                DisplayAlert(this.signInPageLabels.PrivacyPolicyText, this.signInPageLabels.PrivacyPolicyMsg1Text, "Ok");
                return false;
            }
        }

        /// <summary>
        /// Requires the privacy checkbox to be ticked and shows the localized reason when it is
        /// not.
        /// </summary>
        bool CheckPrivacyChecked()
        {
            if (this.privacyCheckBox.IsChecked)
            {
                return true;
            }
            else
            {
                DisplayAlert(this.signInPageLabels.PrivacyPolicyText, this.signInPageLabels.PrivacyPolicyMsg2Text, "Ok");
                return false;
            }
        }

        /// <summary>
        /// Runs after EntryValidation, so the email is known to be non-empty; its message is fixed
        /// English text, unlike the other errors, which are localized.
        /// </summary>
        void IsEmailFormat()
        {
            if (!Helper.IsValidEmail(email.Text))
            {
                throw new InvalidFieldException("Wrong email format.", email);
            }
        }

        void ShowError(MaterialEntry entry, String errorMessage)
        {
            entry.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Opens the privacy page with the localized body text, without awaiting the navigation.
        /// </summary>
        void ReadPrivacy()
        {
            Navigation.PushAsync(new PrivacyPage(this.privacyPageLabels.PrivacyBody));
        }

        /// <summary>
        /// Pops this page off the navigation stack.
        /// </summary>
        private async void BackTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }
    }
}
