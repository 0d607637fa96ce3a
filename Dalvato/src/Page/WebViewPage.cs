/*
 * Shows a web page in one of two modes. One is a bare WebView for a URL. The other is an HTML
 * manual described by a QRhtml, with a header offering back and download. A download tap runs
 * downloadPage, which hands the manual's zip link to the platform download manager and follows its
 * status through PropertyChanged. On completion, unzip extracts the archive into a sibling folder
 * and the file is recorded through HomePage.dataAccess. The isRunning flag is shared by the tap
 * handler and the status callback. downloadPageLabels supplies every alert text and is assigned
 * only by the QRhtml constructor.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dalvato.Controls;
using Dalvato.env;
using Dalvato.renrelor.web;
using Dalvato.Preferences;
using Dalvato.View;
using ICSharpCode.SharpZipLib.Zip;
using PCLStorage;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Forms;
using FileAccess = PCLStorage.FileAccess;

namespace Dalvato.Page
{
    public class WebViewPage : ContentPage
    {
        private const string DEFAULT_URL = "http://downloads.vendor-dev.example/download/downloader.php?cat=prd_docs&id=1235";
        private WebView webView;
        /// <summary>
        /// True from the moment a download is requested until its status callback or the start
        /// failure clears it; read only by downloadPage.
        /// </summary>
        bool isRunning;
        /// <summary>
        /// The manual being shown; downloadPage reads its Name, Lang, Doc_id, Download,
        /// Release_date and Size.
        /// </summary>
        private QRhtml QRhtml;
        private DownloadPageLabels downloadPageLabels;
        
        /// <summary>
        /// Plain mode: only the web view is added, with no header, so there is no download button
        /// and QRhtml and downloadPageLabels stay unset.
        /// </summary>
        public WebViewPage(string url = DEFAULT_URL)
        {
            webView = new WebView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = url
            };
            
            StackLayout s = new StackLayout();
            s.Children.Add(webView);

            Content = s;
        }
        
        public WebViewPage(QRhtml qrHtml)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // Keeps the last label set returned for the stored language; if the query returns
            // none, downloadPageLabels is left unassigned.
            foreach (var label in HomePage.dataAccess.GetDownloadPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                downloadPageLabels = label;
            }

            QRhtml = qrHtml;
            
            // Loads the manual's Resource in a MyWebViewCustomError rather than a plain WebView.
            webView = new MyWebViewCustomError()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = qrHtml.Resource
            };

            TapGestureRecognizer BackTapGestureRecognizer = new TapGestureRecognizer();
            BackTapGestureRecognizer.Tapped += BackTapGestureRecognizerOnTapped;
            
            TapGestureRecognizer DownloadTapGestureRecognizer = new TapGestureRecognizer();
            DownloadTapGestureRecognizer.Tapped += DownloadTapGestureRecognizerOnTapped;    
            
            Image backButton = new Image
            {
                Source = "ico_back",
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            backButton.GestureRecognizers.Add(BackTapGestureRecognizer);

            Image mainLogo = new Image
            {
                Source = "dalvato_logos",
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };
            
            Image downloadButton = new Image
            {
                Source = "ico_dwl_outline",
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            downloadButton.GestureRecognizers.Add(DownloadTapGestureRecognizer);

            NavigationBar navigationBar = new NavigationBar();
            navigationBar.LeftToolbarItems.Add(backButton);
            navigationBar.CentralToolBarItems.Add(mainLogo);
            navigationBar.RightToolbarItems.Add(downloadButton);
            
            BoxView dividerBoxView = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1
            };
            
            StackLayout s = new StackLayout();
            s.Children.Add(navigationBar);
            s.Children.Add(dividerBoxView);
            s.Children.Add(webView);
            // Unlike the template page, the insets are applied as they are, with no empty check.
            s.Padding = App.SafeAreaInsets;
            // Zero spacing keeps the header, divider and web view flush against each other.
            s.Spacing = 0;
            Content = s;

            // Produce the web load log
            Helper.LogContent(LogTypes.manual, qrHtml.Doc_id);
        } 
        
        private async void BackTapGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            // Remove the page from the navigation stack
            await Navigation.PopAsync();
        }
        
        private void DownloadTapGestureRecognizerOnTapped(object sender, EventArgs e)

        {
            downloadPage();
        }

        /// <summary>
        /// Starts one download at a time; isRunning blocks further taps until the download reports
        /// FAILED, CANCELED or COMPLETED, or until starting it throws.
        /// </summary>
        public void downloadPage()
        {
            if (!isRunning)
            {
                // Set before anything else, so a second tap during setup is ignored.
                isRunning = true;
                
                string dwnlFileName;
                
                IDownloadManager manager = CrossDownloadManager.Current;

                var headers = new System.Collections.Generic.Dictionary<string, string>();
                
                // For example, Name "Manual.zip" gives "Manual"; a null or empty Name with Lang
                // "en" gives "Document_en". Replace removes every ".zip" in the name, not only a
                // trailing one.
                if (QRhtml.Name != null && QRhtml.Name != "") dwnlFileName = QRhtml.Name.Replace(".zip", "");
                else dwnlFileName = "Document_" + QRhtml.Lang;
                
                // These headers are handed to CreateDownloadFile together with the link; the file
                // name chosen above also becomes the Name saved on completion.
                headers.Add("filename", dwnlFileName);
                headers.Add("id", "");
                headers.Add("format", ".zip");
                
                try
                {
                    var file = manager.CreateDownloadFile(QRhtml.Download, headers);
                    // The handler is attached before Start is called, so it sees every status
                    // change of this download.
                    file.PropertyChanged += (async (sender, e) =>
                    {
                        if (e.PropertyName == "Status")
                        {
                            switch (((IDownloadFile)sender).Status)
                            {
                                case DownloadFileStatus.RUNNING:
                                    isRunning = true;
                                    // The alert is posted with BeginInvokeOnMainThread so it runs
                                    // on the main thread whichever thread raises the status
                                    // change; it appears each time the status becomes RUNNING.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await DisplayAlert(downloadPageLabels.DownloadText, downloadPageLabels.DownloadProgressText, downloadPageLabels.OkText);
                                    });
                                    break;
                                
                                case DownloadFileStatus.FAILED:
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await DisplayAlert(downloadPageLabels.ErrorText, downloadPageLabels.DownloadFailedText, downloadPageLabels.OkText);
                                    });
                                    isRunning = false;
                                    break;
                                
                                // A cancel only releases the flag, with no alert and no record
                                // saved.
                                case DownloadFileStatus.CANCELED:
                                    isRunning = false;
                                    break;
                                
                                case DownloadFileStatus.COMPLETED:
                                    isRunning = false;
                                    FileDownloaded fileDownloaded = new FileDownloaded();

                                    // Without a Doc_id, the file name from above serves as the
                                    // key, e.g. "Document_en".
                                    if (QRhtml.Doc_id != null) fileDownloaded.Doc_id = QRhtml.Doc_id;
                                    else fileDownloaded.Doc_id = dwnlFileName;
                                    
                                    fileDownloaded.DocRef = "";
                                    fileDownloaded.Link = QRhtml.Download;
                                    fileDownloaded.Languages = QRhtml.Lang;

                                    // A missing release date is stored as an empty string rather
                                    // than null.
                                    if (QRhtml.Release_date != null) fileDownloaded.Release_date = QRhtml.Release_date;
                                    else fileDownloaded.Release_date = "";

                                    
                                    fileDownloaded.Size = QRhtml.Size;
                                    fileDownloaded.Name = dwnlFileName;
                                    fileDownloaded.Path = file.DestinationPathName;

                                    // Delete the entry if there is already
                                    HomePage.dataAccess.DeleteDownloadedFileFromDocId(fileDownloaded.Doc_id);
                                    
                                    try
                                    {
                                        // unzip shows its own error alert and rethrows; the empty
                                        // catch below then skips SaveDownloadedFile, so only a
                                        // successfully extracted file is recorded.
                                        await unzip(file.DestinationPathName);
                                        HomePage.dataAccess.SaveDownloadedFile(fileDownloaded);
                                    }
                                    catch (Exception)
                                    {
                                        // Alert for error of download done in unzip method 
                                    }
                                    
                                    break;
                            }
                        }
                    });

                    manager.Start(file, true);
                }
                catch (Exception)
                {
                    // Clears the flag so the user can tap again after CreateDownloadFile or Start
                    // throws.
                    isRunning = false;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(downloadPageLabels.ErrorText, downloadPageLabels.DownloadFailedText, downloadPageLabels.OkText);
                    });
                }
            }
        }

        /// <summary>
        /// Extracts the zip at path into a folder named after the zip without ".zip", created next
        /// to it. Any exception is rethrown to the caller after an error alert.
        /// </summary>
        public async Task unzip(string path)
        {
            try
            {
                path = (new Uri(path)).ToString();

                var zipFile = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(path.Replace("file://",""));
                
                // Removing the file name from its path leaves the containing folder, e.g.
                // "/data/x/".
                var lastFolder = await PCLStorage.FileSystem.Current.GetFolderFromPathAsync(zipFile.Path.Replace(zipFile.Name, ""));
                // OpenIfExists reuses a folder left by an earlier download, and ReplaceExisting
                // below overwrites its files.
                var newFolder = await lastFolder.CreateFolderAsync(zipFile.Name.Replace(".zip", ""), CreationCollisionOption.OpenIfExists);
                
                Stream streamZip = await zipFile.OpenAsync(FileAccess.Read);
                using (ZipInputStream s = new ZipInputStream(streamZip))
                {
                    ZipEntry theEntry;
                    
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        // Entries whose names resolve outside the target folder, such as
                        // "../x.txt", are skipped and not written.
                        if (!IsInsideFolder(newFolder.Path, theEntry.Name))
                        {
                            continue;
                        }

                        string directoryName = System.IO.Path.GetDirectoryName(theEntry.Name);
                        string fileName = System.IO.Path.GetFileName(theEntry.Name);

                        // Entries inside subdirectories first get those directories created under
                        // the target folder.
                        if (directoryName.Length > 0)
                        {
                            await newFolder.CreateFolderAsync(
                                directoryName,
                                CreationCollisionOption.OpenIfExists);
                        }

                        // Directory-only entries have an empty file name and produce no file.
                        if (fileName != String.Empty)
                        {
                            IFile file = await newFolder.CreateFileAsync(theEntry.Name, CreationCollisionOption.ReplaceExisting);
                            using (Stream streamWriter = await file.OpenAsync(FileAccess.ReadAndWrite))
                            {
                                // Copies the current entry in chunks of up to 2048 bytes.
                                // ZipInputStream.Read returns 0 at the end of the current entry,
                                // which ends the loop.
                                int size = 2048;
                                byte[] data = new byte[size];
                                
                                while (true)
                                {
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                
                // The success alert is shown only after every entry has been processed.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(downloadPageLabels.DownloadText, downloadPageLabels.DownloadFinishedText, downloadPageLabels.OkText);
                });
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(downloadPageLabels.ErrorText, "Error during unzip the file. Check the content." , downloadPageLabels.OkText);
                    
                });
                // Rethrowing lets downloadPage skip saving the record.
                throw e;
            }
        }

        /// <summary>
        /// Resolves entryName against baseFolder and checks that the result still starts with the
        /// base path.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string entryName)
        {
            string basePath = System.IO.Path.GetFullPath(baseFolder);
            string separator = System.IO.Path.DirectorySeparatorChar.ToString();
            // The trailing separator stops a sibling such as "/data/ManualOther" from passing the
            // prefix test for "/data/Manual".
            if (!basePath.EndsWith(separator)) basePath += separator;
            string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, entryName));
            // For example, base "/data/docs/Manual" with entry "../x.txt" resolves to
            // "/data/docs/x.txt". That does not start with "/data/docs/Manual/", so the result is
            // false.
            return target.StartsWith(basePath, StringComparison.Ordinal);
        }
    }
}
