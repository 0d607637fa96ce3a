/*
 * Builds one tappable card for a course preview and decides, for each bound preview, which
 * localization to show and whether the user may open it. When a preview is bound, its
 * localizations are loaded by preview id, the device language or else EN becomes the current one,
 * and the tag row is rebuilt. A card tap or an enabled tag tap stores the chosen localization in
 * selectedDigitalAcademyPreviewLocalizeInfo. Then it either fetches that content or, without
 * permission, offers a login whose callback repeats the permission check. Fetched content opens as
 * a PDF or video page, chosen by its content type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvato.Page;
using Dalvato.Page.Base;
using Dalvato.request;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Dalvato.View
{
	/// <summary>
	/// Card for one course preview, bound to an renrelor.web.DigitalAcademyPreview. It shows a 16:9
	/// image, the title in the device language and one tag per available language. Tapping the card
	/// opens the current language; tapping a tag opens that language, but only when the user may
	/// read the category.
	/// </summary>
	public class DAPreviewCell : StackLayout
	{
		private MyLabel title;
		private StackLayout localizeBox;
		private renrelor.web.DigitalAcademyPreview digitalAcademyPreview;
		private IEnumerable<renrelor.web.DigitalAcademyPreviewLocalizeInfo> digitalAcademyPreviewLocalizeInfos;

		/// <summary>
		/// Set on each binding to the device-language localization, or to EN; the whole-card tap
		/// opens this one.
		/// </summary>
		private renrelor.web.DigitalAcademyPreviewLocalizeInfo currentDigitalAcademyPreviewLocalizeInfo;
		/// <summary>
		/// The localization that openPreview fetches; both open paths set it first, and
		/// loginCallBack reuses it after sign-in.
		/// </summary>
		private renrelor.web.DigitalAcademyPreviewLocalizeInfo selectedDigitalAcademyPreviewLocalizeInfo;
		private Image previewImage;
		
		/// <summary>
		/// Category ids, compared as strings, that anyone may open; any other category needs a
		/// matching entry in the stored roles.
		/// </summary>
		private string[] ALLOWED_CATEGORIES = {"1", "3", "4"};
		/// <summary>
		/// These two arrays only pick the row icon in getDAIconType; they play no part in
		/// permission.
		/// </summary>
		private string[] ALLOWED_VIDEO_ICON = {"1", "3", "4"};
		private string[] ALLOWED_DOCUMENT_ICON = {"2", "5"};
		
		public DAPreviewCell()
		{
			Orientation = Xamarin.Forms.StackOrientation.Vertical;
			Spacing = 0;
			Padding = new Thickness(4, 4, 4, 4);
			var width = Xamarin.Forms.Application.Current.MainPage.Width;
			var height = Xamarin.Forms.Application.Current.MainPage.Height;
			previewImage = new Image
			{
				Aspect = Aspect.Fill
			};

			MyLabel categoryLabel = new MyLabel
			{
				HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
				VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,

				TextColor = Color.FromHex("#ffffff"),
				VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
				FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Small, typeof(Label))
			};

			StackLayout hiddenLayout = new StackLayout()
			{
				BackgroundColor = Color.FromHex("#555"), Padding = new Xamarin.Forms.Thickness(16, 16, 16, 16),
				HeightRequest = 24, VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {categoryLabel}
			};

			title = new MyLabel
			{
				HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
				VerticalOptions = Xamarin.Forms.LayoutOptions.Start,
				FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Small, typeof(Label))
			};

			localizeBox = new StackLayout()
			{
				BackgroundColor = Color.FromHex("#eeeeee"), HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(16, 16, 16, 16)
			};

			StackLayout infoLabelFrame = new StackLayout()
			{
				BackgroundColor = Color.FromHex("#eeeeee"),
				Padding = new Xamarin.Forms.Thickness(16, 16, 16, 16), HeightRequest = 20,
				VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {title},
			};
			
			BoxView topAccentColor = new BoxView()
			{
				Background = Color.FromHex("#ef6c0e"), HeightRequest = 4
			};
			
			BoxView bottomAccentColor = new BoxView()
			{
				HeightRequest = 12
			};

			// The image source comes straight from the bound preview's Image property, while the
			// title and tags are filled in OnBindingContextChanged from the chosen localization.
			previewImage.SetBinding (Image.SourceProperty,"Image");
			categoryLabel.SetBinding (Label.TextProperty, "Category");

			// Stacked top to bottom: the 16:9 image, the title, the tag row, a 4-unit orange bar
			// and a 12-unit spacer.
			Children.Add(previewImage);
			Children.Add(infoLabelFrame);
			Children.Add(localizeBox);
			
			Children.Add(topAccentColor);
			Children.Add(bottomAccentColor);
			
			// A tap anywhere on the card opens the current localization, not a chosen tag.
			GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(openCurrent)
			});
		}
        protected override void OnBindingContextChanged()
        {
			try
			{
				// The whole body sits in a try with an empty catch. A wrong BindingContext type, a
				// missing "language" property or a course with neither the device language nor EN
				// therefore leaves the card's previous text instead of throwing, but no localization,
				// so a tap opens nothing.
				currentDigitalAcademyPreviewLocalizeInfo = null;
				digitalAcademyPreview = (renrelor.web.DigitalAcademyPreview) BindingContext;
				digitalAcademyPreviewLocalizeInfos =
					Dalvato.Page.HomePage.dataAccess.GetDigitalAcademyPreviewLocalizeInfoFromPreviewId(
						digitalAcademyPreview.Id);
				// The stored language is upper-cased to match the Lang codes, so a stored "it"
				// matches a localization whose Lang is "IT".
				var currentLangs = digitalAcademyPreviewLocalizeInfos.Where(daLocalize =>
					daLocalize.Lang == (Application.Current.Properties["language"] as string).ToUpper());
				if (currentLangs.Count() > 0)
				{
					this.currentDigitalAcademyPreviewLocalizeInfo = currentLangs.First();
				}
				else
				{
					currentDigitalAcademyPreviewLocalizeInfo = digitalAcademyPreviewLocalizeInfos.Where(daLocalize =>
						daLocalize.Lang == "en".ToUpper()).First();
				}

				title.Text = currentDigitalAcademyPreviewLocalizeInfo.Title;
				// Cleared first because a rebind would otherwise append the new icon and tags
				// after those of the previous preview.
				localizeBox.Children.Clear();
				// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order,
				// so only iOS and Android get the category icon.
				localizeBox.Children.Add(new Image()
				{
					WidthRequest = 28, HeightRequest = 28,
					Source = Device.OnPlatform(ImageSource.FromFile(getDAIconType()),
						ImageSource.FromFile(getDAIconType()), ImageSource.FromFile(""))
				});

				// Permission is decided here once per binding, and checked again on every tap by
				// openCurrent, openSelected and loginCallBack.
				if (userPermissionToReadThisFile())
				{
					// One orange tag per localization, in the order the data access returns them,
					// including the current language.
					foreach (var daPreviewLoc in digitalAcademyPreviewLocalizeInfos)
					{
						localizeBox.Children.Add(new MyLabel
						{
							Text = daPreviewLoc.Lang,
							HorizontalOptions = LayoutOptions.End,
							HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
							TextColor = Color.FromHex("#ffffff"),
							VerticalOptions = LayoutOptions.Start,
							FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Micro, typeof(Label)),
							BackgroundColor = Color.FromHex("#ef6c0e"),
							Padding = new Xamarin.Forms.Thickness(8, 8, 8, 8),
							GestureRecognizers =
							{
								new TapGestureRecognizer
								{
									// The command parameter is ignored; each lambda captures its
									// own loop variable, so each tag opens the language it shows.
									Command = new Command<renrelor.web.DigitalAcademyPreviewLocalizeInfo>(_ =>
									{
										openSelected(daPreviewLoc);
									})

								}
							}
						});
					}
				}
				else
				{
					// Without permission the tags are black, larger and inert; the card tap still
					// reaches openCurrent, which offers the login popup.
					foreach (var daPreviewLoc in digitalAcademyPreviewLocalizeInfos)
					{
						localizeBox.Children.Add(new MyLabel
						{
							Text = daPreviewLoc.Lang,
							HorizontalOptions = LayoutOptions.End,
							HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
							TextColor = Color.FromHex("#ffffff"),
							VerticalOptions = LayoutOptions.Start,
							FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Medium, typeof(Label)),
							BackgroundColor = Color.FromHex("#000000"),
							Padding = new Xamarin.Forms.Thickness(8, 8, 8, 8),
							GestureRecognizers =
							{
								new TapGestureRecognizer
								{
									Command = new Command<renrelor.web.DigitalAcademyPreviewLocalizeInfo>(_ =>
									{
									})

								}
							}
						});
					}
					
					// Appended after the tags, so the lock sits at the end of the row.
					localizeBox.Children.Add(new Image()
					{
						WidthRequest = 28, HeightRequest = 28,
						Source = Device.OnPlatform(ImageSource.FromFile("lock.png"),
							ImageSource.FromFile("lock.png"), ImageSource.FromFile(""))
					});
				}
			}
			catch (Exception _)
			{
			}
			
			// Called after the rebuild, whether or not the rebuild failed.
			base.OnBindingContextChanged();
		}

		/// <summary>
		/// Chooses the row icon by category: "1", "3" or "4" gives the video icon, and "2" or "5"
		/// the document icon, e.g. Category_id "5" returns ico_arc_on.png; any other id returns an
		/// empty file name.
		/// </summary>
		private string getDAIconType()
		{
			if (ALLOWED_VIDEO_ICON.Contains(digitalAcademyPreview.Category_id))
			{
				return "ico_video.png";
			}
			if (ALLOWED_DOCUMENT_ICON.Contains(digitalAcademyPreview.Category_id))
			{
				return "ico_arc_on.png";
			}
			return "";
		}

		/// <summary>
		/// Copies the current localization into the selected slot before the check, so that
		/// loginCallBack later opens the same language after a successful login. Without
		/// permission, each tap shows a new confirmation popup.
		/// </summary>
		private async void openCurrent()
		{
			if (digitalAcademyPreview != null && currentDigitalAcademyPreviewLocalizeInfo != null)
			{
				selectedDigitalAcademyPreviewLocalizeInfo = currentDigitalAcademyPreviewLocalizeInfo;
				
				if(userPermissionToReadThisFile())
				{
					openPreview();
				}
				else
				{
					var popup = new RedirectConfirmationPopup();
					popup.OnRedirectionConfirmed += OnAuthRedirectionConfirmed;
					Application.Current.MainPage.Navigation.PushPopupAsync(popup);
				}
			}
		}
		
		/// <summary>
		/// Runs when the popup is confirmed; the auth page receives loginCallBack so that, once the
		/// user is signed in, the stored selection is tried again.
		/// </summary>
		private void OnAuthRedirectionConfirmed(object sender, EventArgs e) {
			Application.Current.MainPage.Navigation.PushAsync(new DefaultTemplatePage(new AuthPage(loginCallBack)));
		}
		
		/// <summary>
		/// Same flow as openCurrent, but for the language of a tapped tag.
		/// </summary>
		private async void openSelected(renrelor.web.DigitalAcademyPreviewLocalizeInfo digitalAcademyPreviewLocalizeInfo)
		{
			if (digitalAcademyPreview != null && digitalAcademyPreviewLocalizeInfo != null)
			{
				selectedDigitalAcademyPreviewLocalizeInfo = digitalAcademyPreviewLocalizeInfo;
				
				if(userPermissionToReadThisFile())
				{
					openPreview();
				}
				else
				{
					var popup = new RedirectConfirmationPopup();
					popup.OnRedirectionConfirmed += OnAuthRedirectionConfirmed;
					Application.Current.MainPage.Navigation.PushPopupAsync(popup);
				}
			}
		}

		/// <summary>
		/// The selected Id is read when the queued action runs on the main thread; any exception
		/// from the request ends in the same connection alert.
		/// </summary>
		private void openPreview()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					await Request.GetDigitalAcademyPost(selectedDigitalAcademyPreviewLocalizeInfo.Id, openDAContent);
				}
				catch (Exception _)
				{
					Application.Current.MainPage.DisplayAlert("Connection error",
						"It is not possible get this content offline.\nCheck your connection and retry.", "Ok",
						FlowDirection.LeftToRight);
				}
			});
		}

		/// <summary>
		/// Content type "D" opens the PDF viewer and "V" the video player, both with the content
		/// URL and the localization Id; any other type opens nothing.
		/// </summary>
		private void openDAContent(renrelor.web.DigitalAcademyContent digitalAcademyContent)
		{
			if (digitalAcademyContent.Content_type == "D")
			{
				Application.Current.MainPage.Navigation.PushAsync(new PDFPageShowOnly(
					digitalAcademyContent.Content_url, selectedDigitalAcademyPreviewLocalizeInfo.Id));
			}
			else if (digitalAcademyContent.Content_type == "V")
			{
				Application.Current.MainPage.Navigation.PushAsync(new VideoPlayerPage(
					digitalAcademyContent.Content_url, selectedDigitalAcademyPreviewLocalizeInfo.Id));
			}
		}
		
		/// <summary>
		/// Tries again only if the roles now cover the category; otherwise login ends with no page
		/// opened.
		/// </summary>
		private void loginCallBack()
		{
			if (userPermissionToReadThisFile()){
				openPreview();
			}
		}
		
		/// <summary>
		/// Free categories pass at once. Otherwise the "roles" property is parsed from JSON into a
		/// Permission on each call and its Digitalacademy list is searched; e.g. Category_id "2"
		/// with Digitalacademy ["2"] returns true. With no stored roles the result is false.
		/// </summary>
		private bool userPermissionToReadThisFile(){
			var canOpen = false;
			if (ALLOWED_CATEGORIES.Contains(digitalAcademyPreview.Category_id))
			{
				canOpen = true;
			}
			else if (Application.Current.Properties.ContainsKey("roles"))
			{
				var perms = JsonConvert.DeserializeObject<renrelor.Permission>(
					Application.Current.Properties["roles"] as string);
				foreach (var role in perms.Digitalacademy)
				{
					if (digitalAcademyPreview.Category_id == role)
					{
						canOpen = true;
					}
				}
			}
			return canOpen;
		}
		
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			if (previewImage != null)
			{
				// Keeps the image at 16:9 of the allocated width, e.g. a width of 320 gives a
				// height of 180.
				previewImage.HeightRequest = width * 9 / 16;
			}
		}
	}
}
