/*
 * Shows one digital academy preview as a tile with an image, a localized title, a row of language
 * badges and an orange bar. Each time the binding context changes, the cell loads the preview's
 * localizations, picks the one for the app language (falling back to EN) and rebuilds the badges,
 * which can be tapped only when the user may read the category. A tap on the tile or on a badge
 * stores the chosen localization in selectedDigitalAcademyPreviewLocalizeInfo. It then either
 * fetches the post and pushes a PDF or video page, or pushes a login page whose callback checks
 * permission again and opens that same selection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dalvato.renrelor.web;
using Dalvato.request;
using Dalvato.renrelor;
using Dalvato.Page;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace Dalvato.View
{
    public class DAHorizontalPreviewCell : StackLayout
    {
        MyLabel title;
        Image previewImage;

        StackLayout localizeBox;

        DigitalAcademyPreview digitalAcademyPreview;
        IEnumerable<DigitalAcademyPreviewLocalizeInfo> digitalAcademyPreviewLocalizeInfos;
        /// <summary>
        /// Localization for the app language, or EN; the tile tap opens it, and it stays null when
        /// the last binding update failed.
        /// </summary>
        DigitalAcademyPreviewLocalizeInfo currentDigitalAcademyPreviewLocalizeInfo;
        /// <summary>
        /// Localization last chosen by a tile or badge tap; openPreview, openDAContent and
        /// loginCallBack read it after their awaits, so a later tap replaces what they open.
        /// </summary>
        DigitalAcademyPreviewLocalizeInfo selectedDigitalAcademyPreviewLocalizeInfo;

        /// <summary>
        /// Category ids anyone may open without roles; compared as strings with Category_id.
        /// </summary>
        string[] ALLOWED_CATEGORIES = { "1", "3", "4" };
        /// <summary>
        /// Icon sets for getDAIconType; a category in neither set gets an empty file name.
        /// </summary>
        string[] ALLOWED_VIDEO_ICON = { "1", "3", "4" };
        string[] ALLOWED_DOCUMENT_ICON = { "2", "5" };

        public DAHorizontalPreviewCell()
        {
            Orientation = StackOrientation.Vertical;
            Spacing = 0;
            Padding = new Thickness(4, 4, 4, 4);
            VerticalOptions = LayoutOptions.Start;
            // Width is read from the main page once, here; on a 360-wide page the cell asks for
            // 180.
            WidthRequest = Application.Current.MainPage.Width / 2;
			HorizontalOptions = LayoutOptions.Start;

            // Initial height, 360 / 3.98 ≈ 90 on a 360-wide page; OnBindingContextChanged replaces
            // it with Width / 3.6.
            previewImage = new Image() { Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.Start, HeightRequest = Application.Current.MainPage.Width / 3.98 };

            var categoryLabel = new MyLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#ffffff"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			};
			var greyBox = new StackLayout()
			{
				BackgroundColor = Color.FromHex("#555"),
				Padding = new Thickness(16, 16, 16, 16),
				HeightRequest = 44,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start,
				Children =
				{
					categoryLabel
				}
			};

            title = new MyLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };

			localizeBox = new StackLayout()
			{
				BackgroundColor = Color.FromHex("#eeeeee"),
				HorizontalOptions = LayoutOptions.Fill,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(8, 8, 8, 16),
			};

			var infoLayout = new StackLayout()
			{
				BackgroundColor = Color.FromHex("#eeeeee"),
				Padding = new Thickness(16, 16, 16, 4),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { title }
			};

			// These bindings resolve against the Image and Category properties of whatever object
			// is the binding context.
			previewImage.SetBinding(Image.SourceProperty, "Image");
			categoryLabel.SetBinding(Label.TextProperty, "Category");

			var divisor = new BoxView{
				Background = Color.FromHex("#ef6c0e"),
				HeightRequest = 4
			};

			Children.Add(new StackLayout
            {
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {
					previewImage,
					infoLayout,
					localizeBox,
					divisor
				}
			});

            // Tap on the whole cell; badges add their own recognizers for a specific language.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = new Command(openCurrent);
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        protected override void OnBindingContextChanged()
        {
            try
            {
                // Cast first, so a binding context of any other type throws and the catch below
                // leaves the tile without a title or badges. No localization is kept from an
                // earlier preview, so a tap then opens nothing.
                currentDigitalAcademyPreviewLocalizeInfo = null;
                digitalAcademyPreview = (DigitalAcademyPreview)BindingContext;

                // Every localization stored for this preview id; the badges below are one per
                // entry, in this order.
                digitalAcademyPreviewLocalizeInfos = HomePage.dataAccess.GetDigitalAcademyPreviewLocalizeInfoFromPreviewId(digitalAcademyPreview.Id);

				// The stored "language" value is upper-cased before comparing, so "it" matches
				// only Lang "IT"; a missing key throws and the catch ends the update.
				var daPLangCurrentApp = digitalAcademyPreviewLocalizeInfos.Where(daLocalize => daLocalize.Lang == (Application.Current.Properties["language"] as string).ToUpper());

				if (daPLangCurrentApp.Count() > 0)
				{
					currentDigitalAcademyPreviewLocalizeInfo = daPLangCurrentApp.First();
				}
				else
				{
					// Fallback to the EN entry; if none exists, First throws and the catch stops
					// the update before the title and badges are redrawn.
					currentDigitalAcademyPreviewLocalizeInfo = digitalAcademyPreviewLocalizeInfos.Where(daLocalize => daLocalize.Lang == "en".ToUpper()).First();
				}		

				title.Text = currentDigitalAcademyPreviewLocalizeInfo.Title;

                // Cleared because this method can run again for a new context; without it badges
                // from the earlier preview would pile up.
                localizeBox.Children.Clear();

                // Category icon goes first in the row; Device.OnPlatform picks the iOS, Android or
                // Windows Phone argument, and the last gets an empty file name.
                localizeBox.Children.Add(new Image() { WidthRequest = 28, HeightRequest = 28, Source = Device.OnPlatform(ImageSource.FromFile(getDAIconType()), ImageSource.FromFile(getDAIconType()), ImageSource.FromFile("")) });

                // Readable categories get orange badges that open their language; otherwise black
                // badges that do nothing plus a lock icon at the end.
                if (userPermissionToReadThisFile())
                {
                    // A foreach variable is fresh for each pass, so each badge's lambda opens its
                    // own localization; the command parameter is ignored.
                    foreach (DigitalAcademyPreviewLocalizeInfo daPreviewLoc in digitalAcademyPreviewLocalizeInfos)
                    {
                        MyLabel localizeLabel = new MyLabel()
                        {
                            Text = daPreviewLoc.Lang,
                            HorizontalOptions = LayoutOptions.End,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Color.FromHex("#ffffff"),
                            VerticalOptions = LayoutOptions.Start,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            BackgroundColor = Color.FromHex("#ef6c0e"),
                            Padding = new Thickness(8, 8, 8, 8),
                            GestureRecognizers = { new TapGestureRecognizer { Command = new Command<DigitalAcademyPreviewLocalizeInfo>(_ => openSelected(daPreviewLoc)) } }
                        };

                        localizeBox.Children.Add(localizeLabel);
                    }
                }
                else
                {
                    foreach (DigitalAcademyPreviewLocalizeInfo daPreviewLoc in digitalAcademyPreviewLocalizeInfos)
                    {
                        MyLabel localizeLabel = new MyLabel()
                        {
                            Text = daPreviewLoc.Lang,
                            HorizontalOptions = LayoutOptions.End,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Color.FromHex("#ffffff"),
                            VerticalOptions = LayoutOptions.Start,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            BackgroundColor = Color.FromHex("#000000"),
                            Padding = new Thickness(8, 8, 8, 8),
                            GestureRecognizers = { new TapGestureRecognizer { Command = new Command<DigitalAcademyPreviewLocalizeInfo>(_ => { }) } }
                        };

                        localizeBox.Children.Add(localizeLabel);
                    }

                    localizeBox.Children.Add(new Image() { WidthRequest = 28, HeightRequest = 28, Source = Device.OnPlatform(ImageSource.FromFile("lock.png"), ImageSource.FromFile("lock.png"), ImageSource.FromFile("")) });
                }
            }
            catch (Exception){ }

			// Recomputed on every context change from the current page width: a 360-wide page
			// gives 180 by 100.
			previewImage.WidthRequest = Application.Current.MainPage.Width / 2;
			previewImage.HeightRequest = (Application.Current.MainPage.Width) / 3.6;
			base.OnBindingContextChanged();
		}

        async void openCurrent()
        {
            // Both fields are set only by a successful binding update, so a tap on a failed tile
            // does nothing.
            if (digitalAcademyPreview != null && currentDigitalAcademyPreviewLocalizeInfo != null)
            {
                // Stored before the permission check so loginCallBack can open this same
                // localization after login.
                selectedDigitalAcademyPreviewLocalizeInfo = currentDigitalAcademyPreviewLocalizeInfo;
                if (userPermissionToReadThisFile())
                {
                    openPreview();
                }
                else
                {
                    // Users without permission get a login page; the callback runs the check
                    // again.
                    await Application.Current.MainPage.Navigation.PushAsync(new ContentPage { Content = new AuthPage(loginCallBack) });
                }
            }
        }

        /// <summary>
        /// Same flow as openCurrent, but for the language badge that was tapped.
        /// </summary>
        async void openSelected(DigitalAcademyPreviewLocalizeInfo digitalAcademyPreviewLocalizeInfo)
        {
            if (digitalAcademyPreview != null && digitalAcademyPreviewLocalizeInfo != null)
            {
                selectedDigitalAcademyPreviewLocalizeInfo = digitalAcademyPreviewLocalizeInfo;
                if (userPermissionToReadThisFile())
                {
                    openPreview();
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new ContentPage { Content = new AuthPage(loginCallBack) });
                }
            }
        }

        void openPreview()
        {
            // Runs the request on the main thread; openDAContent receives the result as a
            // callback.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Uses the localization id, not the preview id, so each language fetches its own
                // post.
                await Request.GetDigitalAcademyPost(selectedDigitalAcademyPreviewLocalizeInfo.Id, openDAContent);
            });
        }

        void openDAContent(DigitalAcademyContent digitalAcademyContent)
        {
            // "D" opens the PDF page and "V" the video player, both given the URL and localization
            // id; any other type pushes nothing.
            if (digitalAcademyContent.Content_type == "D")
            {
                Application.Current.MainPage.Navigation.PushAsync(new PDFPageShowOnly(digitalAcademyContent.Content_url,selectedDigitalAcademyPreviewLocalizeInfo.Id));
            }
            else if (digitalAcademyContent.Content_type == "V")
            {
                Application.Current.MainPage.Navigation.PushAsync(new VideoPlayerPage(digitalAcademyContent.Content_url, selectedDigitalAcademyPreviewLocalizeInfo.Id));
            }
        }

        void loginCallBack()
        {
            // If the login gave no access to this category, nothing opens and the selection simply
            // stays.
            if (userPermissionToReadThisFile())
            {
                openPreview();
            }
        }

        string getDAIconType()
        {
            // Video icon for categories 1, 3 and 4, document icon for 2 and 5.
            if (ALLOWED_VIDEO_ICON.Contains(digitalAcademyPreview.Category_id))
            {
                return "ico_video.png";
			}
			else if (ALLOWED_DOCUMENT_ICON.Contains(digitalAcademyPreview.Category_id))
			{
                return "ico_arc_on.png";
            }
            else
            {
                return "";
            }
		}

        bool userPermissionToReadThisFile()
        {
            bool allowed = false;
            // Open categories pass without roles; e.g. category "3" is allowed even when no
            // "roles" key exists.
            if (ALLOWED_CATEGORIES.Contains(digitalAcademyPreview.Category_id))
            {
                allowed = true;
            }
            else if (Application.Current.Properties.ContainsKey("roles"))
            {
                // Roles are parsed from the stored JSON on every call; a category id listed in
                // Digitalacademy grants access, e.g. list ["2"] allows category "2" but not "5".
                Permission permission = JsonConvert.DeserializeObject<Permission>(Application.Current.Properties["roles"] as string);
                foreach (string cat in permission.Digitalacademy)
                {
                    if (digitalAcademyPreview.Category_id == cat)
                    {
                        allowed = true;
                    }
                }
            }
            // False when the category is not open and either no roles are stored or none matches.
            return allowed;
        }
    }
}
