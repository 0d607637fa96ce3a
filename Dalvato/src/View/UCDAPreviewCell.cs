/*
 * Renders one digital academy preview as a tappable card with a badge, a 16:9 preview image, a
 * localized title and a row of language tags. When the binding context changes, the cell loads the
 * preview's localizations through the data access layer and picks the one for the stored
 * "language" property, falling back to "EN". It then rebuilds the tag row: orange, tappable tags
 * when the user may read the preview's category, or black tags plus a lock icon when not. Tapping
 * the card or a tag stores the chosen localization in selectedDigitalAcademyPreviewLocalizeInfo.
 * If the user has permission, the post is fetched and a PDF or video page is pushed; otherwise a
 * redirect popup leads to the auth page, whose callback checks permission again before opening.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalvato.renrelor;
using Dalvato.renrelor.web;
using Dalvato.request;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.View
{
    /// <summary>
    /// Expects its BindingContext to be a UCDigitalAcademyPreview; the bound properties Image,
    /// Category and BadgeUrl are read from that object.
    /// </summary>
    public class UCDAPreviewCell : StackLayout
    {
        /// <summary>
        /// Category ids readable by anyone; any other category needs a matching entry in the stored
        /// roles, see userPermissionToReadThisFile.
        /// </summary>
        private readonly string[] ALLOWED_CATEGORIES = { "1", "3", "4" };
        /// <summary>
        /// Category ids shown with the video icon; those in ALLOWED_DOCUMENT_ICON get the document
        /// icon, and any other id gets an empty file name.
        /// </summary>
        private readonly string[] ALLOWED_VIDEO_ICON = { "1", "3", "4" };
        private readonly string[] ALLOWED_DOCUMENT_ICON = { "2", "5" };

        MyLabel title;
        StackLayout localizeBox;
        UCDigitalAcademyPreview digitalAcademyPreview;
        IEnumerable<UCDigitalAcademyPreviewLocalizeInfo> digitalAcademyPreviewLocalizeInfos;
        /// <summary>
        /// Localization matching the app language, or the EN fallback; the tap on the whole card
        /// opens this one.
        /// </summary>
        UCDigitalAcademyPreviewLocalizeInfo currentDigitalAcademyPreviewLocalizeInfo;
        /// <summary>
        /// Localization about to be opened, set by openCurrent or openSelected and read later by
        /// openPreview, openDAContent and loginCallBack after the asynchronous steps.
        /// </summary>
        UCDigitalAcademyPreviewLocalizeInfo selectedDigitalAcademyPreviewLocalizeInfo;

        Image previewImage;
        StackLayout _imagesStack;

        public UCDAPreviewCell()
        {
            StackLayout outStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 16, 0, 0),
                Padding = new Thickness(0, 16, 0, 0),
                BackgroundColor = Color.FromHex("#eeeeee"),
                Spacing = 0
            };

            var width = Xamarin.Forms.Application.Current.MainPage.Width;
            var height = Xamarin.Forms.Application.Current.MainPage.Height;

            previewImage = new Image
            {
                Aspect = Aspect.Fill,
                Margin = new Thickness(0, 8, 0, 0),
            };

            MyLabel categoryLabel = new MyLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#ffffff"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };

            var container = new StackLayout()
            {
                BackgroundColor = Color.FromHex("#555"),
                Padding = new Thickness(16, 16, 16, 16),
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            container.Children.Add(categoryLabel);


            title = new MyLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };


            localizeBox = new StackLayout()
            {
                BackgroundColor = Color.FromHex("#eeeeee"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(16, 16, 16, 16)
            };


            var titleBox = new StackLayout()
            {
                BackgroundColor = Color.FromHex("#eeeeee"),
                Padding = new Thickness(16, 16, 16, 16),
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            titleBox.Children.Add(title);



            BoxView orangeLine = new BoxView
            {
                Background = Color.FromHex("#ef6c0e"),
                HeightRequest = 4
            };

            BoxView whiteLine = new BoxView
            {
                HeightRequest = 12
            };


            // These bindings resolve against the UCDigitalAcademyPreview set as BindingContext, so
            // they update without code in OnBindingContextChanged.
            previewImage.SetBinding(Image.SourceProperty, "Image");
            categoryLabel.SetBinding(Label.TextProperty, "Category");

            _imagesStack = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 15,
                Padding = new Thickness(0, 0),
                BackgroundColor = Color.FromHex("#eeeeee"),
                Orientation = StackOrientation.Horizontal
            };

            var badgeImage = new Image
            {
                HeightRequest = 45,
                WidthRequest = 75,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(16, 0, 0, 0)
            };
            badgeImage.SetBinding(Image.SourceProperty, "BadgeUrl");
            _imagesStack.Children.Add(badgeImage);


            // Children are stacked top to bottom in this order: badge row, preview image, title,
            // language row, then the orange and blank separator lines.
            outStack.Children.Add(_imagesStack);
            outStack.Children.Add(previewImage);
            outStack.Children.Add(titleBox);
            outStack.Children.Add(localizeBox);
            outStack.Children.Add(orangeLine);
            outStack.Children.Add(whiteLine);

            Children.Add(new Frame()
            {
                Margin = new Thickness(16, 0, 16, 0),
                Padding = 0,
                Content = outStack,
                HasShadow = false
            });



            // A tap anywhere on the card outside the language tags runs openCurrent with the
            // default localization.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(openCurrent)
            });
        }

        protected override void OnBindingContextChanged()
        {
            try
            {
                // No localization is kept from an earlier item, so a tap after a failed binding
                // opens nothing.
                currentDigitalAcademyPreviewLocalizeInfo = null;
                digitalAcademyPreview = (UCDigitalAcademyPreview)BindingContext;

                digitalAcademyPreviewLocalizeInfos = Page.HomePage.dataAccess.GetUCDigitalAcademyPreviewLocalizeInfoFromPreviewId(digitalAcademyPreview.Id);
                // The stored language is upper-cased before comparing, e.g. "it" matches only
                // localizations whose Lang is "IT".
                IEnumerable<UCDigitalAcademyPreviewLocalizeInfo> daPLInfo = digitalAcademyPreviewLocalizeInfos.Where(daLocalize => daLocalize.Lang == (Application.Current.Properties["language"] as string).ToUpper());

                if (daPLInfo.Count() > 0)
                {
                    currentDigitalAcademyPreviewLocalizeInfo = daPLInfo.First();
                }
                else
                {
                    // With no localization for the app language, the EN one is used; if there is
                    // none either, First throws and the catch below leaves the title and tags of
                    // this binding unset.
                    currentDigitalAcademyPreviewLocalizeInfo = digitalAcademyPreviewLocalizeInfos.Where(daLocalize => daLocalize.Lang == "en".ToUpper()).First();
                }
                
                title.Text = currentDigitalAcademyPreviewLocalizeInfo.Title;

                // Clears icons and tags from an earlier binding so that rebinding the cell does
                // not add a second set.
                localizeBox.Children.Clear();

                // The category icon comes first in the row, before the language tags.
                localizeBox.Children.Add(new Image { WidthRequest = 28, HeightRequest = 28, Source = Device.OnPlatform(ImageSource.FromFile(getDAIconType()), ImageSource.FromFile(getDAIconType()), ImageSource.FromFile("")) });

                if (userPermissionToReadThisFile())
                {
                    foreach (var daPreviewLoc in digitalAcademyPreviewLocalizeInfos)
                    {
                        this.localizeBox.Children.Add(new MyLabel
                        {
                            Text = daPreviewLoc.Lang,
                            HorizontalOptions = LayoutOptions.End,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Color.FromHex("#ffffff"),
                            VerticalOptions = LayoutOptions.Start,
                            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                            BackgroundColor = Color.FromHex("#ef6c0e"),
                            Padding = new Thickness(8, 8, 8, 8),
                            GestureRecognizers = {
                        new TapGestureRecognizer {
                            // The foreach variable is captured per iteration, so each tag opens
                            // its own localization regardless of the command parameter.
                            Command = new Command<UCDigitalAcademyPreviewLocalizeInfo>(_ =>
                            {
                                openSelected(daPreviewLoc);
                            })
                        }
                    }
                        });
                    }
                } else {
                    // Without permission, the same tags are listed in black at Medium size, and a
                    // lock icon follows them.
                    foreach (var daPreviewLoc in digitalAcademyPreviewLocalizeInfos)
                    {
                        this.localizeBox.Children.Add(new MyLabel
                        {
                            Text = daPreviewLoc.Lang,
                            HorizontalOptions = LayoutOptions.End,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Color.FromHex("#ffffff"),
                            VerticalOptions = LayoutOptions.Start,
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                            BackgroundColor = Color.FromHex("#000000"),
                            Padding = new Thickness(8, 8, 8, 8),
                            GestureRecognizers = {
                        new TapGestureRecognizer {
                            Command = new Command<DigitalAcademyPreviewLocalizeInfo>(_ =>
                            {
                            })
                        }
                    }
                        });
                    }

                    localizeBox.Children.Add(new Image { WidthRequest = 28, HeightRequest = 28, Source = Device.OnPlatform(ImageSource.FromFile("lock.png"), ImageSource.FromFile("lock.png"), ImageSource.FromFile("")) });
                }

            }
            catch (Exception)
            {
                
            }

            // Runs after the try block even when building the row failed, so the base class still
            // propagates the new context.
            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Picks the icon by category id, e.g. "3" gives ico_video.png, "2" gives ico_arc_on.png
        /// and "6" gives an empty name.
        /// </summary>
        private string getDAIconType()
        {
            if (ALLOWED_VIDEO_ICON.Contains(digitalAcademyPreview.Category_id))
            {
                return "ico_video.png";
            }
            else if (ALLOWED_DOCUMENT_ICON.Contains(digitalAcademyPreview.Category_id))
            {
                return "ico_arc_on.png";
            }

            return "";
        }

        /// <summary>
        /// Both checks guard against taps before a successful binding, when there is no preview or
        /// no default localization yet.
        /// </summary>
        async void openCurrent()
        {
            if (digitalAcademyPreview != null && currentDigitalAcademyPreviewLocalizeInfo != null)
            {
                selectedDigitalAcademyPreviewLocalizeInfo = currentDigitalAcademyPreviewLocalizeInfo;

                if (userPermissionToReadThisFile())
                {
                    openPreview();
                }
                else
                {
                    // Without permission, the user is asked to confirm before being redirected to
                    // the login page.
                    RedirectConfirmationPopup popup = new RedirectConfirmationPopup();
                    popup.OnRedirectionConfirmed += OnAuthRedirectionConfirmed;
                    Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(popup);

                }
            }
        }

        /// <summary>
        /// Opens the auth page inside the default template, passing loginCallBack so the preview
        /// can resume after login.
        /// </summary>
        private void OnAuthRedirectionConfirmed(object sender, EventArgs e)
        {
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Dalvato.Page.Base.DefaultTemplatePage(new Dalvato.Page.AuthPage(new Action(loginCallBack))));
        }

        /// <summary>
        /// Works like openCurrent but opens the localization of the tapped language tag instead of
        /// the default one.
        /// </summary>
        async void openSelected(UCDigitalAcademyPreviewLocalizeInfo digitalAcademyPreviewLocalizeInfo)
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
                    RedirectConfirmationPopup popup = new RedirectConfirmationPopup();
                    popup.OnRedirectionConfirmed += OnAuthRedirectionConfirmed;
                    Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(popup);
                }
            }
        }

        /// <summary>
        /// The fetch is started on the main thread, and openDAContent is passed as the callback
        /// that receives the result.
        /// </summary>
        private void openPreview()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Request.GetDigitalAcademyPost(selectedDigitalAcademyPreviewLocalizeInfo.Id, openDAContent);
                }
                catch (Exception)
                {
                    // Any exception from the request is reported as a connection problem.
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Connection error", "It is not possible get this content offline.\nCheck your connection and retry.", "Ok", FlowDirection.LeftToRight);
                }
            });
        }


        /// <summary>
        /// Content_type "D" opens the PDF viewer and "V" the video player; any other type pushes
        /// nothing.
        /// </summary>
        private void openDAContent(DigitalAcademyContent digitalAcademyContent)
        {
            if (digitalAcademyContent.Content_type == "D")
            {
                Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Page.PDFPageShowOnly(digitalAcademyContent.Content_url, selectedDigitalAcademyPreviewLocalizeInfo.Id));
            }
            else if (digitalAcademyContent.Content_type == "V")
            {
                Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Page.VideoPlayerPage(digitalAcademyContent.Content_url, selectedDigitalAcademyPreviewLocalizeInfo.Id));
            }
        }

        /// <summary>
        /// Permission is checked again after login because the roles stored by the login may still
        /// not include this category.
        /// </summary>
        private void loginCallBack() {
            if (userPermissionToReadThisFile())
            {
                openPreview();
            }
        }

        /// <summary>
        /// Returns true for categories 1, 3 and 4. For any other category, the JSON stored under
        /// "roles" must list the id in Digitalacademy; e.g. category "5" with Digitalacademy
        /// ["5","7"] returns true. If the "roles" key is absent, it returns false.
        /// </summary>
        private bool userPermissionToReadThisFile () {
            bool havePermission = false;

            if(ALLOWED_CATEGORIES.Contains(digitalAcademyPreview.Category_id)) {
                havePermission = true;
            } else {
                if (Application.Current.Properties.ContainsKey("roles"))
                {
                    string roles = Application.Current.Properties["roles"] as string;
                    // Roles are parsed again on every call, so a change to the stored roles after
                    // login takes effect without rebinding.
                    var jsonPermission = JsonConvert.DeserializeObject<Permission>(roles);

                    foreach (var role in jsonPermission.Digitalacademy) {
                        if(digitalAcademyPreview.Category_id == role) {
                            havePermission = true;
                        }
                    }
                } 
            }

            return havePermission;
        }

        #region functions
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (previewImage != null)
            {
                // Keeps the preview image at a 16:9 ratio of the allocated width, e.g. a width of
                // 320 gives a height of 180.
                previewImage.HeightRequest = width * 9 / 16;
            }
        }
        #endregion


    }
}
