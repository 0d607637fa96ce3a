/*
 * Shows the locally stored HTML manuals as a list of groups, one group per distinct title, family
 * list and release date. Init loads label rows and the full manual list, keeps the ungrouped list
 * in manualsHtml and binds the grouped rows. The filter popup receives that list and the current
 * filter ids, and calls updateList back, which filters the in-memory list and regroups it. open
 * lets the user pick one language version of a manual from an action sheet and pushes it in a web
 * view page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dalvato.renrelor.web;
using Dalvato.request;
using Dalvato.View;
using FFImageLoading.Forms;
using Plugin.DownloadManager.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Dalvato.Page
{
    public class ManualHtmlPage : ContentView
    {
        MyListView listView;

        DownloadPageLabels downloadPageLabels;
        MenuLabels menuLabels;
        ProductPageLabels productPageLabels;
        List<ManualHtml> manualsHtml;

        /// <summary>
        /// Active filters; null means no filtering on that axis. They persist across updateList
        /// calls and are handed back to the filter popup.
        /// </summary>
        Filter family = null;
        Filter lang = null;

        bool popUpShowed = false;

        public ManualHtmlPage() {
            Init();
        }

        public void Init() {
            foreach (DownloadPageLabels downloadPageLabel in HomePage.dataAccess.GetDownloadPageLabelsFromLanguage((string)Application.Current.Properties["language"]))
            {
                downloadPageLabels = downloadPageLabel;
            }

            foreach (MenuLabels menuLabel in HomePage.dataAccess.GetMenuLabelFromLanguage((string)Application.Current.Properties["language"]))
            {
                menuLabels = menuLabel;
            }
            foreach (ProductPageLabels productPageLabel in HomePage.dataAccess.GetProductPageLabelsFromLanguage((string)Application.Current.Properties["language"]))
            {
                productPageLabels = productPageLabel;
            }

            // The list stays hidden until ItemsSource is assigned at the end of Init.
            listView = new MyListView
            {
                HasUnevenRows = true,
                Alternate = true,
                ItemTemplate = new DataTemplate(typeof(ManualGroupByCell)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0,0,0,0),
                IsVisible = false,
                BackgroundColor = Color.FromHex("#ffffff"),
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None
            };
            var content = new StackLayout{
                Children = {
                    listView
                },
                BackgroundColor = Color.FromHex("#ffffff")
            };
            this.Content = content;


            IEnumerable<ManualHtml> documentsSql = HomePage.dataAccess.GetAllManualHtml();
            manualsHtml = documentsSql.ToList();
            List<ManualHtmlGroupByTitle> manuals = new List<ManualHtmlGroupByTitle>();
            // Release_date is part of the key but is not copied into the group. Two manuals with
            // the same title and families but different release dates therefore become two
            // separate rows with identical titles.
            var aggregateUnit = documentsSql
                                .GroupBy(manual => (manual.Title, manual.Families, manual.Release_date));
            foreach (var manualGroup in aggregateUnit)
            {
                ManualHtmlGroupByTitle manual = new ManualHtmlGroupByTitle();
                manual.Title = manualGroup.Key.Title;
                manual.Families = manualGroup.Key.Families;
                manual.ManualHtmls = manualGroup.ToList();
                manuals.Add(manual);
            }

            // Both filters are null on a fresh instance, so only a repeated Init call reapplies an
            // earlier selection through updateList.
            if (family != null || lang != null)
            {
                updateList(family, lang);
            }
            else
            {
                this.listView.ItemsSource = manuals;
            }
            this.listView.IsVisible = true;
        }

        async Task downloadManuals() {
            Country country = new Country() {
                Code = "GB",
                Language = "en"
            };

            if (Application.Current.Properties.ContainsKey("country"))
            {
                country.Code = (string)Application.Current.Properties["country"];
            }
            if (Application.Current.Properties.ContainsKey("language"))
            {
                country.Language = (string)Application.Current.Properties["language"];
            }
            var systemLanguage = CultureInfo.CurrentUICulture.Name.Split('-');
            string lang = null;
            if (systemLanguage.Length > 0)
                lang = systemLanguage[0];
        }

        public async void openHTML(QRhtml qrHtml)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(qrHtml));
        }

        public async void open(List<QRhtml> availableDocs)
        {

            // Options are the Lang values in list order, so the picked text maps back by position.
            // For options ["en", "it"], choosing "it" gives index 1. Duplicate values resolve to
            // the first match.
            String[] options = new String[availableDocs.Count];

            for (int i = 0; i < availableDocs.Count; i++)
            {
                options[i] = availableDocs[i].Lang;
            }

            String action = await Application.Current.MainPage.DisplayActionSheet(downloadPageLabels.SelectLangText, menuLabels.CancelText, null, options);

            try {
                // Cancelling or dismissing the sheet yields text that is not in options. IndexOf
                // then returns -1, the indexing throws, and the empty catch leaves the page
                // unchanged.
                int index = Array.IndexOf(options, action);
                this.openHTML(availableDocs[index]);
            }
            catch (Exception e) { }
        }
        public async void openFilterPopup()
        {
            // The flag blocks a second popup while the push is awaited. The current filter ids are
            // passed so the popup receives the active selection.
            if (! popUpShowed)
            {
                popUpShowed = true;
                PopupPage popup = new HtmlManualFilterPopup(manualsHtml, updateList, this.family?.Id, this.lang?.Id);
                await Navigation.PushPopupAsync(popup);
                popUpShowed = false;
            }
        }
        /// <summary>
        /// Filtering always starts from the full manualsHtml list, never from the last result, so
        /// changing one filter can widen the list again.
        /// </summary>
        public void updateList(Filter family, Filter lang)
        {
            this.family = family;
            this.lang = lang;
            var manuals = manualsHtml;
            if (family != null)
            {
                // Families is a comma-separated list compared element by element: "3,12" matches
                // FilterId "12" but not "1".
                manuals = manuals.Where((manualHtml)=>manualHtml.Families.Split(',').Contains(family.FilterId)).ToList();
            }
            if (lang != null)
            {
                // Unlike the family test, language matching is a substring test: a Lang of "en-GB"
                // would match FilterId "en".
                manuals = manuals.Where((manualHtml) => manualHtml.Lang.Contains(lang.FilterId)).ToList();
            }

            List<ManualHtmlGroupByTitle> manualsHtmlGroupBy = new List<ManualHtmlGroupByTitle>();

            // Regroups with the same key as Init, so filtered and unfiltered views group the same
            // way.
            var aggregateUnit = manuals
                                .GroupBy(manual => (manual.Title, manual.Families, manual.Release_date));
            foreach (var manualGroup in aggregateUnit)
            {
                ManualHtmlGroupByTitle manual = new ManualHtmlGroupByTitle();
                manual.Title = manualGroup.Key.Title;
                manual.Families = manualGroup.Key.Families;
                manual.ManualHtmls = manualGroup.ToList();
                manualsHtmlGroupBy.Add(manual);
            }
            this.listView.ItemsSource = manualsHtmlGroupBy;
        }

    }
}
