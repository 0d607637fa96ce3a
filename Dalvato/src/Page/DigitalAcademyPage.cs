/*
 * Shows the Digital Academy previews stored in the local database as a grid and narrows them by
 * role, application and category chosen in a DAFilterPopup. init loads the localized labels for
 * the stored language and creates the grid. updateContent builds the page around the grid, fills
 * it on the main thread, then reapplies any filters kept in the role, application and category
 * fields. updateGrid always starts from the last full list loaded, so each call replaces the
 * previous filtering rather than stacking on it. On appearing and disappearing the page raises
 * CallToNativeMethod with 1.0 or 0.0.
 */
using Dalvato.View;
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Dalvato.renrelor.web;
using Dalvato.View.interfaces;
using Dalvato.Controls;
using Dalvato.Constants;
using Xamarin.Essentials;

/**
 * This file contains the View (Page) of the Digital Academy
 */

namespace Dalvato.Page
{
    public class DigitalAcademyPage : ContentPage
    {
        private StackLayout loadLayout;
        private CollectionView grid;
        private DownloadPageLabels downloadPageLabels;
        private MenuLabels menuLabels;
        private ProductPageLabels productPageLabels;
        /// <summary>
        /// Full, unfiltered list from the last load; updateGrid starts from it every time.
        /// </summary>
        private List<DigitalAcademyPreview> digitalAcademyPreviews;
        /// <summary>
        /// Stops a second filter popup from being pushed while an earlier push is still being
        /// awaited.
        /// </summary>
        private bool popUpShowed;
        private ItemsLayoutOrientation orientation;
        /// <summary>
        /// Grid span; orientation is never assigned, so the layout uses the enum's default value.
        /// </summary>
        private int span = 1;
        /// <summary>
        /// Current filters, where null means not applied; they outlive init, which rebuilds the
        /// grid, and updateContent reapplies them.
        /// </summary>
        private Filter role;
        private Filter application;
        private Filter category;

        /// <summary>
        /// Raised by RaiseCallToNativeMethod; subscribers tell active from inactive by NewValue of
        /// the ValueChangedEventArgs.
        /// </summary>
        public event EventHandler CallToNativeMethod;
        
        public DigitalAcademyPage()
        {
            init(true);
        }


        private void init(bool downloadData)
        {


            // Each of these lookups keeps the last row for the stored language; open reads
            // downloadPageLabels and menuLabels, and the toolbar item reads productPageLabels.
            IEnumerable<DownloadPageLabels> downloadPageLabelsList = HomePage.dataAccess.GetDownloadPageLabelsFromLanguage(Application.Current.Properties[Constants.ApplicationPreferences.language] as String);
            foreach (DownloadPageLabels c in downloadPageLabelsList)
            {
                downloadPageLabels = c;
            }

            IEnumerable<MenuLabels> menuLabels = HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties[Constants.ApplicationPreferences.language] as String);
            foreach (MenuLabels c in menuLabels)
            {
                this.menuLabels = c;
            }

            IEnumerable<ProductPageLabels> productPageLabelsList = HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties[Constants.ApplicationPreferences.language] as String);
            foreach (ProductPageLabels c in productPageLabelsList)
            {
                productPageLabels = c;
            }
            var filterMenuItem = new ToolbarItem
            {
                Text = productPageLabels.FilterText
            };

            filterMenuItem.Order = ToolbarItemOrder.Primary;
            filterMenuItem.Priority = 0;

            ActivityIndicator loadIndicator = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true
            };

            loadLayout = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            loadLayout.Children.Add(loadIndicator);

            // Every run of init creates a new grid, so updateContent has to set its ItemsSource
            // again.
            grid = new CollectionView
            {
                ItemsLayout = new GridItemsLayout(span, orientation),
                ItemTemplate = new DataTemplate(typeof(View.DAPreviewCell)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                IsVisible = false,
                BackgroundColor = Color.FromHex("#ffffff")
            };

            updateContent();

        }

        /// <summary>
        /// Labels and grid are rebuilt on every appearance, and the page title is saved to
        /// preferences before the later updateContent, so its navigation bar shows this page's
        /// Title.
        /// </summary>
        protected override void OnAppearing()
        {
            init(true);
            Xamarin.Essentials.Preferences.Set(Dalvato.Constants.ApplicationPreferences.PageTitle, Title);
            base.OnAppearing();
            updateContent();
            RaiseCallToNativeMethod(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RaiseCallToNativeMethod(false);
        }


        public void updateContent()
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

            Image filterImage = new Image
            {
                Source = "ico_filter",
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
            };

            tapGestureRecognizer.Tapped += TapGestureRecognizerOnTapped;
            filterImage.GestureRecognizers.Add(tapGestureRecognizer);

            NavigationBar navigationBar = new NavigationBar()
            {
                Title = Xamarin.Essentials.Preferences.Get(Constants.ApplicationPreferences.PageTitle, string.Empty)
            };

            navigationBar.RightToolbarItems.Add(filterImage);

            BoxView boxView = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1
            };

            StackLayout verticalLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("#ffffff"),
                Children = {
                    navigationBar,
                    boxView,
                    grid
                }
            };

            Content = verticalLayout;

            // Deferred to the main thread; the grid is made visible only after its ItemsSource is
            // set.
            Device.BeginInvokeOnMainThread(async () =>
            {
                IEnumerable<DigitalAcademyPreview> previews = HomePage.dataAccess.GetDigitalAcademyPreview();
                digitalAcademyPreviews = previews.ToList();
                grid.ItemsSource = digitalAcademyPreviews;
                grid.IsVisible = true;

                // Reapplies the filters chosen before the rebuild, since the ItemsSource set just
                // above is unfiltered.
                if (role != null || application != null || category != null)
                {
                    updateGrid(role, application, category);
                }
            });
        }

        private async void TapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            if (!popUpShowed)
            {
                popUpShowed = true;
                // The popup receives updateGrid as its callback along with the current filter ids,
                // each null where no filter is set.
                await Navigation.PushPopupAsync(new DAFilterPopup(updateGrid, role?.Id, application?.Id, category?.Id));
                popUpShowed = false;
            }
        }

        public async void openHTML(QRhtml qrHtml)
        {
            await App.Current.MainPage.Navigation.PushAsync(new WebViewPage(qrHtml));
        }

        /// <summary>
        /// Offers one action-sheet entry per document, labelled by its Lang.
        /// </summary>
        public async void open(List<QRhtml> availableDocs)
        {
            string[] options = new string[availableDocs.Count];
            for (int i = 0; i < availableDocs.Count; i++)
            {
                options[i] = availableDocs[i].Lang;
            }

            string action = await DisplayActionSheet(downloadPageLabels.SelectLangText, menuLabels.CancelText, null, options);
            try
            {
                // Cancelling gives a result that is not in options, so IndexOf returns -1, the
                // indexing throws, the catch absorbs it and nothing opens; when Lang values
                // repeat, the first document with that language opens.
                int index = Array.IndexOf(options, action);
                openHTML(availableDocs[index]);
            } catch (Exception e)
            {

            }
        }

        public async void openFilterPopup()
        {
            if (!popUpShowed)
            {
                popUpShowed = true;
                await Navigation.PushPopupAsync((new DAFilterPopup(updateGrid, role?.Id, application?.Id, category?.Id)));
                popUpShowed = false;
            }
        }

        /// <summary>
        /// A null argument clears that filter; the filters that are set combine, so a preview must
        /// pass each of them.
        /// </summary>
        public void updateGrid(Filter role, Filter application, Filter category)
        {
            this.role = role;
            this.application = application;
            this.category = category;

            List<DigitalAcademyPreview> previews = digitalAcademyPreviews;
            if (role != null)
            {
                // RolesAllowed is a comma-separated list matched by exact string, e.g. "3,7"
                // matches FilterId "7" but not "37", and a spaced entry such as " 7" does not
                // match "7".
                previews = previews.Where(digitalAcademyPreview => digitalAcademyPreview.RolesAllowed.Split(',').Contains(role.FilterId)).ToList();
            }

            if (application != null)
            {
                previews = previews.Where(digitalAcademyPreview => digitalAcademyPreview.ApplicationsAllowed.Split(',').Contains(application.FilterId)).ToList();
            }

            if (category != null)
            {
                // Category is matched by plain equality with FilterId, not as a list.
                previews = previews.Where(digitalAcademyPreview => digitalAcademyPreview.Category_id == category.FilterId).ToList();
            }
            grid.ItemsSource = previews;
        }

        public void RaiseCallToNativeMethod(bool active)
        {
            // The old value is always reported as 0.0, so only the new value distinguishes active
            // from inactive.
            double newValue = (active) ? 1.0 : 0.0;
            CallToNativeMethod?.Invoke(this, new ValueChangedEventArgs(0.0, newValue));
        }

        public void navigateToPrevious()
        {
           
        }

    }
}
