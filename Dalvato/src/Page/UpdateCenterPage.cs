/*
 * Builds the update-centre view as one scrolling list of five sections: documents, software,
 * digital academy previews, innovation hubs and products. Each section is a title row followed by
 * its items, or by a single placeholder row when it has none. Labels come from the local data
 * store in the stored app language, and the data template selector picks a cell for each element.
 * The view can also raise CallToNativeMethod with an on/off value, and navigateToUcPrefs opens the
 * preferences page, first going through an authentication page when no user id is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Dalvato.renrelor.web;
using Dalvato.Preferences;
using Dalvato.View;
using Dalvato.View.uc;
using ICSharpCode.SharpZipLib.Zip;
using Rg.Plugins.Popup.Extensions;

namespace Dalvato.Page
{
    public class UpdateCenterPage : ContentView
    {
        public event EventHandler CallToNativeMethod;
        MenuLabels menuLabels;
        ProductPageLabels productPageLabels;
        UCLabels ucLabels;
        CollectionView ucListView;
        private static StackLayout emptyLayout;
        private ContentPage _parentPage;
        private bool _registered = false;
        public bool _isVisible = false;
        private DataTemplateSelector ucDataTemplateSelector;
        int span = 1;
        /// <summary>
        /// Never assigned, so the grid uses the enum's default value; with span 1 that gives a
        /// single line of cells.
        /// </summary>
        ItemsLayoutOrientation orientation;

        public UpdateCenterPage()
        {
            Init();
        }

        public void Init()
        {
            // One template per kind of list element; the selector's own code decides which
            // template each element gets.
            ucDataTemplateSelector = new View.uc.UCDataTemplateSelector
            {
                titleCell = new DataTemplate(typeof(UCTitleCell)),
                fileCell = new DataTemplate(typeof(UCDocumentCell)),
                productCell = new DataTemplate(typeof(View.uc.UCProductCell)),
                daPreviewCell = new DataTemplate(typeof(UCDAPreviewCell)),
                swCell= new DataTemplate(typeof(SoftwareCell)),
                hubCell= new DataTemplate(typeof(View.uc.UCIHubCell)),
                emptyCell = new DataTemplate(typeof(UCEmptyCell))
            };

            // Requires a stored 'language' key, since the indexer is used without a check. Only
            // the last row returned is kept, and the label reads below expect at least one row.
            foreach (var l in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
            {
                menuLabels = l;
            }

            foreach (var l in HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                productPageLabels = l;
            }

            foreach (var l in HomePage.dataAccess.GetUCLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                ucLabels = l;
            }

            // Built lazily with Concat, so the section order below is the display order. Example:
            // two documents and no software give a title, two documents, the Software title, then
            // one placeholder with NoSwText, and so on.
            IEnumerable<View.uc.UCElement> ucElements = new List<View.uc.UCElement>();

            // Each result is enumerated once by the emptiness checks below through ToList, and
            // again when the list is displayed.
            var documents = HomePage.dataAccess.GetAllUCDocuments();
            var ucProducts = HomePage.dataAccess.GetAllUCProducts();
            var softwares = HomePage.dataAccess.GetAllSoftwares();
            var daPreviews = HomePage.dataAccess.GetUCDigitalAcademyPreview();
            var ihubs = HomePage.dataAccess.GetAllIHubs();

            var layout = new StackLayout();

            ucListView = new CollectionView
            {
                ItemsLayout = new GridItemsLayout(span, orientation),
                ItemTemplate = ucDataTemplateSelector,
                VerticalOptions =  LayoutOptions.Fill,
                Margin = new Thickness(0),
            };

            var titleDocument = new List<View.uc.UCElement>();
            titleDocument.Add(new UCTitle
            {
                Title = productPageLabels.DocSwitchText, Icon = "ico_arc_on.png"
            });

            ucElements = ucElements.Concat(titleDocument);

            //documents emptiness
            if (documents.ToList().Count != 0)
            {
                ucElements = ucElements.Concat(documents);
            }
            else
            {
                // A one-item list is used because Concat takes a sequence, not a single element.
                var emptyList = new List<UCEmpty>();
                emptyList.Add(new UCEmpty
                {
                    Text = ucLabels.NoDocsText
                });
                ucElements = ucElements.Concat(emptyList);
            }

            var titleSoftware = new List<View.uc.UCElement>();
            // Section titles mix localised labels with fixed English text, such as 'Software' here
            // and the hub title below.
            titleSoftware.Add(new UCTitle
            {
                Title = "Software", Icon = "ico_notebook.png"
            });

            ucElements = ucElements.Concat(titleSoftware);

            //software emptiness
            if (softwares.ToList().Count != 0)
            {
                ucElements = ucElements.Concat(softwares);
            }
            else
            {
                var emptyList = new List<UCEmpty>();
                emptyList.Add(new UCEmpty
                {
                    Text = ucLabels.NoSwText
                });
                ucElements = ucElements.Concat(emptyList);
            }

            var titleDA = new List<View.uc.UCElement>();
            titleDA.Add(new UCTitle
            {
                Title = "Dalvato "+menuLabels.DgtText, Icon = "ico_dac_on.png"
            });
            ucElements = ucElements.Concat(titleDA);

            //da emptiness
            if (daPreviews.ToList().Count != 0)
            {
                ucElements = ucElements.Concat(daPreviews);
            }
            else
            {
                var emptyList = new List<UCEmpty>();
                emptyList.Add(new UCEmpty
                {
                    Text = ucLabels.NoDaText
                });
                ucElements = ucElements.Concat(emptyList);
            }

            var titleiHub = new List<View.uc.UCElement>();
            titleiHub.Add(new UCTitle
            {
                Title = "Dalvato Innovation Hub", Icon = "ico_ih.png"
            });
            ucElements = ucElements.Concat(titleiHub);

            //ih emptiness
            if (ihubs.ToList().Count != 0)
            {
                ucElements = ucElements.Concat(ihubs);
            }
            else
            {
                var emptyList = new List<UCEmpty>();
                emptyList.Add(new UCEmpty
                {
                    Text = ucLabels.NoIhText
                });
                ucElements = ucElements.Concat(emptyList);
            }

            var titleProduct = new List<View.uc.UCElement>();
            titleProduct.Add(new UCTitle
            {
                Title = menuLabels.PrdText, Icon = "ico_prodotti.png"
            });
            ucElements = ucElements.Concat(titleProduct);

            //product emptiness
            if (ucProducts.ToList().Count != 0)
            {
                ucElements = ucElements.Concat(ucProducts);
            }
            else
            {
                var emptyList = new List<UCEmpty>();
                emptyList.Add(new UCEmpty
                {
                    Text = ucLabels.NoProdText
                });
                ucElements = ucElements.Concat(emptyList);
            }

            // Assigned once, so the list shows the data-store contents as they were when Init ran.
            ucListView.ItemsSource = ucElements;
            
            layout.Children.Add(ucListView);

            Content = layout;

        }

        public void RaiseCallToNativeMethod(bool active)
        {
            // Maps the flag to 1 or 0 and sends it as the new value, with 0 as the old value, in
            // ValueChangedEventArgs.
            var r = active ? (double)1 : (double)0;
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var ev = CallToNativeMethod;
            ev?.Invoke(this,
                new ValueChangedEventArgs(0,
                    r));
        }

        public void navigateToUcPrefs()
        {
            // A stored user id counts as signed in. Otherwise the user is asked to confirm a
            // redirect, and only that confirmation leads to the authentication page.
            if (Application.Current.Properties.ContainsKey("user_id"))
            {
                openUcPrefsPage();
            }
            else
            {
                RedirectConfirmationPopup popup = new RedirectConfirmationPopup();
                popup.OnRedirectionConfirmed += OnAuthRedirectionConfirmed;
                var currentPage = Application.Current.MainPage;
                // Not awaited, so this method returns while the popup is still being shown.
                currentPage.Navigation.PushPopupAsync(popup);
            }
        }

        private void OnAuthRedirectionConfirmed(object sender, EventArgs e)
        {
            var currentPage = Application.Current.MainPage;
            // openUcPrefsPage is handed to the authentication page, and that page decides whether
            // and when it runs.
            currentPage.Navigation.PushAsync(new Base.DefaultTemplatePage(new AuthPage(openUcPrefsPage)));
        }

        private void openUcPrefsPage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Runs on the main thread after a one-second wait, then pushes onto the navigation
                // stack of whichever page is main at that moment.
                await Task.Delay(1000);
                var currentPage = Application.Current.MainPage;
                currentPage.Navigation.PushAsync(new UcPrefsPage());
            });
        }
    }
}
