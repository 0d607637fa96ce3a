/*
 * Shows a caller-supplied HTML string in a WebView under a custom bar with a back icon. Building
 * the page also sets the "policy_readed" application property to "true", so the flag is set as
 * soon as the page is constructed, whether or not the content is scrolled or read.
 */
using Dalvato.Controls;
using Dalvato.Preferences;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalvato.Page {
public class PrivacyPage : ContentPage {

    public PrivacyPage (string privacyContent) {
      NavigationPage.SetHasNavigationBar (this, false);
      // The HTML is rendered straight from the string, with no URL loaded, so the page shows only
      // what the caller passes in.
      WebView webView = new WebView {
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Source = new HtmlWebViewSource {
          Html = privacyContent
        }
      };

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

      var navigation = new NavigationBar ();
      navigation.LeftToolbarItems.Add (backImg);
      navigation.CentralToolBarItems.Add (icon);

      var Line = new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1 };

      // The safe-area insets are used as padding when non-empty; otherwise the padding is zero.
      Content = new StackLayout {
        Children = {
          navigation,
          Line,
          webView
        },
        Padding = App.SafeAreaInsets.IsEmpty ? new Thickness(0) : App.SafeAreaInsets
      };
      // The value is the string "true", not a bool, so code reading it must compare strings.
      Application.Current.Properties ["policy_readed"] = "true";
    }

    private async void BackTapGestureRecognizerOnTapped(object sender, System.EventArgs e) {
      await Navigation.PopAsync ();
    }
  }
}
