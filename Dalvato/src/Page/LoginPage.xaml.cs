/*
 * Builds the sign-in screen in code and runs the login round trip. init loads the menu and login
 * label rows for the stored language and uses them as the text of two entries, a forgot-password
 * link, a login button and a register link. The button clears field errors, shows a loading popup
 * and awaits Request.Login, passing the stored token and onLoginSuccess as the result handler.
 * Success rebuilds the main page and runs the optional callback, while a rejection marks both
 * fields. An exception instead closes the popup and shows a connection alert.
 */
using System;
using Dalvato.View;
using Device = Xamarin.Forms.Device;
using Application = Xamarin.Forms.Application;
using ScrollView = Xamarin.Forms.ScrollView;
using Dalvato.renrelor.web;
using Dalvato.request;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Dalvato.Page
{
    public class LoginPage : ContentPage
    {
        MenuLabels menuLabels;
        LoginLabels loginPageLabels;

        MaterialEntry username;
        MaterialEntry password;

        bool popUpShowed = false;

        /// <summary>
        /// Optional action run after a successful login; it is null when the parameterless
        /// constructor is used, and is then skipped.
        /// </summary>
        Action loginCallback;

        public LoginPage(){
            init();
        }
        public LoginPage( Action loginCallback ){
            this.loginCallback = loginCallback;
            init();
        }
        void init(){
            // Each loop keeps only the last row returned. The "language" property must already be
            // set and have at least one row; otherwise loginPageLabels stays null and the
            // placeholder lookups below throw.
            foreach (MenuLabels menuLabel in HomePage.dataAccess.GetMenuLabelFromLanguage((string)Application.Current.Properties["language"]))
            {
                menuLabels = menuLabel;
            }
            foreach (LoginLabels loginLabel in HomePage.dataAccess.GetLoginLabelsFromLanguage((string)Application.Current.Properties["language"]))
            {
                loginPageLabels = loginLabel;
            }

            username = new MaterialEntry(){
                Placeholder = loginPageLabels.UsernameText,
                Margin = new Thickness(16,16,16,0),
                ReturnType = ReturnType.Next
            };

            password = new MaterialEntry(){
                Placeholder= loginPageLabels.PasswordText,
                Margin = new Thickness(16,16,16,16),
                IsPassword = true
            };

            var forgotPasswordLabel = new MyLabel(){
                Text = loginPageLabels.PasswordForgText,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#ef6c0e")
            };

            var forgotPasswordStack = new StackLayout {
                Children = {
                    forgotPasswordLabel
                }
            };
            // The tap recognizer sits on the stack rather than the label, so the layout area
            // around the text also responds.
            forgotPasswordStack.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(recoverPass)
            });

            var loginButton = new MyButton()
            {
                Text = loginPageLabels.LoginText,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(16,32,16,8),
                Command = new Command(login)
            };
            var newRegisterStack = new StackLayout{
                GestureRecognizers = {
                    new TapGestureRecognizer
                    {
                        Command = new Command(openRegisterPage)
                    }
                }
            };
            var newRegister = new MyLabel(){
                Text = loginPageLabels.NewRegText,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#ef6c0e")
            };
            newRegisterStack.Children.Add(newRegister);

            var content = new StackLayout{
                Children = {
                    new ScrollView{
                        Content = new StackLayout{
                            Children = {
                                username,
                                password,
                                forgotPasswordStack,
                                loginButton,
                                newRegisterStack
                            }
                        }
                    }
                }
            };

            Content = new StackLayout
            {
                Children = {
                    content
                },
                BackgroundColor = Color.FromHex("#ffffff")
            };

        }

        public async void openRegisterPage(){
            // Exceptions from the push are swallowed, so a failed navigation leaves the user on
            // the login form.
            try{
                await Application.Current.MainPage.Navigation.PushAsync(new RegisterPage());
            }
            catch(Exception e ){
            }

        }

        public void login() {
            // Errors are cleared first so a previous wrong-credentials message does not linger
            // during the new attempt.
            username.clearError();
            password.clearError();

            login(username.Text, password.Text);
        }

        public async void login(string username, string password)
        {
            PopupPage loadingPopup = new LoadingPopup();
            // The loading popup stays up until Request.Login and the label refresh finish; both
            // the success path and the catch path pop it.
            await Navigation.PushPopupAsync(loadingPopup);

            try{
                string fcmToken = null;
                // The token is optional: when no "token" property exists, or its value is not a
                // string, null is sent.
                if( Application.Current.Properties.ContainsKey("token") ){
                    fcmToken = Application.Current.Properties["token"] as string;
                }
                await Request.Login(username,password,fcmToken, onLoginSuccess);
                // Tab titles are re-read after the request, so the profile tab picks up a "name"
                // property if one is now stored.
                App.mainPageTabs.RefreshLabels();
                await Navigation.PopPopupAsync();
            }
            catch (Exception e)
            {
                // Cleanup is queued on the main thread, which UI calls require. It closes the
                // loading popup through the main page and shows a fixed English alert rather than
                // a localized one.
                Device.BeginInvokeOnMainThread(async () => {
                    await Application.Current.MainPage.Navigation.PopPopupAsync();
                    await Application.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok", FlowDirection.LeftToRight);
                });
            }
        }

        public async void recoverPass() {
            // The flag is set only while the push is awaited, so repeated taps during that time
            // cannot open a second recovery popup.
            if(!popUpShowed){
                popUpShowed = true;
                
                PopupPage popup = new RecoverPasswordPopup(this);
                
                await Navigation.PushPopupAsync(popup);
                
                popUpShowed = false;
            }
        }

        /// <summary>
        /// Passed to Request.Login as its result handler. An access value of false is treated as
        /// wrong credentials, and the same localized message is shown under both fields.
        /// </summary>
        public async void onLoginSuccess(bool access) {

            if (access) {
                // The main page is rebuilt before the callback runs, so the callback sees the
                // refreshed menu and detail.
                App.mainPageCS.update();

                if(this.loginCallback != null)
                    this.loginCallback();

            } else {
                username.ErrorMessage = loginPageLabels.WrongUserPassText;
                password.ErrorMessage = loginPageLabels.WrongUserPassText;
            }
        }
    }
}
