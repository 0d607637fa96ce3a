/*
 * Shows a PDF from a given path in a PDFView under a custom bar that has only a back icon; it
 * offers no download. The constructor hides the platform bar and calls init, which loads the
 * language labels, builds the layout and logs the content id under "dacontent".
 */
using Dalvato.Controls;
using Dalvato.renrelor.web;
using Dalvato.Preferences;
using Dalvato.View;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalvato.Page {
	public class PDFPageShowOnly : ContentPage {
    private DownloadPageLabels downloadPageLabels;
    private PDFView pdfView;

		public PDFPageShowOnly (string path, string daContentId) {
			NavigationPage.SetHasNavigationBar (this, false);
			init(path, daContentId);
		}

    private void init(string path, string daContentId) {
      // The last label set returned for the current language is kept; if none come back, the field
      // stays null.
      foreach (DownloadPageLabels instance in HomePage.dataAccess.GetDownloadPageLabelsFromLanguage (Application.Current.Properties ["language"] as string)) downloadPageLabels = instance;

      pdfView = new PDFView {
        Uri = path,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
      };
      // Same Android zoom setup as the downloadable viewer: pinch zoom works, but the zoom buttons
      // are not drawn.
      if (Device.RuntimePlatform == Device.Android) {
        Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.EnableZoomControls (pdfView.On<Xamarin.Forms.PlatformConfiguration.Android> (), true);
        Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.DisplayZoomControls (pdfView.On<Xamarin.Forms.PlatformConfiguration.Android> (), false);
      }

      var BackTapGestureRecognizer = new TapGestureRecognizer ();
      BackTapGestureRecognizer.Tapped += BackTapGestureRecognizerOnTapped;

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

      // Only the left and centre slots are filled; with no right-hand item there is nothing to
      // trigger a download.
      var navigation = new NavigationBar ();
      navigation.LeftToolbarItems.Add (backImg);
      navigation.CentralToolBarItems.Add (icon);

      var Line = new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1 };

      // The page itself gets zero padding, and any safe-area inset is applied by the inner
      // StackLayout. That layout sets no Spacing, so its default gap separates the bar, the line
      // and the viewer.
      Padding = new Thickness (0, 0, 0, 0);
      Content = new StackLayout {
        Children = {
          navigation,
          Line,
          pdfView
        },
        Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0) : App.SafeAreaInsets
      };

      Helper.LogContent ("dacontent", daContentId);
    }

    /// <summary>
    /// Popping returns to whichever page pushed this one.
    /// </summary>
    private async void BackTapGestureRecognizerOnTapped(object sender, System.EventArgs e) {
      await Navigation.PopAsync ();
    }
  }
}
