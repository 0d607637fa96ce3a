/*
 * Shows a popup that lets the user narrow a list of HTML manuals by family and by language, then
 * hands the chosen pair back through a callback. Initialize loads the localized labels and every
 * family and language filter. It keeps in the pickers only the filters that at least one of the
 * given manuals carries. Picking a family rebuilds the language picker from that family's manuals,
 * so both pickers work from filtered lists held in fields. The filter label calls the callback
 * with the selection, the reset label calls it with two nulls, and the cancel label just closes
 * the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvato.renrelor.web;
using Dalvato.Page;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Dalvato.View
{
    internal class HtmlManualFilterPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        MenuLabels menuLabels;
        ProductPageLabels productPageLabels;
        Picker familyPicker;
        Picker langPicker;

        /// <summary>
        /// Receives the chosen family and language filters; either one may be null.
        /// </summary>
        Action<Filter, Filter> htmlFilterAction;

        /// <summary>
        /// Manuals whose Families and Lang values decide which filters are offered.
        /// </summary>
        List<ManualHtml> manuals;

        /// <summary>
        /// Every filter of each type as read from the data access, before any narrowing.
        /// </summary>
        List<Filter> familyFilter;
        List<Filter> langFilter;

        /// <summary>
        /// Lists actually bound to the pickers; filteredLangFilter is replaced whenever the family
        /// selection changes.
        /// </summary>
        List<Filter> filteredFamilyFilter;
        List<Filter> filteredLangFilter;

        /// <summary>
        /// familyId and langId preselect the pickers by matching Filter.Id; a null or unmatched id
        /// makes FindIndex return -1, which leaves that picker with nothing selected.
        /// </summary>
        public HtmlManualFilterPopup(List<ManualHtml> manuals, Action<Filter, Filter> htmlFilterAction, int? familyId, int? langId)
        {
            this.manuals = manuals;

            // manuals must be assigned before Initialize, because the narrowing helpers it calls
            // read that field.
            this.Initialize();

            this.htmlFilterAction = htmlFilterAction;

            // Family is set first: when its index changes, its SelectedIndexChanged handler
            // replaces filteredLangFilter, so the language index below is found in the list
            // already narrowed to that family.
            familyPicker.SelectedIndex = filteredFamilyFilter.FindIndex(x => x.Id == familyId);
            langPicker.SelectedIndex = filteredLangFilter.FindIndex(x => x.Id == langId);

        }

        private void Initialize()
        {
            // Keeps the last label set returned for the language stored under the "language"
            // application property; each loop simply overwrites the field.
            foreach (var item in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
            {
                this.menuLabels = item;
            }

            foreach (var item in HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                this.productPageLabels = item;
            }


            familyFilter = HomePage.dataAccess.getFilterByType("htlm_manual_family").ToList();
            langFilter = HomePage.dataAccess.getFilterByType("htlm_manual_lang").ToList();

            // Must follow the two loads above, since both helpers iterate familyFilter and
            // langFilter.
            filteredFamilyFilter = getFilteredFamilies();
            filteredLangFilter = getFilteredLang();

            StackLayout popupView = new StackLayout
            {
                Padding = 5,
            };

            Label filterPop = new MyLabel
            {
                TextColor = Color.FromHex("#ef6c0e"),
                FontSize = 18,
                Text = this.productPageLabels.SelectFilterText,
                HorizontalOptions = LayoutOptions.Start,
            };

            this.familyPicker = new MyPicker
            {
                Title = this.productPageLabels.SelectFilterFamilyText,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = this.menuLabels.CancelText,
                ItemsSource = filteredFamilyFilter,
                ItemDisplayBinding = new Binding("Label"),
            };

            // Clears the language selection, then rebuilds the language list from the manuals of
            // the newly chosen family and rebinds it. Example: choosing family 7 with manuals
            // whose Families are "3,7" (Lang en) and "5" (Lang fr) leaves only en.
            this.familyPicker.SelectedIndexChanged += (sender, args) =>
            {
                langPicker.SelectedIndex = -1;
                var selected = familyPicker.SelectedIndex;
                filteredLangFilter = getFilteredLangBySelectedFamily(filteredFamilyFilter.ElementAt(selected));
                langPicker.ItemsSource = filteredLangFilter;
            };

            this.langPicker = new MyPicker
            {
                Title = this.productPageLabels.SelectFilterLangText,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = this.menuLabels.CancelText,
                ItemsSource = filteredLangFilter,
                ItemDisplayBinding = new Binding("Label"),
            };

            popupView.Children.Add(filterPop);
            popupView.Children.Add(familyPicker);
            popupView.Children.Add(langPicker);

            StackLayout filterBtns = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Spacing = 20,
                Margin = new Thickness(0, 16, 16, 0),
            };

            // Three tappable labels act as the buttons: filter, cancel and reset.
            Label submitLabel = new Label
            {
                Text = this.productPageLabels.FilterText,
                TextTransform = TextTransform.Uppercase,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 14,
                Margin = 0,
                TextColor = Color.FromHex("#ef6c0e"),
                GestureRecognizers =
                {
                    new TapGestureRecognizer()
                    {
                        Command = new Command(filterAction)
                    }
                }
            };

            Label cancelLabel = new Label
            {
                Text = this.menuLabels.CancelText,
                TextTransform = TextTransform.Uppercase,
                HorizontalOptions = LayoutOptions.End,
                Margin = 0,
                FontSize = 14,
                TextColor = Color.FromHex("#555"),
                GestureRecognizers =
                {
                    new TapGestureRecognizer()
                    {
                        Command = new Command(closePopup)
                    }
                }
            };

            Label resetLabel = new Label
            {
                Text = this.productPageLabels.ResetText,
                TextTransform = TextTransform.Uppercase,
                HorizontalOptions = LayoutOptions.End,
                Margin = 0,
                FontSize = 14,
                TextColor = Color.FromHex("#555"),
                GestureRecognizers =
                {
                    new TapGestureRecognizer()
                    {
                        Command = new Command(clearFilterAction)
                    }
                }
            };

            filterBtns.Children.Add(submitLabel);
            filterBtns.Children.Add(cancelLabel);
            filterBtns.Children.Add(resetLabel);

            popupView.Children.Add(filterBtns);

            Frame frame = new Frame
            {
                BackgroundColor = Color.FromHex("#ffffff"),
                HasShadow = true,
                CornerRadius = 10,
                Margin = new Thickness(20, 0, 20, 0),
                VerticalOptions = LayoutOptions.Center,
                Content = popupView,
            };

            this.Content = frame;
        }

        /// <summary>
        /// Closes the popup without calling htmlFilterAction.
        /// </summary>
        private void closePopup()
        {
            Application.Current.MainPage.Navigation.PopPopupAsync(true);
        }

        /// <summary>
        /// A picker with nothing selected yields null through the as cast, so the callback can
        /// receive one or both filters as null.
        /// </summary>
        public async void filterAction()
        {
            this.htmlFilterAction(this.familyPicker.SelectedItem as Filter, this.langPicker.SelectedItem as Filter);
            Application.Current.MainPage.Navigation.PopPopupAsync(true);
        }

        /// <summary>
        /// Reset reports no filter at all by passing two nulls, then closes the popup.
        /// </summary>
        public async void clearFilterAction()
        {
            this.htmlFilterAction(null, null);
            Application.Current.MainPage.Navigation.PopPopupAsync(true);
        }

        /// <summary>
        /// The alert title depends on success; the message is shown as given.
        /// </summary>
        public void onResult(bool success, string message)
        {
            if (!success)
            {
                Application.Current.MainPage.DisplayAlert("Error", message, "Ok");
                return;
            }

            Application.Current.MainPage.DisplayAlert("Complete", message, "Ok");
        }

        /// <summary>
        /// Keeps each family whose FilterId is one of the comma-separated ids in at least one
        /// manual's Families; the exists flag adds a family once even if several manuals match.
        /// Example: manuals "3,7" and "7" with families 3, 5 and 7 give 3 and 7. With no match, the
        /// full family list is returned instead.
        /// </summary>
        private List<Filter> getFilteredFamilies()
        {
            List<Filter> families = new List<Filter>();

            foreach (var family in familyFilter)
            {
                bool exists = false;
                foreach (var manual in manuals)
                {
                    if (!exists && manual.Families.Split(',').Contains(family.FilterId))
                    {
                        families.Add(family);
                        exists = true;
                    }
                }
            }

            if (families.Count == 0)
            {
                families = this.familyFilter;
            }

            return families;
        }

        /// <summary>
        /// Same narrowing for languages, except that manual.Lang is tested directly with Contains
        /// instead of being split; with no match it also falls back to the full language list.
        /// </summary>
        private List<Filter> getFilteredLang()
        {
            List<Filter> langs = new List<Filter>();

            foreach (var lang in langFilter)
            {
                bool exists = false;
                foreach (var manual in manuals)
                {
                    if (!exists && manual.Lang.Contains(lang.FilterId))
                    {
                        langs.Add(lang);
                        exists = true;
                    }
                }
            }

            if (langs.Count == 0)
            {
                langs = this.langFilter;
            }

            return langs;
        }

        /// <summary>
        /// Restricts the manuals to those whose Families list contains the given family, then keeps
        /// the languages those manuals carry. This method has no fallback, so a family without
        /// manuals yields an empty language list.
        /// </summary>
        private List<Filter> getFilteredLangBySelectedFamily(Filter family)
        {
            List<Filter> langs = new List<Filter>();

            List<ManualHtml> manualsHtmlByfamily = manuals.Where(manualsHtml => manualsHtml.Families.Split(',').Contains(family.FilterId)).ToList();

            foreach (var lang in langFilter)
            {
                bool exists = false;
                foreach (var manual in manualsHtmlByfamily)
                {
                    if (!exists && manual.Lang.Contains(lang.FilterId))
                    {
                        langs.Add(lang);
                        exists = true;
                    }
                }
            }

            return langs;
        }

        /// <summary>
        /// Mirror of the method above: restricts the manuals by language, keeps the families they
        /// list, and falls back to every family when none match.
        /// </summary>
        private List<Filter> getFilteredFamilyBySelectedLang(Filter lang)
        {
            List<Filter> families = new List<Filter>();

            List<ManualHtml> manualsHtmlByLang = manuals.Where(manualsHtml => manualsHtml.Lang.Contains(lang.FilterId)).ToList();

            foreach (var family in familyFilter)
            {
                bool exists = false;
                foreach (var manual in manualsHtmlByLang)
                {
                    if (!exists && manual.Families.Split(',').Contains(family.FilterId))
                    {
                        families.Add(family);
                        exists = true;
                    }
                }
            }

            if (families.Count == 0)
            {
                families = this.familyFilter;
            }

            return families;
        }
    }
}
