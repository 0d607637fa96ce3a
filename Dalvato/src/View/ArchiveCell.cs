/*
 * Renders one downloaded file as a list cell: a name row with an eye icon, then a row with
 * languages, size, release date and a trash icon. Name, languages and date come from bindings,
 * while size is written by hand each time the binding context changes, which also stores the file
 * for the tap handlers. Tapping the name opens the file in a PDF, image or HTML page chosen by the
 * path ending. Tapping the trash passes the document id to the archive page's delete prompt.
 */
using Dalvato.renrelor.web;
using Dalvato.Page;
using Xamarin.Forms;

namespace Dalvato.View {
    public class ArchiveCell : ViewCell {
        /// <summary>
        /// Set in OnBindingContextChanged; both tap handlers read it without a null check, so they
        /// rely on a FileDownloaded having been bound first.
        /// </summary>
        private Dalvato.renrelor.web.FileDownloaded currentFile;
        private string fileName;
        /// <summary>
        /// sizeText has no binding and is only written in OnBindingContextChanged; langText and
        /// dateText are filled by their bindings.
        /// </summary>
        private Label sizeText;
        private Label dateText;
        private Label langText;

        public ArchiveCell() {
            StackLayout mainContainer = new StackLayout();
            StackLayout elementContainer = new StackLayout();

            mainContainer.BackgroundColor = Color.FromHex("#ffffff");
            elementContainer.BackgroundColor = Color.FromHex("#ffffff");

            Label nameText = new Label()
            {
                TextColor = Color.FromHex("#ef6c0e"),
                GestureRecognizers = { new TapGestureRecognizer { Command = new Command(openFileLocal) } }
            };
            nameText.FontFamily = Device.OnPlatform<string>(
                  iOS: "Raleway-Regular.ttf#Raleway-Regular",
                  Android: "Raleway-Regular.ttf#Raleway-Regular",
                  WinPhone: "Comic Sans MS");

            langText = new Label
            {
                TextColor = Color.FromHex ("#555"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80,
                FontSize = 18,
            };
            langText.FontFamily = Device.OnPlatform<string>(
                  iOS: "Raleway-Regular.ttf#Raleway-Regular",
                  Android: "Raleway-Regular.ttf#Raleway-Regular",
                  WinPhone: "Comic Sans MS");

            sizeText = new Label
            {
                TextColor = Color.FromHex ("#555"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness (16, 0, 0, 0)
            };
            sizeText.FontFamily = Device.OnPlatform<string>(
                  iOS: "Raleway-Regular.ttf#Raleway-Regular",
                  Android: "Raleway-Regular.ttf#Raleway-Regular",
                  WinPhone: "Comic Sans MS");

            dateText = new Label
            {
                TextColor = Color.FromHex ("#555"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness (16, 0, 0, 0)
            };
            dateText.FontFamily = Device.OnPlatform<string>(
                 iOS: "Raleway-Regular.ttf#Raleway-Regular",
                 Android: "Raleway-Regular.ttf#Raleway-Regular",
                 WinPhone: "Comic Sans MS");

            // Paths must match property names on the bound object; a path with no matching
            // property leaves the label blank instead of throwing.
            nameText.SetBinding(Label.TextProperty, "Name");
            langText.SetBinding(Label.TextProperty, "Languages");
            dateText.SetBinding(Label.TextProperty, "Release_date");

            StackLayout imageNameS = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 0, 16, 0)
            };

            Image img = new Image {
                WidthRequest = 16,
                HeightRequest=16,
                Source = Device.OnPlatform<FileImageSource>(
                    iOS: "ico_eye.png",
                    Android: "ico_eye.png",
                    WinPhone: ""),
            };

            // langSection and dateSection get no children; they are added to the column and only
            // add their margins between rows.
            StackLayout langSection = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 0, 16, 0)
            };

            StackLayout dateSection = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 0, 16, 0)
            };

            // EndAndExpand takes the spare width in the row, pushing the trash icon to its right
            // end.
            Image delete = new Image {
                WidthRequest = 16,
                HeightRequest = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = Device.OnPlatform<FileImageSource>(
                    iOS: "ico_trash.png",
                    Android: "ico_trash.png",
                    WinPhone: ""),
                GestureRecognizers = { new TapGestureRecognizer { Command = new Command(deleteDoc) } },
            };


            imageNameS.Children.Add(img);
            imageNameS.Children.Add(nameText);

            StackLayout iconSection = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 0, 16, 0)
            };

            iconSection.Children.Add(langText);
            iconSection.Children.Add(sizeText);
            iconSection.Children.Add(dateText);
            iconSection.Children.Add(delete);

            elementContainer.Orientation = StackOrientation.Vertical;
            elementContainer.VerticalOptions = LayoutOptions.FillAndExpand;
            elementContainer.Children.Add(imageNameS);
            elementContainer.Children.Add(langSection);
            elementContainer.Children.Add(dateSection);
            elementContainer.Children.Add(iconSection);

            mainContainer.Children.Add(elementContainer);
            mainContainer.VerticalOptions = LayoutOptions.FillAndExpand;
            mainContainer.Padding = new Thickness(0, 16, 0, 16);

            View = mainContainer;
        }

        protected override void OnBindingContextChanged() {
            try {
                // A context of another type throws InvalidCastException and leaves currentFile at
                // its previous value; a null context sets it to null and getMBSize then throws.
                // The catch swallows both, leaving sizeText unchanged, and base still runs.
                currentFile = (Dalvato.renrelor.web.FileDownloaded)BindingContext;
                sizeText.Text = currentFile.getMBSize();
            } catch (System.Exception) { }
            base.OnBindingContextChanged();
        }

        private async void openFileLocal() {
            // Checks are case-sensitive and ordered: .pdf first, then .jpg or .png, and anything
            // else falls through to the HTML page, e.g. "scan.PDF" opens as HTML.
            if (currentFile.Path.EndsWith(".pdf")) {
                await Application.Current.MainPage.Navigation.PushAsync(new LocalPDF(currentFile.Path, currentFile.Doc_id));
                return;
            }
            if (currentFile.Path.EndsWith(".jpg") || currentFile.Path.EndsWith(".png")) {
                await Application.Current.MainPage.Navigation.PushAsync(new LocalImageView(currentFile.Path));
                return;
            }
            await Application.Current.MainPage.Navigation.PushAsync(new LocalHtml(currentFile.Path, currentFile.Doc_id));
        }

        private void deleteDoc() {
            // The delete goes through the static archive page instance; when none is set, the tap
            // does nothing.
            if (ArchivePage.archivePage != null) {
                ArchivePage.archivePage.AskDeleteDoc(currentFile.Doc_id);
            }
        }
    }
}
