/*
 * A tappable card that shows a scheme's thumbnail image, which is bound to the Thumb property of
 * its binding context. When a Scheme is bound, the card keeps it and shrinks the image to half the
 * main page's width. Tapping the card does nothing unless that scheme has a Preview. If it does,
 * the card takes the scheme's first version from HomePage.dataAccess and copies its fields into a
 * QRhtml. It then pushes an ImageViewPage with the preview and that QRhtml.
 */
using System;
using System.Linq;
using Dalvato.renrelor.web;
using Dalvato.Page;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Dalvato.View
{
    public class SchemeHorizontalPreviewCell : StackLayout
    {
        private MyLabel title;

        private Xamarin.Forms.StackLayout localizeBox;

        /// <summary>
        /// Set from the binding context and read by the tap handlers. It stays null until a Scheme
        /// is bound.
        /// </summary>
        private Scheme scheme;

        private Xamarin.Forms.Image previewImage;

        public SchemeHorizontalPreviewCell()
        {
            this.Orientation = Xamarin.Forms.StackOrientation.Vertical;
            this.Spacing = 0;
            this.Padding = new Xamarin.Forms.Thickness(4, 4, 4, 4);
            this.VerticalOptions = LayoutOptions.Start;

            // The starting size is the full main-page width by that width divided by 1.8. For
            // example, a width of 360 gives 360 by 200. OnBindingContextChanged replaces this
            // size.
            previewImage = new Xamarin.Forms.Image
            {
                Aspect = Aspect.Fill,
                WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width,
                HeightRequest = Xamarin.Forms.Application.Current.MainPage.Width / 1.8
            };

            MyLabel topLabel = new MyLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Xamarin.Forms.Color.FromHex("#ffffff"),
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Xamarin.Forms.Label))
            };

            Xamarin.Forms.StackLayout panelTipo1Header = new Xamarin.Forms.StackLayout
            {
                BackgroundColor = Xamarin.Forms.Color.FromHex("#555"),
                Padding = new Xamarin.Forms.Thickness(16, 16, 16, 16),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            panelTipo1Header.Children.Add(topLabel);

            title = new MyLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Xamarin.Forms.Label)),
            };

            localizeBox = new Xamarin.Forms.StackLayout
            {
                BackgroundColor = Xamarin.Forms.Color.FromHex("#eeeeee"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                Padding = new Xamarin.Forms.Thickness(8, 8, 8, 16),
            };

            Xamarin.Forms.StackLayout panelTipo1Footer = new Xamarin.Forms.StackLayout
            {
                BackgroundColor = Xamarin.Forms.Color.FromHex("#eeeeee"),
                Padding = new Xamarin.Forms.Thickness(16, 16, 16, 16),
                WidthRequest = 72,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            panelTipo1Footer.Children.Add(title);

            // The source follows the Thumb property of whatever object is bound, so the image
            // changes when the cell is recycled.
            previewImage.SetBinding(Xamarin.Forms.Image.SourceProperty, nameof(Scheme.Thumb));

            this.Children.Add(new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    previewImage,
                }
            });

            // The whole card is the tap target, and a tap runs openCurrent.
            this.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(openCurrent)
            });
        }


        protected override void OnBindingContextChanged()
        {
            try
            {
                // A null context casts to null and clears scheme. A context of another type
                // throws, the exception is swallowed, and scheme keeps its earlier value.
                scheme = (Scheme)BindingContext;
            }
            catch (Exception e)
            {
            }

            // The image becomes half the page width, with the height at width divided by 3.6,
            // which keeps the 1.8 ratio. For example, a width of 360 gives 180 by 100.
            previewImage.WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width / 2;
            previewImage.HeightRequest = Xamarin.Forms.Application.Current.MainPage.Width / 3.6;
            base.OnBindingContextChanged();
        }


        private void openCurrent()
        {
            // Both checks are needed, because openPreview reads scheme.Id and passes
            // scheme.Preview on.
            if (scheme != null && scheme.Preview != null)
            {
                openPreview();
            }
        }


        private void openPreview()
        {

            // First() needs at least one version for this scheme id. With none, it throws, and
            // nothing here catches it.
            SchemeVersion schemeVersion = HomePage.dataAccess.GetSchemeVersionsFromSchemeRef(scheme.Id).First();

            // Fields are copied one to one from the version. The language is fixed to "EN", and
            // the name comes from the scheme, not the version.
            QRhtml qrHtml = new QRhtml
            {
                Doc_id = schemeVersion.Orig_name,
                Download = schemeVersion.Url,
                Release_date = schemeVersion.Created,
                Size = schemeVersion.Size,
                Lang = "EN",
                Name = scheme.Title,
                Type = schemeVersion.Extension
            };

            // The push is not awaited, so the tap handler returns before navigation finishes.
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ImageViewPage(scheme.Preview, qrHtml));
        }
    }
}
