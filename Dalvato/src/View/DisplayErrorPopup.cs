/*
 * Shows a modal popup with an orange title, a message and an Ok button that removes the topmost
 * popup.
 */
using Rg.Plugins.Popup.Extensions;

namespace Dalvato.View
{
	using Xamarin.Forms;
	using Rg.Plugins.Popup.Pages;
	using Dalvato.Page;

	internal class DisplayErrorPopup : PopupPage
	{
		private renrelor.web.ProfileLabels profilePageLabels;

		public DisplayErrorPopup(string titleMessage, string errorMessage)
		{
			Initialize(titleMessage, errorMessage);
		}

		private void Initialize(string titleMessage, string errorMessage)
		{
			foreach (var profileLabels in HomePage.dataAccess.GetProfileLabelsFromLanguage((Application.Current.Properties["language"] as string)))
			{
				this.profilePageLabels = profileLabels;
			}
			
			var titleSection = new StackLayout
			{
				Padding = 5
			};
			var titleToDisplay = new MyLabel
			{
				TextColor = Color.FromHex("#ef6c0e"),
				FontSize = 18,
				Text = titleMessage,
				HorizontalOptions = LayoutOptions.End
			};
			var errorToDisplay = new MyLabel
			{
				FontSize = 14,
				Text = errorMessage,
				Margin = new Thickness(0, 8, 0, 0),
				HorizontalOptions = LayoutOptions.End
			};
			titleSection.Children.Add(titleToDisplay);
			titleSection.Children.Add(errorToDisplay);

			// The button row is added under the message, so Ok sits at the bottom of the card.
			var buttons = new StackLayout{ Orientation = StackOrientation.Horizontal };
			buttons.HorizontalOptions = LayoutOptions.StartAndExpand;
			
			var okButton = new Button
			{
				Text = "Ok",
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = 0,
				TextColor = Color.FromHex("#ef6c0e"),
				Command = new Command(closePopup)
			};
			buttons.Children.Add(okButton);
			titleSection.Children.Add(buttons);
			
			// A vertically centred frame with 20-unit side margins and rounded corners holds the
			// title, the message and the button row.
			var frame = new Frame();
			frame.BackgroundColor = Color.FromHex("#ffffff");
			frame.HasShadow = true;
			frame.CornerRadius = (float) 10.0;
			frame.Margin = new Thickness(20, 0, 20, 0);
			frame.VerticalOptions = LayoutOptions.Center;
			frame.Content = titleSection;
			
			this.Content = frame;
		}
		
		private void closePopup()
		{
			// The true flag animates the removal; the call is not awaited, so closePopup returns
			// before the popup is gone.
			Application.Current.MainPage.Navigation.PopPopupAsync(true);
		}
	}
}
