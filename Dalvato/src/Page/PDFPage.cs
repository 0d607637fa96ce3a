/*
 * Shows a PDF in a PDFView under a custom bar with back and download icons, and can save that PDF
 * to the device and record it in the local data store. Both constructors call Init, which loads
 * the labels for the current language, builds the layout and logs the content id. The download
 * icon calls DownloadPdf, which only acts when the page was built from a QRhtml item. DownloadPdf
 * starts a download-manager job, and a status handler clears isRunning, shows alerts and, on
 * completion, writes a FileDownloaded record. The back icon pops the page.
 */
using System.Collections.Generic;
using Dalvato.Controls;
using Dalvato.renrelor.web;
using Dalvato.Preferences;
using Dalvato.View;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalvato.Page {
public class PDFPage : ContentPage {
    /// <summary>
    /// Shared by DownloadPdf and the status handler it attaches; set before the download starts, so
    /// repeated taps during a download are ignored.
    /// </summary>
    private bool isRunning;
    private DownloadPageLabels downloadPageLabels;
    private PDFView pdfView;
    /// <summary>
    /// Supplies the download URL, the file name and the metadata copied into the stored record;
    /// null for pages built from a bare path.
    /// </summary>
    private QRhtml pdfFile;

    /// <summary>
    /// Only this constructor sets pdfFile, so a page built with the path constructor has no file
    /// to download.
    /// </summary>
    public PDFPage (QRhtml file) {
      pdfFile = file;
      NavigationPage.SetHasNavigationBar (this, false);
      Init(file.Download, pdfFile.Doc_id);
    }

    /// <summary>
    /// Leaves pdfFile null and does not change the navigation bar setting, so this page keeps the
    /// platform bar and cannot download.
    /// </summary>
    public PDFPage (string path, string contentId) {
      Init(path, contentId);
    }

    private void Init (string path, string contentId) {
      // If several label sets come back, the last one is kept; if none come back,
      // downloadPageLabels stays null.
      foreach (DownloadPageLabels instance in HomePage.dataAccess.GetDownloadPageLabelsFromLanguage (Application.Current.Properties ["language"] as string)) downloadPageLabels = instance;

      pdfView = new PDFView {
        Uri = path,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
      };
      // On Android, pinch zoom is turned on but the on-screen zoom buttons stay hidden.
      if (Device.RuntimePlatform == Device.Android) {
        Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.EnableZoomControls (pdfView.On<Xamarin.Forms.PlatformConfiguration.Android> (), true);
        Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.DisplayZoomControls (pdfView.On<Xamarin.Forms.PlatformConfiguration.Android> (), false);
      }

      var BackTapGestureRecognizer = new TapGestureRecognizer ();
      BackTapGestureRecognizer.Tapped += BackTapGestureRecognizerOnTapped;

      var DownloadTapGestureRecognizer = new TapGestureRecognizer ();
      DownloadTapGestureRecognizer.Tapped += DownloadTapGestureRecognizerOnTapped;

      var backImg = new Image {
        Source = "ico_back", HeightRequest = 40,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            GestureRecognizers = { BackTapGestureRecognizer }
      };

      var icon = new Image {
        Source = "dalvato_logos", HeightRequest = 50,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start
      };

      var downloadImage = new Image {
        Source = "ico_dwl_outline", HeightRequest = 40,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            GestureRecognizers = { DownloadTapGestureRecognizer }
      };

      var navigation = new NavigationBar ();
      navigation.LeftToolbarItems.Add (backImg);
      navigation.CentralToolBarItems.Add (icon);
      navigation.RightToolbarItems.Add (downloadImage);

      var Line = new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1 };

      // Spacing 0 keeps the grey line flush with the bar. The safe-area insets are used only when
      // they are non-empty, so other devices get no padding.
      Content = new StackLayout {
        Children = {
          navigation,
          Line,
          pdfView
        },
        Spacing = 0,
        Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0) : App.SafeAreaInsets
      };
      
      // The id is logged under the "document" category, separate from the "dacontent" category
      // used by the show-only page.
      Helper.LogContent ("document", contentId);
    }

    private async void BackTapGestureRecognizerOnTapped(object sender, System.EventArgs e) {
      await Navigation.PopAsync ();
    }

    private void DownloadTapGestureRecognizerOnTapped(object sender, System.EventArgs e) {
      DownloadPdf ();
    }

    /// <summary>
    /// isRunning blocks a second download until the current one reports FAILED, CANCELED or
    /// COMPLETED; it is not cleared for any other status.
    /// </summary>
    public void DownloadPdf () {
      // The isRunning check lets only one download run at a time; the pdfFile check turns the tap
      // into a no-op for path-built pages.
      if (!isRunning && pdfFile != null) {
        isRunning = true;
        // The alert is queued without being awaited, so the download starts while the message is
        // still on screen.
        Device.BeginInvokeOnMainThread (async () => await DisplayAlert (downloadPageLabels.DownloadText, downloadPageLabels.DownloadProgressText, downloadPageLabels.OkText));
        var downloadManager = CrossDownloadManager.Current;
        var parameters = new Dictionary<string, string> ();
        // The item's name is used three times: as the download file name, as the stored Name, and
        // as the fallback Doc_id.
        var dwnlFileName = pdfFile.Name;
        parameters.Add ("filename", dwnlFileName);
        parameters.Add ("id", "");
        parameters.Add ("format", ".pdf");
        // The URL downloaded is the same one the viewer was given in the QRhtml constructor.
        var file = downloadManager.CreateDownloadFile (pdfFile.Download, parameters);
        file.PropertyChanged += (sender, e) => {
          // Changes to other properties, such as progress, are ignored.
          if (e.PropertyName == "Status") {
            switch (((IDownloadFile) sender).Status) {
              case DownloadFileStatus.RUNNING:
                isRunning = true;
                break;
              case DownloadFileStatus.FAILED:
                // Alerts are marshalled to the main thread because the status change may be raised
                // on a background thread.
                Device.BeginInvokeOnMainThread (async () => await DisplayAlert (downloadPageLabels.ErrorText, downloadPageLabels.DownloadFailedText, downloadPageLabels.OkText));
                isRunning = false;
                break;
              case DownloadFileStatus.CANCELED:
                isRunning = false;
                break;
              case DownloadFileStatus.COMPLETED:
                isRunning = false;
                FileDownloaded dbDownload = new FileDownloaded ();
                // When the item has no Doc_id, the record is keyed by the file name instead; for
                // example, a file named "guide" is stored under Doc_id "guide".
                if (pdfFile.Doc_id != null) {
                  dbDownload.Doc_id = pdfFile.Doc_id;
                } else {
                  dbDownload.Doc_id = dwnlFileName;
                }
                dbDownload.DocRef = "";
                dbDownload.Link = pdfFile.Download;
                dbDownload.Languages = pdfFile.Lang;
                if (pdfFile.Release_date != null) {
                  dbDownload.Release_date = pdfFile.Release_date;
                } else {
                  dbDownload.Release_date = "";
                }
                dbDownload.Size = pdfFile.Size;
                dbDownload.Name = dwnlFileName;
                dbDownload.Path = file.DestinationPathName;
                // Any earlier record with this Doc_id is deleted before saving, so downloading the
                // same document again replaces its entry rather than adding another.
                HomePage.dataAccess.DeleteDownloadedFileFromDocId (dbDownload.Doc_id);
                HomePage.dataAccess.SaveDownloadedFile (dbDownload);
                Device.BeginInvokeOnMainThread (async () => await DisplayAlert (downloadPageLabels.DownloadText, downloadPageLabels.DownloadFinishedText, downloadPageLabels.OkText));
                break;
              default:
                return;
            }
          }
        };
        // The handler is attached before Start, so a status change raised as soon as the download
        // begins is not missed.
        downloadManager.Start (file, true);
      }
    }
  }
}
