/*
 * Builds a list cell for one HTML manual: a tappable name with an eye icon, then a row with
 * language, size and release date. Name, language and date come from bindings. Size is set by hand
 * from getMBSize whenever the binding context changes. Tapping the name copies the bound manual's
 * fields into a new QRhtml and pushes a WebViewPage for it onto the main page's navigation stack.
 */
using System;
using Dalvato.Page;
using Dalvato.renrelor.web;
using PCLStorage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Dalvato.View
{
    public class ManualCell : ViewCell
    {
        /// <summary>
        /// Manual bound to this cell; it is refreshed in OnBindingContextChanged and read by
        /// openHTML when the name is tapped.
        /// </summary>
        ManualHtml currentFile;

        String fileName;
        Label sizeText;
        Label dateText;
        Label langText;

        public ManualCell() : base()
        {
            StackLayout imageSectionStackLayout = new StackLayout();
            StackLayout verticalStackLayout = new StackLayout();

            imageSectionStackLayout.BackgroundColor = Color.FromHex("#ffffff");
            verticalStackLayout.BackgroundColor = Color.FromHex("#ffffff");
            // Tapping the name opens the manual through openFile.
            Label nameTextCell = new Label
            {
                TextColor = Color.FromHex("#ef6c0e"),
                GestureRecognizers =
                {
                    new TapGestureRecognizer()
                    {
                        Command = new Command(openFile)
                    }
                }
            };
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order; the
            // first two use the bundled Raleway font file.
            nameTextCell.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");
            langText = new Label
            {
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80,
                FontSize = 18,
            };
            langText.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");
            sizeText = new Label
            {
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 0, 0, 0),
                FontSize = 12,
            };
            sizeText.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");
            dateText = new Label
            {
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 0, 0, 0),
                FontSize = 12,

            };

            dateText.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");

            // RealName, Lang and Release_date are property names on the binding context; size has
            // no binding and is filled in OnBindingContextChanged.
            nameTextCell.SetBinding(Label.TextProperty, "RealName");
            langText.SetBinding(Label.TextProperty, "Lang");
            dateText.SetBinding(Label.TextProperty, "Release_date");


            StackLayout iconNameLayout = new StackLayout
            {
                Margin = new Thickness(16, 0, 16, 0),
                Orientation = StackOrientation.Horizontal,
            };

            // Every platform gets the same file name from getDocIcon.
            Image docIcon = new Image
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Source = Device.OnPlatform(ImageSource.FromFile(getDocIcon()), ImageSource.FromFile(getDocIcon()), ImageSource.FromFile(getDocIcon())),
            };


            // bottomView and bottomView2 go into the layout as empty horizontal rows between the
            // name row and the details row.
            StackLayout bottomView = new StackLayout
            {
                Margin = new Thickness(16, 0, 16, 0),
                Orientation = StackOrientation.Horizontal,
            };

            StackLayout bottomView2 = new StackLayout
            {
                Margin = new Thickness(16, 0, 16, 0),
                Orientation = StackOrientation.Horizontal,
            };

            Image trashImg = new Image
            {
                WidthRequest = 16,
                HeightRequest = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = Device.OnPlatform(ImageSource.FromFile("ico_trash.png"), ImageSource.FromFile("ico_trash.png"), ImageSource.FromFile("")),
                GestureRecognizers =
                    {
                        new TapGestureRecognizer()
                        {
                        }
                    }
            };

            iconNameLayout.Children.Add(docIcon);
            iconNameLayout.Children.Add(nameTextCell);

            StackLayout lastCellLayout = new StackLayout
            {
                Margin = new Thickness(16, 0, 16, 0),
                Orientation = StackOrientation.Horizontal,
            };

            lastCellLayout.Children.Add(langText);
            lastCellLayout.Children.Add(sizeText);
            lastCellLayout.Children.Add(dateText);

            verticalStackLayout.Orientation = StackOrientation.Vertical;
            verticalStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            verticalStackLayout.Children.Add(iconNameLayout);
            verticalStackLayout.Children.Add(bottomView);
            verticalStackLayout.Children.Add(bottomView2);
            verticalStackLayout.Children.Add(lastCellLayout);

            imageSectionStackLayout.Children.Add(verticalStackLayout);
            imageSectionStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            imageSectionStackLayout.Padding = new Thickness(0, 16, 0, 16);
            // The outer layout adds 16 units of padding above and below the content.
            View = imageSectionStackLayout;
        }

        /// <summary>
        /// The cast and getMBSize run inside a try block with an empty catch. If the context is not
        /// a ManualHtml or getMBSize fails, sizeText keeps its old text and currentFile may still
        /// hold the previous manual. The base call runs afterwards in every case.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            try
            {
                currentFile = (ManualHtml)BindingContext;
                sizeText.Text = currentFile.getMBSize();
            }
            catch (Exception)
            {
            }
            base.OnBindingContextChanged();
        }



        private String getDocIcon()
        {
            return "ico_eye.png";
        }

        private void openFile()
        {
            openHTML();
        }

        /// <summary>
        /// Copies each field of the bound manual into a new QRhtml, the type WebViewPage is built
        /// from, and awaits the push onto the main page's navigation stack.
        /// </summary>
        public async void openHTML()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(new QRhtml
            {
                Doc_id = currentFile.Doc_id,
                Name = currentFile.Name,
                Release_date = currentFile.Release_date,
                Lang = currentFile.Lang,
                Size = currentFile.Size,
                Type = currentFile.Type,
                Resource = currentFile.Resource,
                Download = currentFile.Download
            }));


        }
    }
}
