/*
 * Shows one document as a list row: its title, a lock or download icon, and a picker of the
 * languages its files come in, with the chosen file's size and release date. When the row receives
 * a Document as its binding context, it loads that document's files from HomePage.dataAccess,
 * fills the picker and selects the first file. The picker's change handler then swaps currentFile
 * and refreshes the labels. Tapping the title opens the current file in a PDFPage when the
 * document's categories or the stored "roles" permission allow it; otherwise a popup leads to an
 * AuthPage whose callback checks the permission again. The fields currentFile, document and files
 * are shared by these steps, so a binding context must be applied before a tap or a picker change
 * has anything to act on.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using Dalvato.Page;
using Dalvato.renrelor.web;
using Newtonsoft.Json;
using Dalvato.renrelor;
using Rg.Plugins.Popup.Extensions;

namespace Dalvato.View
{
    public class DocumentCell : Xamarin.Forms.ViewCell
    {

        /// <summary>
        /// The file whose size and date are shown and which OpenPDF opens; it is null until a
        /// binding context with at least one file has been applied.
        /// </summary>
        File currentFile;
        string fileName;
        private Label sizeText;
        private Label dateText;
        private Grid dateGrid;
        private Grid sizeGrid;
        private MyPicker fileLangPicker;
        private Image dwnldIcon;
        /// <summary>
        /// Read by the permission check for its Categories and by OpenPDF for the title.
        /// </summary>
        Document document;
        /// <summary>
        /// Kept so the picker handler can turn a selected index back into a File.
        /// </summary>
        private IEnumerable<File> files;
        /// <summary>
        /// Builds the whole view tree once. Only the labels, picker and icon that change with each
        /// document are kept in fields.
        /// </summary>
        public DocumentCell()
        {
            var container = new StackLayout { Spacing = 0 };
            var wrapper = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.EndAndExpand, Spacing = 0 };
            var fileWrapper = new StackLayout() { BackgroundColor = Color.FromHex("#eeeeee"), Padding = new Thickness(0, 16, 0, 0) };
            var downloadWrapper = new StackLayout() { Orientation = StackOrientation.Horizontal, Margin = new Thickness(16, 0, 16, 0) };


            var titleLabel = new Label()
            {
                TextColor = Color.FromHex("#ef6c0e"),
            };
            // A tap on the title is the only thing that starts OpenFile.
            titleLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    OpenFile();
                })
            });

            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // both mobile platforms load the bundled Raleway font file.
            titleLabel.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");



            var sizeIcon = new Image()
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Device.OnPlatform(ImageSource.FromFile("ico_cartella.png"), ImageSource.FromFile("ico_cartella.png"), ImageSource.FromFile(""))
            };

            sizeText = new Label
            {
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "Raleway",
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 14
            };
            sizeText.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");




            // The first column is fixed at 22 to match the icon size, and the label takes the
            // remaining width.
            sizeGrid = new Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition {Width = new GridLength(22)},
                    new ColumnDefinition {}
                                            },
                RowDefinitions = {
                    new RowDefinition()
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            sizeGrid.Children.Add(sizeIcon);
            sizeGrid.Children.Add(sizeText);
            Grid.SetRow(sizeIcon, 0);
            Grid.SetRow(sizeText, 0);
            Grid.SetColumn(sizeIcon, 0);
            Grid.SetColumn(sizeText, 1);




            var dateIcon = new Image()
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Device.OnPlatform(ImageSource.FromFile("ico_calendar.png"), ImageSource.FromFile("ico_calendar.png"), ImageSource.FromFile(""))
            };

            dateText = new Label
            {
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "Raleway",
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 12
            };
            dateText.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");


            dateGrid = new Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition {Width = new GridLength(22)},
                    new ColumnDefinition {}
                                            },
                RowDefinitions = {
                    new RowDefinition()
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            Grid.SetRow(dateIcon, 0);
            Grid.SetRow(dateText, 0);
            Grid.SetColumn(dateIcon, 0);
            Grid.SetColumn(dateText, 1);
            dateGrid.Children.Add(dateIcon);
            dateGrid.Children.Add(dateText);

            // Only the title comes from a binding, to the Title property of the binding context.
            // Size, date, icon and picker items are set in code when the binding context changes.
            titleLabel.SetBinding(Label.TextProperty, "Title");


            // Starts as the lock image; each document replaces it with the result of GetDocIcon.
            dwnldIcon = new Image
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Source = Device.OnPlatform(ImageSource.FromFile("lock.png"), ImageSource.FromFile("lock.png"), ImageSource.FromFile("")),


            };

            fileWrapper.Children.Add(dwnldIcon);
            fileWrapper.Children.Add(titleLabel);


            var downloadStack = new StackLayout()
            {
                Margin = new Thickness(16, 0, 16, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 16, 0, 16),
                BackgroundColor = Color.FromHex("#eeeeee")


            };

            // The 49-wide first column holds the 22-wide language icon and leaves a gap before the
            // picker.
            var downloadStackFirstRow = new Grid()
            {
                ColumnDefinitions = {
                    new ColumnDefinition {Width = new GridLength(49)},
                    new ColumnDefinition {}
                                            },
                RowDefinitions = {
                    new RowDefinition()
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };



            var fileLangPickerIcon = new Image()
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Device.OnPlatform(ImageSource.FromFile("ico_cou_on.png"), ImageSource.FromFile("ico_cou_on.png"), ImageSource.FromFile(""))
            };

            fileLangPicker = new MyPicker
            {
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                CancelButtonText = ProductsPage.productPageLabels.CancelText
            };
            // Maps the selected index back to a File by walking files and counting. For example,
            // SelectedIndex 2 picks the third file. An index of -1, or one past the end, matches
            // nothing, so currentFile keeps its previous value.
            fileLangPicker.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                if (files != null)
                {
                    int i = 0;
                    foreach (File file in files)
                    {
                        if (i == fileLangPicker.SelectedIndex)
                        {
                            currentFile = file;
                        }
                        i++;

                    }
                    // The labels change only when a file is actually held.
                    if (currentFile != null)
                    {
                        sizeText.Text = currentFile.getMBSize();
                        dateText.Text = currentFile.Release_date;
                    }
                }
            };
            Grid.SetRow(fileLangPickerIcon, 0);

            Grid.SetRow(fileLangPicker, 0);



            // The icon goes in column 0 and the picker in column 1 of the same single row.
            Grid.SetColumn(fileLangPickerIcon, 0);
            Grid.SetColumn(fileLangPicker, 1);
            downloadStackFirstRow.Children.Add(fileLangPickerIcon);
            downloadStackFirstRow.Children.Add(fileLangPicker);
            var datasizeStacklayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Padding = new Thickness(0, 0, 16, 0), VerticalOptions = LayoutOptions.Center, BackgroundColor = Color.FromHex("#eeeeee") };
            datasizeStacklayout.Children.Add(dateGrid);
            datasizeStacklayout.Children.Add(sizeGrid);
            // downloadWrapper is horizontal, so date and size sit to the left of the language
            // picker row.
            downloadWrapper.Children.Add(datasizeStacklayout);


            downloadWrapper.Children.Add(downloadStackFirstRow);


            // This overrides the horizontal orientation set at creation, so the title block sits
            // above the download row.
            wrapper.Orientation = StackOrientation.Vertical;
            wrapper.VerticalOptions = LayoutOptions.EndAndExpand;
            wrapper.Children.Add(fileWrapper);
            wrapper.Children.Add(downloadWrapper);
            container.Children.Add(wrapper);
            // A 2-unit orange line under each row acts as the separator between cells.
            container.Children.Add(new BoxView() { BackgroundColor = Color.FromHex("#ef6c0e"), HeightRequest = 2, Margin = new Thickness(0, 0, 0, 0) });
            container.VerticalOptions = LayoutOptions.FillAndExpand;
            container.Padding = new Thickness(0, 16, 0, 0);



            var frame = new Frame
            {
                Margin = new Thickness(16, 0, 16, 0),
                Padding = 0,

                Content = container,
                HasShadow = false,
            };


            // The frame adds a 16-unit side margin and no shadow, and it becomes the cell's whole
            // view.
            this.View = frame;

        }


        /// <summary>
        /// Runs each time the row is given a document, including when a row is reused for another
        /// document. Any exception in the try, such as a null or non-Document binding context, ends
        /// the update silently and leaves the row as it was. base.OnBindingContextChanged is still
        /// called afterwards.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            try
            {
                document = (Document)BindingContext;
                String id = document.DocumentID;
                fileName = document.Title;
                // The picker items are added in the order this sequence yields them. The
                // SelectedIndexChanged handler relies on that order to turn an index back into a
                // File. A recycled row drops the previous document's languages and file first.
                fileLangPicker.Items.Clear();
                currentFile = null;
                // Stored in the field so later picker changes look up files from the same
                // sequence.
                files = HomePage.dataAccess.GetFilesFromDoc(id);
                int i = 0;
                foreach (File file in files)
                {
                    // The first file is the default selection, so size and date show before the
                    // user picks a language. With no files, currentFile stays null and the labels
                    // are not touched.
                    if (i == 0)
                    {
                        currentFile = file;
                    }
                    i++;

                    // Each file adds its Languages string as one item. Two files with the same
                    // languages text give identical items that differ only by index.
                    fileLangPicker.Items.Add(file.Languages);

                }
                if (currentFile != null)
                {
                    // Selection is made by item text. With duplicate texts the first match is
                    // index 0, which is still the first file, so the picker handler resolves to
                    // the same currentFile.
                    fileLangPicker.SelectedItem = currentFile.Languages;

                    sizeText.Text = currentFile.getMBSize();
                    dateText.Text = currentFile.Release_date;
                }


                // The icon reflects the permission check for this document: the download image
                // when it is readable, the lock otherwise.
                dwnldIcon.Source = Device.OnPlatform(ImageSource.FromFile(GetDocIcon()), ImageSource.FromFile(GetDocIcon()), ImageSource.FromFile(""));



            }
            catch (Exception)
            {

            }

            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Does nothing until a file is held. A permitted document opens at once; otherwise a
        /// confirmation popup is pushed without awaiting it, and confirming leads to the login
        /// page.
        /// </summary>
        void OpenFile()
        {
            if (currentFile != null)
            {
                if (UserPermissionToReadThisFile())
                    OpenPDF();
                else
                {
                    var popup = new RedirectConfirmationPopup();
                    popup.OnRedirectionConfirmed += OnAuthRedirectionConfirmed;
                    Application.Current.MainPage.Navigation.PushPopupAsync(popup);

                }


            }

        }

        /// <summary>
        /// Wraps an AuthPage in a plain ContentPage and passes LoginCallBack so the file can open
        /// after sign-in.
        /// </summary>
        private void OnAuthRedirectionConfirmed(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PushAsync(new ContentPage() { Content = new AuthPage(LoginCallBack) });
        }
        /// <summary>
        /// Checks the permission again after login. If the user still lacks access, nothing
        /// happens, and the row's icon is not refreshed here.
        /// </summary>
        private void LoginCallBack()
        {
            if (UserPermissionToReadThisFile())
                OpenPDF();

        }
        /// <summary>
        /// Copies the current file's id, link, date, size and languages, plus the document title,
        /// into a QRhtml and pushes a PDFPage for it.
        /// </summary>
        public void OpenPDF()
        {
            if (currentFile != null)
            {
                QRhtml qr = new QRhtml { Doc_id = currentFile.Doc_id, Download = currentFile.Link, Release_date = currentFile.Release_date, Size = currentFile.Size, Lang = currentFile.Languages, Name = this.document.Title };
                Application.Current.MainPage.Navigation.PushAsync(new PDFPage(qr));
            }
        }

        /// <summary>
        /// Gives only two results, and both depend on UserPermissionToReadThisFile.
        /// </summary>
        string GetDocIcon()
        {
            if (UserPermissionToReadThisFile())
            {
                return "ico_dwl.png";
            }
            else
            {
                return "lock.png";
            }
        }

        /// <summary>
        /// Categories must be a JSON array of strings. A document is readable if any category is
        /// "1" or "3", or if any other category appears in permission.Docs from the stored "roles".
        /// For example, ["5","3"] is readable with or without roles, ["5"] with Docs ["5","7"] is
        /// readable, and ["5"] with no "roles" key is not. A Categories value that does not parse
        /// into a list makes this method throw; that is caught during binding but not on a tap.
        /// </summary>
        bool UserPermissionToReadThisFile()
        {
            List<string> Docs = JsonConvert.DeserializeObject<List<string>>(document.Categories);
            bool openDocument = false;
            foreach (string d in Docs)
            {
                if (d == "1" || d == "3")
                {
                    openDocument = true;
                }
                // this is an hidden doc check if user have privilege the read this document
                else if (Application.Current.Properties.ContainsKey("roles"))
                {
                    // The roles are parsed again for every category that is not public, and the
                    // loop keeps going after a match.
                    Permission permission = JsonConvert.DeserializeObject<Permission>(Application.Current.Properties["roles"] as string);


                    foreach (string doc_reg in permission.Docs)
                    {
                        if (d == doc_reg)
                            openDocument = true;
                    }
                }
            }
            return openDocument;
        }

    }
}
