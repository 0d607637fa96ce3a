/*
 * Shows either the login form or the user's profile, depending on whether a user_id is stored in
 * the application properties, by borrowing the Content of a LoginPage or ProfilePage. After a
 * login the callback rebuilds the view through Init, so it flips to the profile. When the profile
 * is shown, the user's roles are fetched on the main thread and the profile is then told to update
 * them; a failure shows a connection alert.
 */
using System;
using System.Threading.Tasks;
using Dalvato.env;
using Dalvato.renrelor.web;
using Dalvato.request;
using Xamarin.Forms;

namespace Dalvato.Page {

	public class AuthPage : ContentView {

		ContentPage page;
        readonly Action loginCallback;
		public Action ActionChangeCallback;

        public AuthPage() {
            loginCallback = reloadPageContent;
            Init();
        }

        public AuthPage(Action loginCallback) {
            // Used when the view is pushed as a secondary screen: on success it pops that screen,
            // broadcasts SecondaryLoginSuccess, then runs the caller's callback, which may be
            // null.
            this.loginCallback = () => {
                Application.Current.MainPage.Navigation.PopAsync();
                MessagingCenter.Send<AuthPage, object>(this, "SecondaryLoginSuccess", null);
                loginCallback?.Invoke();
            };
            Init();
        }

        public void Init() {
            if(!Application.Current.Properties.ContainsKey("user_id"))
                page = new LoginPage(loginCallback);
            else {
                Application.Current.Properties["policy_readed"] = "false";
                page = new ProfilePage(reloadPageContent);
            }
                
			// Device.OnPlatform takes iOS, Android and Windows values in that order, so only iOS
			// gets 20 units of top padding.
			Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);
			Content = page.Content;
			OnAppearing();
		}

		/// <summary>
		/// Not a lifecycle override: Init calls it directly, so the role request runs on every
		/// rebuild that ends on the profile.
		/// </summary>
		protected virtual void OnAppearing() {
            if (page is ProfilePage) {
                Device.BeginInvokeOnMainThread(async () => {
                    try {
                        await getUserRole();
                        ((ProfilePage)this.page).updateRoles();
                    } catch (Exception){
                        Application.Current.MainPage.DisplayAlert("Connection error", "User roles cannot be correctly loaded. Check your connection and retry.", "Ok", FlowDirection.LeftToRight);
                    }
                });
            }
            
        }

		private async Task getUserRole() {
            // GB and en are used unless a country or language is stored in the application
            // properties.
            Country c = new Country() {
                Code = "GB",
                Language = "en"
            };
            if (Application.Current.Properties.ContainsKey("country")) {
                c.Code = Application.Current.Properties["country"] as string;
            }
            if (Application.Current.Properties.ContainsKey("language")) {
                c.Language = Application.Current.Properties["language"] as string;
            }
          
			await Request.GetRoles(c, Application.Current.Properties["user_id"] as string, true);
		}

		public void reloadPageContent() {
			Init();
			if(ActionChangeCallback != null) {
				ActionChangeCallback();
			}
		}
	}

}
