/*
 * Shows a remote image under a custom navigation bar with back and download buttons, and downloads
 * that image on request through the cross-platform download manager. A download tap calls
 * downloadImage. It is guarded by isRunning: it shows a progress alert, sends the file metadata
 * from imageFile to the manager and starts the transfer. A status listener on the download handles
 * the result. On completion it saves a FileDownloaded record through HomePage.dataAccess and shows
 * a finished alert. On failure it shows an error. It clears isRunning on completion, failure or
 * cancellation. The alert texts come from labels loaded for the language held in the application
 * properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using Dalvato.Controls;
using Dalvato.renrelor.web;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.Page
{
    public class ImageViewPage : ContentPage
    {
        /// <summary>
        /// Set when a download starts and cleared by the status listener on completion, failure or
        /// cancellation; while it is set, further download taps start nothing.
        /// </summary>
        private bool isRunning = false;
        /// <summary>
        /// Localized titles and messages used by every alert on this page; filled in init.
        /// </summary>
        private DownloadPageLabels downloadPageLabels;
        private Image image;
        /// <summary>
        /// Metadata of the shown image; its Download link, Doc_id, Name, Type, Lang, Size and
        /// Release_date feed both the download request and the saved record.
        /// </summary>
        private QRhtml imageFile;

        /// <summary>
        /// path is parsed with new Uri, so it must be an absolute URI string; a relative or
        /// malformed string throws while the page is being built.
        /// </summary>
        public ImageViewPage(string path, QRhtml file)
        {

            imageFile = file;
            NavigationPage.SetHasNavigationBar(this, false);
            init(path);
        }

        void init(string path)
        {
            // The query may return several labels for the language, and the loop keeps the last
            // one. The "language" key must already be in Application.Current.Properties, since the
            // indexer throws when the key is absent.
            foreach (DownloadPageLabels label in HomePage.dataAccess.GetDownloadPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                downloadPageLabels = label;
            }
            image = new Image()
            {
                Source = ImageSource.FromUri(new Uri(path)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            Padding = new Thickness(0, 0, 0, 0);

            TapGestureRecognizer backTapGestureRecognizer = new TapGestureRecognizer();
            backTapGestureRecognizer.Tapped += BackTapGestureRecognizerOnTapped;

            TapGestureRecognizer downloadTapGestureRecognizer = new TapGestureRecognizer();
            downloadTapGestureRecognizer.Tapped += DownloadTapGestureRecognizerOnTapped;

            Image backButton = new Image()
            {
                Source = "ico_back",
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                GestureRecognizers = { backTapGestureRecognizer }
            };
            Image logoImage = new Image()
            {
                Source = "dalvato_logos",
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
            };

            Image downloadButton = new Image()
            {
                Source = "ico_dwl_outline",
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                GestureRecognizers = { downloadTapGestureRecognizer }
            };

            NavigationBar navigationBar = new NavigationBar();
            navigationBar.LeftToolbarItems.Add(backButton);
            navigationBar.CentralToolBarItems.Add(logoImage);
            navigationBar.RightToolbarItems.Add(downloadButton);

            BoxView line = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1,
            };

            StackLayout stackLayout = new StackLayout()
            {
                Children = { navigationBar, line, image },
                Spacing = 0
            };
            // The app's safe-area insets become the padding when they are set, keeping the bar and
            // image inside the usable screen area; otherwise there is no padding.
            stackLayout.Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0, 0, 0, 0) : App.SafeAreaInsets;
            Content = stackLayout;
        }

        private async void BackTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void DownloadTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            downloadImage();
        }

        public void downloadImage()
        {
            // While a download is in flight, repeated taps fall through here and do nothing.
            if (!isRunning)
            {
                isRunning = true;
                // The alert is dispatched to the main thread and not awaited, so the download is
                // created and started while the progress message is still showing.
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert(downloadPageLabels.DownloadText, downloadPageLabels.DownloadProgressText, downloadPageLabels.OkText);
                });
                var downloadManager = CrossDownloadManager.Current;
                // These values go to the download manager with the URL: the trimmed file name, an
                // empty id, and an extension built from Type, e.g. Type "jpg" gives ".jpg".
                var dict = new Dictionary<string, string>();
                // Keeps the text before the first dot, e.g. "manual.v2.jpg" gives "manual"; without a
                // Doc_id the file's name is used.
                string dwnlFileName = (imageFile.Doc_id ?? imageFile.Name).Split('.')[0];
                dict.Add("filename", dwnlFileName);
                dict.Add("id", "");
                dict.Add("format", "." + imageFile.Type);
                var file = downloadManager.CreateDownloadFile(imageFile.Download, dict);
                // The listener is attached before Start so no status change is missed; it acts
                // only on Status changes and ignores other property notifications.
                file.PropertyChanged += ((sender, e) => {
                    if (e.PropertyName == "Status")
                    {
                        switch (((IDownloadFile)sender).Status)
                        {
                            case DownloadFileStatus.COMPLETED:
                                isRunning = false;
                                // The record copies imageFile. Doc_id falls back to the same
                                // trimmed name used for the download, and a null Release_date is
                                // stored as an empty string.
                                FileDownloaded doc = new FileDownloaded();
                                if (imageFile.Doc_id != null)
                                {
                                    doc.Doc_id = imageFile.Doc_id;
                                }
                                else
                                {
                                    doc.Doc_id = dwnlFileName;
                                }
                                doc.DocRef = "";
                                doc.Link = imageFile.Download;
                                doc.Languages = imageFile.Lang;
                                if (imageFile.Release_date != null)
                                {
                                    doc.Release_date = imageFile.Release_date;
                                }
                                else
                                {
                                    doc.Release_date = "";
                                }
                                doc.Size = imageFile.Size;
                                doc.Name = dwnlFileName;
                                // DestinationPathName is read only after completion, when it holds
                                // the location of the finished file.
                                doc.Path = file.DestinationPathName;
                                // Deleting by Doc_id before saving leaves one stored record per
                                // document, so downloading the same file again replaces its entry.
                                HomePage.dataAccess.DeleteDownloadedFileFromDocId(doc.Doc_id);
                                HomePage.dataAccess.SaveDownloadedFile(doc);
                                // DisplayAlert touches the UI, so it is dispatched to the main
                                // thread from the status callback.
                                Device.BeginInvokeOnMainThread(async () => {
                                    await DisplayAlert(downloadPageLabels.DownloadText, downloadPageLabels.DownloadFinishedText, downloadPageLabels.OkText);
                                });
                                break;
                            // Clearing the flag on failure or cancel lets the user retry by tapping
                            // download again.
                            case DownloadFileStatus.FAILED:
                                Device.BeginInvokeOnMainThread(async () => {
                                    await DisplayAlert(downloadPageLabels.ErrorText, downloadPageLabels.DownloadFailedText, downloadPageLabels.OkText);
                                });
                                isRunning = false;
                                break;
                            case DownloadFileStatus.CANCELED:
                                isRunning = false;
                                break;
                            case DownloadFileStatus.RUNNING:
                                // Keeps the guard up while the manager reports the transfer as
                                // running, so taps during the run stay ignored.
                                isRunning = true;
                                break;
                        }
                    }
                });
                downloadManager.Start(file);
            }
        }

    }
}
