/*
 * Runs the app's startup data sync for a Xamarin.Forms tabbed page. initApp first fetches the
 * server's update stamps, then languages and countries. It works out the country and language from
 * stored application properties or the device UI culture. It then pulls labels, roles, support
 * text, manuals, products, academy, carousel, tour and UC lists through Request into the local
 * DataAccess store. Most downloads are wrapped so a failure is swallowed and startup carries on
 * with cached data, and the shared static dataAccess is created at the top of initApp before
 * getLastUpdates, which reads it, is called.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;

using Dalvato.renrelor.web;
using LocalDataAccess;
using Xamarin.Forms;
using Newtonsoft.Json;
using Dalvato.request;

namespace Dalvato.Page
{
    public class HomePage : TabbedPage
    {
        /// <summary>
        /// Shared static store, replaced with a new instance on each initApp call, so code reading
        /// it before initApp runs sees null.
        /// </summary>
        public static DataAccess dataAccess;
        public static SupportPageTabs supPage;
        MenuLabels menuLabels;
        public HomePage()
        {

        }

        public async Task initApp()
        {
            dataAccess = new DataAccess();
            // Defaults used when neither a stored property nor the device culture overrides the
            // code or language; this object is passed to every later Request call.
            Country initCountry = new Country {Code = "GB", Name = "United Kingdom", Language = "en"};
            
            // Can be null when the update check fails. A section whose stamp is already stored
            // then throws in its check and is skipped. A section with no stamp is still
            // downloaded, but saving its stamp throws, so it downloads again next start.
            LastUpdates lastUpdates = await getLastUpdates();

            try
            {
                /*
                 * languages
                 * countries
                 */
                await Request.SaveLanguageCountryAsync(true);
            }
            catch (Exception)
            {
                // The alert appears only when the local store has no countries or no languages to
                // fall back on; with cached data the failure passes silently.
                if (dataAccess.GetCountriesCount() <= 0 || dataAccess.GetLanguagesCount() <= 0)
                {
                    // UI calls such as DisplayAlert must run on the main thread, so the alert is
                    // posted there rather than shown from this async flow.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok");
                    });
                }                
            }

            if (!Application.Current.Properties.ContainsKey("country"))
            {
                // A culture name such as "en-GB" splits into "en" and "GB"; the region is the
                // two-letter part, so a script part such as "Hans" in "zh-Hans-CN" is passed over.
                // A neutral name such as "en" gives one part, so the country is left as the
                // default "GB" and nothing is stored, and detection runs again next start.
                string[] parts = CultureInfo.CurrentUICulture.Name.Split('-');
                string extracted = null;
                if (parts != null && parts.Length > 1)
                {
                    extracted = parts.Skip(1).FirstOrDefault(part => part.Length == 2);
                }                
                if (null != extracted)
                {
                    Application.Current.Properties["country"] = extracted;
                    initCountry.Code = extracted;
                }
            }
            else
            {
                // A previously stored country always takes priority over the device culture.
                initCountry.Code = Application.Current.Properties["country"] as string;
            }
            
            if (!Application.Current.Properties.ContainsKey("language"))
            {
                string[] parts = CultureInfo.CurrentUICulture.Name.Split('-');
                string extracted = null;
                if (parts != null && parts.Length > 0)
                {
                    // For "en-GB" this gives "en"; Split returns at least one element, so this
                    // branch runs for any culture name.
                    extracted = parts[0];
                }                
                if (null != extracted)
                {
                    Application.Current.Properties["language"] = extracted;
                    initCountry.Language = extracted;
                }

                // The culture's language code is checked against the local language table. When
                // several entries match, the loop leaves the last one's code in place. When none
                // match, both the property and initCountry fall back to "en".
                var languages = dataAccess.GetLanguageNameByCode(Application.Current.Properties["language"] as string);
                if (languages.Count() > 0)
                {
                    foreach (var language in languages)
                    {
                        Application.Current.Properties["language"] = language.Code;
                        initCountry.Language = language.Code;
                    }                    
                }
                else
                {
                    Application.Current.Properties["language"] = "en";
                    initCountry.Language = "en";
                }
            }
            else
            {
                // A previously stored language always takes priority over the device culture.
                initCountry.Language = Application.Current.Properties["language"] as string;
            }

            if (Application.Current.Properties.ContainsKey("language"))
            {
                // If any label group for the language, or the role list, is missing locally, the
                // label and tree downloads run outside a try, so a failure propagates out of
                // initApp. When everything is cached, the same downloads run but errors are
                // ignored and the cached labels stay in use.
                if (dataAccess.GetCountryPageLabelsFromLanguage(Application.Current.Properties["language"] as string).Count() <= 0 ||
                    dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string).Count() <= 0 ||
                    dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string).Count() <= 0 ||
                    dataAccess.GetLoginLabelsFromLanguage(Application.Current.Properties["language"] as string).Count() <= 0 ||
                    dataAccess.GetSignInLabelsFromLanguage(Application.Current.Properties["language"] as string).Count() <= 0 ||
                    dataAccess.GetProfileLabelsFromLanguage(Application.Current.Properties["language"] as string).Count() <= 0 ||
                    dataAccess.GetPrivacyLabelsFromLanguage(Application.Current.Properties["language"] as string).Count() <= 0 ||
                    dataAccess.GetSupportPageLabelsFromLanguage(Application.Current.Properties["language"] as string).Count() <= 0 ||
                    dataAccess.GetRoles().Count() <= 0)
                {
                    await Request.LabelPage(initCountry, true);

                    await Request.GetTreeL1(initCountry, true);
                }
                else {
                    try
                    {
                        await Request.LabelPage(initCountry, true);

                        await Request.GetTreeL1(initCountry, true);
                    }
                    catch (Exception)
                    {
                    }
                    
                }
            }

            try
            {
                // Roles are fetched on every start regardless of stamps, and a failure is ignored.
                await Request.GetRoles(initCountry, null, true);
            }
            catch (Exception)
            {
            }

            try
            {
                // Stamps are compared as strings: the section is refetched when no stamp is stored
                // or the stored one sorts before the server's. The new stamp is written only after
                // the download returns, so a failed download is retried on the next start.
                if (!Application.Current.Properties.ContainsKey("last_updates_support") ||
                    (Application.Current.Properties["last_updates_support"] as string).CompareTo(lastUpdates.Support) < 0)
                {
                    await Request.GetLabelSupport(initCountry, true);
                    
                    Application.Current.Properties["last_updates_support"] = lastUpdates.Support;
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // Unlike the other sections, a stored null stamp also triggers a download here
                // instead of throwing in CompareTo; manuals are requested for the chosen language.
                if (!Application.Current.Properties.ContainsKey("last_updates_html_manual") ||
                    Application.Current.Properties["last_updates_html_manual"] == null || 
                    (Application.Current.Properties["last_updates_html_manual"] as string).CompareTo(lastUpdates.Html_manuals) < 0)
                {
                    await Request.GetHTMLManuals20(initCountry, initCountry.Language, true);

                    Application.Current.Properties["last_updates_html_manual"] = lastUpdates.Html_manuals;
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // Same stamp rule as the support section, keyed on the products stamp.
                if (!Application.Current.Properties.ContainsKey("last_updates_products") ||
                    (Application.Current.Properties["last_updates_products"] as string).CompareTo(lastUpdates.Products) < 0)
                {
                    await Request.SaveProducts(initCountry, false);

                    Application.Current.Properties["last_updates_products"] = lastUpdates.Products;
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // Same stamp rule, keyed on the digital academy stamp.
                if (!Application.Current.Properties.ContainsKey("last_updates_digital_academy") ||
                    (Application.Current.Properties["last_updates_digital_academy"] as string).CompareTo(lastUpdates.Digitalacademy) < 0)
                {
                    await Request.GetDigitalAcademyList(initCountry, true);

                    Application.Current.Properties["last_updates_digital_academy"] = lastUpdates.Digitalacademy;
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // Same stamp rule, keyed on the carousel stamp.
                if (!Application.Current.Properties.ContainsKey("last_updates_carosel") ||
                    (Application.Current.Properties["last_updates_carosel"] as string).CompareTo(lastUpdates.Carousel) < 0)
                {
                    await Request.GetCarousel(initCountry, true);

                    Application.Current.Properties["last_updates_carosel"] = lastUpdates.Carousel;
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // Same stamp rule, keyed on the tour stamp.
                if (!Application.Current.Properties.ContainsKey("last_updates_tour") ||
                    (Application.Current.Properties["last_updates_tour"] as string).CompareTo(lastUpdates.Tour) < 0)
                {
                    await Request.GetTour(initCountry, true);

                    Application.Current.Properties["last_updates_tour"] = lastUpdates.Tour;
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // The UC list has no stamp check and is downloaded on every start.
                await Request.GetUCList(initCountry, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Downloads the server's update stamps into the local store and reads them back. On any
        /// failure it shows a connection alert and replaces App.homePage with a fresh HomePage on
        /// the main thread. It then returns null, so initApp continues without stamps.
        /// </summary>
        private async Task<LastUpdates> getLastUpdates()
        {
            try
            {
                // Updates the loading page's progress text before the network call.
                App.loadingPage.replaceDownloadDesc("Checking for new contents...");
                await Request.SaveLastUpdates();
                return dataAccess.GetLastUpdates();
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Connection error", "Check your connection and retry.", "Ok");
                    App.homePage = new HomePage();
                });                
                return null;
            }
        }
    }
}
