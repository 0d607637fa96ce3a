/*
 * A Xamarin.Forms view that stacks a ZXing camera scanner, its default overlay and a hidden busy
 * spinner in one grid. When a code is read, analysis is switched off and the spinner is shown. The
 * decoded text then goes to a Request call, together with a Country built from app properties and
 * this view. The public show and open methods present a result, and some of them switch analysis
 * back on so the next code can be read. Camera scanning follows the Appearing and Disappearing
 * events of the nearest ContentPage, hooked up once the view gets a renderer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Dalvato.renrelor.web;
using Dalvato.request;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;


namespace Dalvato.Page
{
    public class QRCodePage : ContentView
    {
        /// <summary>
        /// Null between ReleaseScanner and CreateScanner; CreateScanner only builds a new scanner
        /// while this is null.
        /// </summary>
        private ZXingScannerView zxing;
        private ZXingDefaultOverlay overlay;
        /// <summary>
        /// Holds the spinner; hidden at start, shown when a scan is accepted, and hidden again in
        /// the finally block of the translate methods.
        /// </summary>
        private StackLayout loadLayout;
        /// <summary>
        /// Both label sets keep the last row returned for the language, or stay null if none comes
        /// back; they supply alert and action sheet texts.
        /// </summary>
        private DownloadPageLabels downloadPageLabels;
        private MenuLabels menuLabels;
        
        private Grid grid;

        /// <summary>
        /// Nearest ContentPage ancestor, set only while its events are hooked and cleared by
        /// Unregister.
        /// </summary>
        private ContentPage _parentPage;

        public QRCodePage()
        {
            init();

        }

        /// <summary>
        /// Keeps Register from subscribing to the same page events twice.
        /// </summary>
        bool _registered;

        public void init()
        {

            // The language key is read with the indexer rather than ContainsKey, so it must be set
            // before this view is built.
            foreach (DownloadPageLabels pageLabels in HomePage.dataAccess.GetDownloadPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                downloadPageLabels = pageLabels;
            }

            foreach(MenuLabels labels in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
            {
                menuLabels = labels;
            }

            zxing = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingScannerView",
            };

            zxing.OnScanResult += Scanner_OnScanResult;


            overlay = new ZXingDefaultOverlay();
            overlay.AutomationId = "zxingDefaultOverlay";

            grid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Add order sets stacking: scanner at the bottom, overlay above it, spinner on top.
            grid.Children.Add(zxing);

            ActivityIndicator indicator = new ActivityIndicator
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
            loadLayout.Children.Add(indicator);

            grid.Children.Add(overlay);
            grid.Children.Add(loadLayout);

            Content = grid;
        }

       

        /// <summary>
        /// Re-adds overlay and spinner after the new scanner so they stay on top; ReleaseScanner
        /// removed all three, so none is added twice.
        /// </summary>
        public void CreateScanner()
        {
            if (zxing == null)
            {
                zxing = new ZXingScannerView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    AutomationId = "zxingScannerView",
                    IsScanning = true,
                    IsAnalyzing = true
                };
                zxing.OnScanResult += Scanner_OnScanResult;

                grid.Children.Add(zxing);
                grid.Children.Add(overlay);
                grid.Children.Add(loadLayout);
            }

        }

        public void ReleaseScanner()
        {
            // Runs on the main thread. It stops the torch, analysis and scanning before
            // unsubscribing and removing the views, then nulls the field so CreateScanner can
            // rebuild.
            Device.BeginInvokeOnMainThread(() =>{
            if (zxing != null) {
                    zxing.IsTorchOn = false;
                    zxing.IsAnalyzing = false;
                    zxing.IsScanning = false;

                    zxing.IsVisible = false;
                    zxing.OnScanResult -= Scanner_OnScanResult;

                    grid.Children.Remove(loadLayout);
                    grid.Children.Remove(overlay);
                    grid.Children.Remove(zxing);

                    zxing = null;
                }
            });
        }

        private void Scanner_OnScanResult(ZXing.Result result)
        {
            // All UI state is changed inside this main-thread callback, whatever thread raised the
            // event.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A result queued while an earlier one is handled finds analysis off and is
                // dropped, so one code starts one request.
                if (!zxing.IsAnalyzing) return;

                // Stop analysis until we navigate away so we don't keep reading barcodes
                zxing.IsAnalyzing = false;

                loadLayout.IsVisible = true;

                if (result != null)
                {
                    // Not awaited; newTranslateQR hides the spinner itself when the request ends.
                    newTranslateQR(result.Text.ToString());
                }
                else
                {
                    zxing.IsAnalyzing = true;
                }
            });
        }

        /// <summary>
        /// Called through the hosting page's Appearing event once Register has run.
        /// </summary>
        protected virtual void OnAppearing()
        {
            if (zxing != null)
                zxing.IsScanning = true;
        }

        protected virtual void OnDisappearing()
        {
            if (zxing != null)
                zxing.IsScanning = false;
        }

        /// <summary>
        /// Country defaults to GB/en, and each part is replaced only if its property key exists;
        /// "as string" yields null for a non-string value.
        /// </summary>
        private async void translateQR(string code)
        {
            Country country = new Country
            {
                Code = "GB",
                Language = "en"
            };

            if (Application.Current.Properties.ContainsKey("country"))
            {
                country.Code = Application.Current.Properties["country"] as string;
            }


            if (Application.Current.Properties.ContainsKey("language"))
            {
                country.Language = Application.Current.Properties["language"] as string;
            }
            

            try
            {
                await Request.TranslateQRCode(country, code, this, true);
            }
            catch (Exception)
            {
                _ = Application.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok");
            }
            finally
            {
                loadLayout.IsVisible = false;
            }
            
            
        }

        private async void newTranslateQR(string code)
        {
            Country country = new Country
            {
                Code = "GB",
                Language = "en"
            };

            if (Application.Current.Properties.ContainsKey("country"))
            {
                country.Code = Application.Current.Properties["country"] as string;
            }


            if (Application.Current.Properties.ContainsKey("language"))
            {
                country.Language = Application.Current.Properties["language"] as string;
            }

            // For example, a UI culture name "pt-BR" splits into ["pt", "BR"], so lang is "pt".
            string langString = System.Globalization.CultureInfo.CurrentUICulture.Name;
            string[] cultureParts = langString.Split('-');

            string lang = null;
            if (cultureParts != null && cultureParts.Length > 0)
            {
                lang = cultureParts[0];
            }
            

            try
            {
                // After a successful request in this branch analysis stays off; the result methods
                // below decide whether to resume it.
                if(lang != null) {
                    await Request.TranslateQRCodeWithSystemLang(country, lang, code, this, true);
                }
                else
                {
                    await Request.TranslateQRCode(country, code, this, true);

                    zxing.IsAnalyzing = true;
                }
            }
            catch (Exception)
            {
                // The alert is not awaited, and analysis resumes at once so the user can scan
                // again.
                _ = Application.Current.MainPage.DisplayAlert("Connection error", "Check your connection and retry.", "Ok");
                zxing.IsAnalyzing = true;
            }
            finally
            {
                // Runs on success and failure alike, so the spinner never stays up after a
                // request.
                loadLayout.IsVisible = false;
            }
        }

        public async Task showResourceNotFoundAsync()
        {
            // Awaiting the alert keeps analysis off until it is dismissed, so no new scan starts
            // behind it.
            await Application.Current.MainPage.DisplayAlert(downloadPageLabels.ErrorText, downloadPageLabels.NaResourceText, downloadPageLabels.OkText);
            zxing.IsAnalyzing = true;
        }

        public void openPDF(QRpdf qrPdf)
        {
            // new Uri throws on a malformed resource string before analysis is resumed.
            Device.OpenUri(new Uri(qrPdf.Resource));
            zxing.IsAnalyzing = true;
        }

        /// <summary>
        /// Leaves IsAnalyzing untouched, so scanning results stay ignored on return until something
        /// turns analysis back on.
        /// </summary>
        public async void openHTML(QRhtml qrHtml)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(qrHtml));
        }

        public async void openTestHTML()
        {
            QRhtml qRhtml = new QRhtml();

            qRhtml.Doc_id = "2052";
            qRhtml.Lang = "EN";
            qRhtml.Release_date = "2017-07-17";
            qRhtml.Size = "2796934";
            qRhtml.Name = "HTML_pulsantiFissi.zip";
            qRhtml.Resource = "https://downloads.example/download/downloader.php?cat=prd_docs&id=2052";
            qRhtml.Download = "https://downloads.example/download/downloader.php?type=download&cat=prd_docs&id=2052";

            await Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(qRhtml));
        }

        public async void openProduct(QRproduct qrProduct)
        {
            // The product view is wrapped in a ContentPage because navigation pushes pages, not
            // views.
            await Application.Current.MainPage.Navigation.PushAsync(new ContentPage
            {
                Content = new ProductsPage(qrProduct.Resource)
            });
        }

        /// <summary>
        /// Lists one action sheet option per document language. For options ["EN", "IT"], picking
        /// "IT" gives IndexOf 1 and opens availableDocs[1]. With duplicate languages, the first
        /// match wins.
        /// </summary>
        public async void open(List<QRhtml> availableDocs)
        {
            var options = new string[availableDocs.Count];

            for (int i = 0; i < availableDocs.Count; i++)
            {
                options[i] = availableDocs[i].Lang;
            }

            string action = await Application.Current.MainPage.DisplayActionSheet(downloadPageLabels.SelectLangText, menuLabels.CancelText, null, options);

            try
            {
                // Cancel or dismissal returns a string not in options, so IndexOf gives -1. The
                // indexer then throws, the catch swallows it and nothing opens.
                int realPosition = Array.IndexOf(options, action);
                openHTML(availableDocs[realPosition]);
            }
            catch (Exception) { }
            
            // Analysis resumes whether or not a document was chosen.
            zxing.IsAnalyzing = true;
        }


        /// <summary>
        /// A change of the Renderer property marks attach or detach. With a renderer, the old page
        /// is unhooked and the nearest ContentPage is found and hooked; without one, events are
        /// only unhooked.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                if (DependencyService.Get<IRendererResolver>().HasRenderer(this))
                {
                    Unregister();

                    Element current = Parent;
                    // Stops at the first ContentPage or at the root, whose Parent is null; a root
                    // that is not a ContentPage leaves nothing registered.
                    while (current?.Parent != null && (!(current is ContentPage)))
                    {
                        current = current.Parent;
                    }

                    if (current is ContentPage page)
                    {
                        _parentPage = page;
                        Register();
                    }
                }
                else
                {
                    Unregister();
                }
            }
        }

        void Register()
        {
            if (_parentPage != null && !_registered)
            {
                _parentPage.Appearing += OnAppearing;
                _parentPage.Disappearing += OnDisappearing;

                _registered = true;
            }
        }

        /// <summary>
        /// Clearing _parentPage forces a fresh ancestor lookup before the next Register.
        /// </summary>
        void Unregister()
        {
            if (_parentPage != null && _registered)
            {
                _parentPage.Appearing -= OnAppearing;
                _parentPage.Disappearing -= OnDisappearing;

                _registered = false;
                _parentPage = null;
            }
        }

        /// <summary>
        /// Adapters giving the parameterless handlers the EventHandler signature the page events
        /// need.
        /// </summary>
        void OnAppearing(object sender, EventArgs e)
            => OnAppearing();

        void OnDisappearing(object sender, EventArgs e)
            => OnDisappearing();

    }
}
