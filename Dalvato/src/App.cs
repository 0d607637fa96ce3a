/*
 * Runs the app's startup: a loading page appears at once, then the home page, app-wide styles and
 * a tabbed navigation page are prepared asynchronously. A stored "tour_completed" property decides
 * what comes next. If it is absent, a tour page runs first and hands over to the navigation page
 * through a callback. Otherwise the navigation page is shown directly. Static fields expose the
 * created pages to other code, and a messaging subscription stores each new push token and sends
 * it to the server along with the previous one.
 */
using System;
using System.Threading.Tasks;
using Dalvato.Page;
using Xamarin.Forms;
using Sharpnado.Tabs;
using Dalvato.request;
using Dalvato.utils;

namespace Dalvato
{
    public class App : Application
    {

        public static HomePage homePage;
        public static MainPageCS mainPageCS;

        public static MainPageTabs mainPageTabs;

        private NavigationPage navigationPage;

        public static LoadingExplainPage loadingPage;

        public static Thickness SafeAreaInsets { get; set; }

        public App(String entryPoint = "main")
        {
            // Registered before the async page work starts, so the handler is in place from the
            // beginning.
            RegisterMessageToken();

            loadingPage = new LoadingExplainPage();
            // The loading page stays on screen until initApp replaces MainPage, and it is also the
            // page that shows initApp's error alert if startup fails early.
            MainPage = loadingPage;

            try
            {
                // initApp is not awaited, so the constructor returns once initApp's first await
                // yields.
                initApp(entryPoint);
            } catch (Exception ex)
            {

            }
        }


        protected async Task initApp(String entryPoint)
        {
            try
            {
                homePage = new HomePage();
                // The home page must finish its own initialization before MainPageCS is built from
                // it.
                await homePage.initApp();
                
                mainPageCS = new MainPageCS(homePage);
                mainPageCS.update();

                Style labelStyle = new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter()
                        {
                            // The same font file is used on iOS and Android, while WinPhone gets
                            // null and keeps its default font.
                            Property = Label.FontFamilyProperty,
                            Value = Device.OnPlatform(
                                iOS: "Raleway-Regular.ttf#Raleway-Regular",
                                Android: "Raleway-Regular.ttf#Raleway-Regular",
                                WinPhone: null)
                        }
                    }
                };

                Style stackLayoutStyle = new Style(typeof(StackLayout))
                {
                    Setters =
                    {
                        new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Color.FromHex("#ffffff")
                        }
                    }
                };

                // Replacing the dictionary drops any earlier resources. The two styles are added
                // without keys, so they apply implicitly to every Label and StackLayout.
                Resources = new ResourceDictionary();

                Resources.Add(labelStyle);
                Resources.Add(stackLayoutStyle);

                Application.Current.Resources["appColor"] = "#ef6c0e";

                Initializer.Initialize(true, true);
                Sharpnado.Shades.Initializer.Initialize(false);

                mainPageTabs = new MainPageTabs();

                navigationPage = new NavigationPage(mainPageTabs)
                {
                    BarBackgroundColor = Color.FromHex("#ffffff"),
                    BarTextColor = Color.FromHex("#ef6c0e"),
                    Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0) : App.SafeAreaInsets
                };


                // Only the key's presence matters; its value is never read.
                if (!Application.Current.Properties.ContainsKey("tour_completed"))
                {
                    MainPage = new TourPage(applyMainPageTabs); //TourPage is the startup page when the app is opened for the first time
                }
                else
                {
                    applyMainPageTabs(entryPoint);
                }
            }catch (Exception ex)
            {
                // The start cannot go on: the page on screen says so.
                await MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok");
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        private void RegisterMessageToken()
        {
            // On the first message no token is stored yet, so oldToken stays null when it is sent.
            MessagingCenter.Subscribe<Xamarin.Forms.Application, string>(Application.Current, "firebaseToken", async (sender, token) =>
            {
                string oldToken = null;

                if (Current.Properties.ContainsKey("token"))
                {
                    oldToken = Current.Properties["token"] as string;
                }

                Current.Properties["token"] = token;

                await Request.SendFirebaseToken(token, oldToken, true);
            });
        }

        private void applyMainPageTabs()
        {
            MainPage = navigationPage;
        }

        /// <summary>
        /// Both overloads show the navigation page built in initApp, so they must only run after it
        /// exists.
        /// </summary>
        private void applyMainPageTabs(String entryPoint)
        {
            MainPage = navigationPage;
        }
    }
}
