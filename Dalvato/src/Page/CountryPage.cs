/*
 * Builds a settings view where the user picks a country and a language. Both are kept in
 * Application.Current.Properties as codes, while the pickers show display names. Init turns the
 * stored codes, or codes taken from the device UI culture, into names through HomePage.dataAccess,
 * then loads the localized labels for the language and fills both pickers. The Save button stays
 * disabled until the selection differs from the loaded values. savePreferences then stores the new
 * codes, runs a fixed series of Request calls for the country, refreshes the tab labels and calls
 * ActionChangeCallback. OnAppearing reapplies the labels for the current language.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalvato.renrelor.web;
using Dalvato.request;
using Dalvato.View;
using Dalvato.View.interfaces;
using LocalDataAccess;
using Xamarin.Forms;

/**
 * This files contains the View (Page) of the countries settings
 */
namespace Dalvato.Page
{
    public class CountryPage : ContentView
    {
        private Picker countryPicker;
        private Picker languagePicker;
        private Label countryText;
        private Label languageText;
        private Button saveButton;
        /// <summary>
        /// Display names, not codes, of the language and country that the pickers are compared
        /// with; they are set in Init and replaced after a save.
        /// </summary>
        private string currentLang;
        private string currentCountry;
        /// <summary>
        /// Spinner shown in place of the Save button while savePreferences runs; see showLoad.
        /// </summary>
        private ActivityIndicator load;
        /// <summary>
        /// Last label row returned for the stored language; every text in the view comes from it.
        /// </summary>
        private CountryPageLabels countryPageLabels;

        /// <summary>
        /// Invoked with no arguments once a save has finished and the tab labels have been
        /// refreshed; when it is null it is skipped.
        /// </summary>
        public Action ActionChangeCallback;
        public CountryPage()
        {
            this.Init();
        }

        /**
         * Initialize the View
         */
        public void Init()
        {
            
            // HomePage's static data access must already be set, since every lookup in this method
            // goes through it.
            DataAccess dataAccess = HomePage.dataAccess;
            // With no saved country, the code falls back to the region part of the UI culture
            // name, e.g. "fr-BE" gives "BE" and "zh-Hans-CN" gives "CN". A neutral culture such as
            // "fr" has no region, so no country is stored and currentCountry stays null.
            if (!Application.Current.Properties.ContainsKey(Constants.ApplicationPreferences.country))
            {
                string[] languageCountry = CultureInfo.CurrentUICulture.Name.Split('-');
                string country = null;
                if(languageCountry != null && languageCountry.Length > 1)
                {
                    country = languageCountry.Skip(1).FirstOrDefault(part => part.Length == 2);
                }

                if (country != null)
                {
                    Application.Current.Properties[Constants.ApplicationPreferences.country] = country;
                    // When several countries share the code, the loop leaves the name of the last
                    // one; when none matches, currentCountry stays null.
                    IEnumerable<Country> countries = dataAccess.GetCountryNameByCode(Application.Current.Properties[Constants.ApplicationPreferences.country] as String);
                    foreach (Country c in countries)
                    {
                        currentCountry = c.Name;
                    }
                }
            } 
            else
            {
                // The stored value is a code, looked up here to get the display name that the
                // picker shows.
                IEnumerable<Country> countries = dataAccess.GetCountryNameByCode(Application.Current.Properties[Constants.ApplicationPreferences.country] as String);
                foreach (Country c in countries)
                {
                    currentCountry = c.Name;
                }

            }

            if (!Application.Current.Properties.ContainsKey(Constants.ApplicationPreferences.language))
            {
                // The language code is the segment before the first hyphen, e.g. "fr-BE" gives
                // "fr"; it is stored at once so the lookups further down find it.
                string[] languageCountry = CultureInfo.CurrentUICulture.Name.Split('-');
                string language = null;
                if (languageCountry != null && languageCountry.Length > 0)
                {
                    language = languageCountry[0];
                }

                if (language != null)
                {
                    Application.Current.Properties[Constants.ApplicationPreferences.language] = language;
                    IEnumerable<Language> languages = dataAccess.GetLanguageNameByCode(Application.Current.Properties[Constants.ApplicationPreferences.language] as String);
                    foreach (Language c in languages)
                    {
                        currentLang = c.Name;
                    }
                }
            } else
            {
                IEnumerable<Language> languages = dataAccess.GetLanguageNameByCode(Application.Current.Properties[Constants.ApplicationPreferences.language] as String);
                foreach (Language c in languages)
                {
                    currentLang = c.Name;
                }
            }



            // Reads back the language preference set or found above; when several rows match, the
            // last one is kept.
            IEnumerable<CountryPageLabels> countryPageLabelList = dataAccess.GetCountryPageLabelsFromLanguage(Application.Current.Properties[Constants.ApplicationPreferences.language] as String);
            foreach (CountryPageLabels c in countryPageLabelList)
            {
               this.countryPageLabels = c;
            }
                // Every widget below reads countryPageLabels, so a label row must exist for the
                // stored language code.
                countryText = new MyLabel
            {
                Text = countryPageLabels.CouText,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 32, 0, 0)
            };

            countryPicker = new MyPicker
            {
                Title = countryPageLabels.SelectText,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = countryPageLabels.CancelText
            };

            languageText = new MyLabel
            {
                Text = countryPageLabels.LangText,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 32, 0, 0)
            };

            languagePicker = new MyPicker
            {
                Title = countryPageLabels.SelectText,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = countryPageLabels.CancelText
            };

            // Starts disabled; only the picker handlers below enable it, and they first check that
            // both SelectedIndex values are not negative, which savePreferences relies on when it
            // indexes Items.
            saveButton = new MyButton
            {
                Text = countryPageLabels.GoText,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 32, 0, 0),
                Command = new Command(savePreferences),
                IsEnabled = false
            };

            // The pickers hold display names in the order the data access returns them;
            // savePreferences recovers the codes by looking the names up.
            foreach (Country c in dataAccess.GetAllCountries())
            {
                countryPicker.Items.Add(c.Name);
            }

            foreach (Language c in dataAccess.GetAllLanguages())
            {
                languagePicker.Items.Add(c.Name);
            }

            // Selection is matched by display name, and it happens before the SelectedIndexChanged
            // handlers are attached, so preselecting does not enable Save.
            countryPicker.SelectedItem = currentCountry;
            languagePicker.SelectedItem = currentLang;

            countryPicker.SelectedIndexChanged += (sender, args) =>
            {
                // Save is enabled only when both pickers hold a choice and either differs from the
                // values loaded at start.
                if (countryPicker.SelectedIndex >= 0 && languagePicker.SelectedIndex >= 0 && (currentCountry != countryPicker.Items[countryPicker.SelectedIndex] || currentLang != languagePicker.Items[languagePicker.SelectedIndex]))
                {
                    saveButton.IsEnabled = true;
                }
                else
                {
                    saveButton.IsEnabled = false;
                }
            };

            // Same check as the country handler, so a change in either picker reevaluates both
            // selections.
            languagePicker.SelectedIndexChanged += (sender, args) =>
            {
                if (countryPicker.SelectedIndex >= 0 && languagePicker.SelectedIndex >= 0 && (currentCountry != countryPicker.Items[countryPicker.SelectedIndex] || currentLang != languagePicker.Items[languagePicker.SelectedIndex]))
                {
                    saveButton.IsEnabled = true;
                } else
                {
                    saveButton.IsEnabled = false;
                }
            };

            // Hidden at first but already running, so making it visible is enough to animate it.
            load = new ActivityIndicator { IsVisible = false, IsRunning = true, Margin = new Thickness(0, 16, 0, 0) };
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // only iOS gets a 20-unit top inset.
            Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
            Content = new StackLayout
            {
                Children = {
                    countryText,
                    countryPicker,
                    languageText,
                    languagePicker,
                    saveButton,
                    load
                }
            };
        }

        /// <summary>
        /// Bound to the Save button's Command; being async void, it hands control back at the first
        /// await while the rest of the work continues.
        /// </summary>
        private async void savePreferences()
        {
            // Swaps the Save button for the spinner until every awaited request below has
            // completed.
            showLoad(true);
            if(countryPicker != null && languagePicker != null)
            {
                // This local hides the field of the same name, so the field is reached as
                // this.currentCountry further down.
                Country currentCountry = null;
                // Resolves the selected display name back to a Country; with duplicates the last
                // match is kept, and with no match it stays null and no country code is stored.
                IEnumerable<Country> countries = HomePage.dataAccess.GetCountryByName(countryPicker.Items[countryPicker.SelectedIndex]);
                foreach(Country c in countries)
                {
                    currentCountry = c;
                }

                Language currentLanguage = null;
                IEnumerable<Language> languages = HomePage.dataAccess.GetLanguageByName(languagePicker.Items[languagePicker.SelectedIndex]);
                foreach (Language l in languages)
                {
                    currentLanguage = l;
                }

                // The saved choice becomes the one the pickers are compared with.
                if (currentCountry != null)
                {
                    Application.Current.Properties[Constants.ApplicationPreferences.country] = currentCountry.Code;
                    this.currentCountry = currentCountry.Name;
                }

                if (currentLanguage != null)
                {
                    Application.Current.Properties[Constants.ApplicationPreferences.language] = currentLanguage.Code;
                    currentLang = currentLanguage.Name;
                }

                // Runs only when ProductsPage holds a part number; this call is not awaited, so it
                // runs alongside the requests below.
                if(ProductsPage.partNumber != null && !ProductsPage.partNumber.Equals("") && currentCountry != null)
                {
                    currentCountry.Language = currentLanguage.Code;
                    Request.SaveProductDetailsAsync(currentCountry, ProductsPage.partNumber, true);
                }

                if (currentCountry != null)
                {
                    // The chosen language code is copied onto the Country object so that each
                    // request below carries it.
                    currentCountry.Language = currentLanguage.Code;
                    // The requests are awaited one after another in this fixed order, so each
                    // starts only after the previous one has finished.
                    await Request.LabelPage(currentCountry, true);
                    await Request.GetLabelSupport(currentCountry, true);
                    await Request.GetTreeL1(currentCountry, true);
                    await Request.GetRoles(currentCountry, null, true);
                    await Request.GetHTMLManuals20(currentCountry, currentCountry.Language, true);
                    await Request.GetDigitalAcademyList(currentCountry, true);
                    await Request.SaveProducts(currentCountry, false);
                    await Request.GetCarousel(currentCountry, true);
                    await Request.GetUCList(currentCountry, true);
                    
                }

                // Runs after the requests so that the tabs pick up labels for the new language.
                App.mainPageTabs.RefreshLabels();

                showLoad(false);

                if (ActionChangeCallback != null)
                {
                    ActionChangeCallback.Invoke();
                }
            }
        }

        /// <summary>
        /// With true the spinner shows and Save hides, and with false the reverse, so Save cannot
        /// be pressed again while a save is running.
        /// </summary>
        public void showLoad(bool show)
        {
            if (load != null)
            {
                load.IsVisible = show;
            }

            if(saveButton != null)
            {
                saveButton.IsVisible = !show;
            }
        }

        /// <summary>
        /// Marks the first-launch key by storing its own constant as the value, then reloads the
        /// label row for the current language and retitles the widgets, so the texts follow a
        /// language saved since Init.
        /// </summary>
        protected virtual void OnAppearing()
        {
            Application.Current.Properties[Constants.ApplicationPreferences.firstLaunch] = Constants.ApplicationPreferences.firstLaunch;
            IEnumerable<CountryPageLabels> countryPageLabelList = HomePage.dataAccess.GetCountryPageLabelsFromLanguage(Application.Current.Properties[Constants.ApplicationPreferences.language] as String);
            if (countryPageLabelList != null)
            {
                foreach (CountryPageLabels c in countryPageLabelList)
                {
                    this.countryPageLabels = c;
                }
            }
            
            // If no row matches, the widgets keep their current texts.
            if (countryPageLabels != null)
            {
                countryPicker.Title = countryPageLabels.SelectText;
                languagePicker.Title = countryPageLabels.SelectText;
                countryText.Text = countryPageLabels.CouText;
                languageText.Text = countryPageLabels.LangText;
                saveButton.Text = countryPageLabels.GoText;
            }
        }
    }
}
