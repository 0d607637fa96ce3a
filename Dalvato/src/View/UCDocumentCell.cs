/*
 * Builds a list row for a document: a badge image, a title with a download or lock icon, a release
 * date and a size line, and a picker listing the languages of the document's files. Each time the
 * binding context changes, the row casts it to UCDocument, loads that document's files through
 * HomePage.dataAccess, fills the picker and selects the first file. Choosing another language
 * swaps currentFile and refreshes the date and size. Tapping the title opens currentFile in a
 * PDFPage if the document's categories allow it, and otherwise pushes an AuthPage whose callback
 * repeats the check. The fields document, files and currentFile are shared by binding, the picker
 * handler and the tap path, so tapping does nothing until a binding has set currentFile.
 */
using System;
using System.Collections.Generic;
using Dalvato.renrelor;
using Dalvato.renrelor.web;
using Dalvato.Page;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Dalvato.View
{
    public class UCDocumentCell : StackLayout
    {
        /// <summary>
        /// The file whose date and size are shown and which OpenPDF opens. It is null until a
        /// binding finds at least one file, and it is reset to null at the start of every binding.
        /// </summary>
        UCFile currentFile = null;
        string fileName = null;

        Label sizeText;
        Label dateText;
        Grid dateGrid;
        Grid sizeGrid;
        MyPicker fileLangPicker;
        StackLayout _imagesStack;
        Image dwnldIcon;

        UCDocument document;
        /// <summary>
        /// Picker items are added in the order of this sequence, so a picker index maps to the file
        /// at the same position.
        /// </summary>
        IEnumerable<UCFile> files;

        /// <summary>
        /// The whole visual tree is built once, here. Later bindings only change label texts,
        /// picker items, the badge row's visibility and the lock or download icon.
        /// </summary>
        public UCDocumentCell()
        {
            
            StackLayout contentLayout = new StackLayout
            {   
                Spacing = 0
            };

            //Labels
            Label titleLabel = new Label() {
                TextColor = Color.FromHex("#ef6c0e"),
                GestureRecognizers = {
                    //Open PDF command
                    new TapGestureRecognizer()
                    {
                        // OpenFile returns at once while currentFile is null, so a tap before
                        // binding has no effect.
                        Command = new Command(() => OpenFile())
                    }
                },
            };
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order. iOS
            // and Android both use the bundled Raleway file.
            titleLabel.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");

            Image sizeIcon = new Image()
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Device.OnPlatform(
                //iOS
                ImageSource.FromFile("ico_cartella.png"),
                //Android
                ImageSource.FromFile("ico_cartella.png"),
                //Windows Phone
                    ImageSource.FromFile("")
                    )

            };           

            sizeText = new Label()
            {
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "Raleway",
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 14

            };
                // This replaces the plain "Raleway" FontFamily set in the initializer with the
                // per-platform value.
                sizeText.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");


            // A 22-unit column matches the icon's width, and the star column gives the rest of the
            // width to the text.
            sizeGrid = new Grid()
            {
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = 22 },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                },
                RowDefinitions = {
                    new RowDefinition(),
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };


            sizeGrid.Children.Add(sizeIcon);
            sizeGrid.Children.Add(sizeText);
            // Row and column are attached properties, so setting them after adding the children
            // (here) or before (as for dateGrid) gives the same layout.
            Grid.SetRow(sizeIcon, 0);
            Grid.SetRow(sizeText, 0);                      
            Grid.SetColumn(sizeIcon, 0);
            Grid.SetColumn(sizeText, 1);


            Image dateIcon = new Image()
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Device.OnPlatform(
                //iOS
                ImageSource.FromFile("ico_calendar.png"),
                //Android
                ImageSource.FromFile("ico_calendar.png"),
                //Windows Phone
                    ImageSource.FromFile("")
                    )

            };
            dateText = new Label()
            {
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,                
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "Raleway",                
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14

            };
            dateText.FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");

            dateGrid = new Grid()
            {
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = 22 },
                    new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                },
                RowDefinitions = {
                    new RowDefinition(),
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

            // The title text comes from this binding to the context's Title property, not from
            // OnBindingContextChanged.
            titleLabel.SetBinding(Label.TextProperty, "Title");

            // This will position the label and image
            StackLayout labelContainer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 0,16,0),
                BackgroundColor = Color.FromHex("#eeeeee"),

            };

            // The icon starts as the lock image. OnBindingContextChanged replaces it with the
            // result of GetDocIcon once the bound document is known.
            dwnldIcon = new Image()
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Source = Device.OnPlatform(
                //iOS
                ImageSource.FromFile("lock.png"),
                //Android
                ImageSource.FromFile("lock.png"),
                //Windows Phone
                    ImageSource.FromFile("")
                                    )
    };

            labelContainer.Children.Add(dwnldIcon);

            labelContainer.Children.Add(titleLabel);


            StackLayout bottomLine = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 0, 16, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 16, 0, 16),
                BackgroundColor = Color.FromHex("#eeeeee"),
        };

            Grid dropContainer = new Grid()
            {
                ColumnDefinitions = {
                    new ColumnDefinition{ Width = 49 },
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star) },
                },
                RowDefinitions = {
                    new RowDefinition(),
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            Image dropIcon = new Image()
            {   
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Device.OnPlatform(
                //iOS
                ImageSource.FromFile("ico_cou_on.png"),
                //Android
                ImageSource.FromFile("ico_cou_on.png"),
                //Windows Phone
                    ImageSource.FromFile("")
                    )

            };

            // CancelButtonText is read from ProductsPage.productPageLabels once, when each cell is
            // built, so later changes to those labels do not reach cells that already exist.
            fileLangPicker = new MyPicker()
            {
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                CancelButtonText = ProductsPage.productPageLabels.CancelText
            };

            // The handler walks files, counting positions, and keeps the element whose position
            // equals SelectedIndex. For example, SelectedIndex 2 with three files picks the third
            // file. An index of -1 or one past the end matches nothing, so currentFile keeps its
            // previous value and the labels show that file again.
            fileLangPicker.SelectedIndexChanged += (object sender, EventArgs args) => {
                if (files != null)
                {
                
                    var count = 0;
                    foreach (var c in files)
                    {
                        // There is no break, so the loop always runs to the end, but at most one
                        // position can match.
                        if (count == fileLangPicker.SelectedIndex)
                        {
                            currentFile = c;
                        }
                        count++;
                    }
                    if(currentFile != null)
                    {
                        sizeText.Text = currentFile.getMBSize();
                        dateText.Text = currentFile.Release_date;
                    }
                }
                    
            };

            Grid.SetRow(dropIcon, 0);
            Grid.SetRow(fileLangPicker, 0);
            Grid.SetColumn(dropIcon, 0);
            Grid.SetColumn(fileLangPicker, 1);
            dropContainer.Children.Add(dropIcon);
            dropContainer.Children.Add(fileLangPicker);


            StackLayout bottomContainer = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0, 0, 16, 0),
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromHex("#eeeeee"),

            };

            // Date sits above size in the left block of the bottom row. The picker is added to the
            // right of it later.
            bottomContainer.Children.Add(dateGrid);
            bottomContainer.Children.Add(sizeGrid);
            bottomLine.Children.Add(bottomContainer);

            // This row holds only the badge image. Binding hides the row when the document has no
            // BadgeUrl, so no empty gap is left.
            _imagesStack =  new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Fill, Spacing = 15, Padding = new Thickness(0,0),BackgroundColor = Color.FromHex("#eeeeee") };

            Image badgeImage = new Image()
            {
                WidthRequest = 75,
                HeightRequest = 45,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(16, 0, 0, 0),
            };

            _imagesStack.Children.Add(badgeImage);

            badgeImage.SetBinding(Image.SourceProperty, "BadgeUrl");

            bottomLine.Children.Add(dropContainer);

            // Children are stacked top to bottom: the badge row, the icon and title row, then the
            // date, size and picker row.
            StackLayout mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.FromHex("#eeeeee"),
                Padding = new Thickness(0, 16, 0, 0),

            };

            mainLayout.Children.Add(_imagesStack);
            mainLayout.Children.Add(labelContainer);
            mainLayout.Children.Add(bottomLine);
            contentLayout.Children.Add(mainLayout);
            // A 2-unit orange line closes the bottom of each row.
            contentLayout.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#ef6c0e"), HeightRequest = 2, Margin=new Thickness(0,0,0,0) });
            //Padding
            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Padding = new Thickness(0, 16, 0, 0);
            //Cell content
            Children.Add(new Frame()
            {
                 Margin = new Thickness(16, 0,16,0),
                 Padding = 0,
                Content = contentLayout,
                HasShadow = false
            });
        }

        /// <summary>
        /// Everything runs inside a try whose catch discards exceptions. A context that is null or
        /// not a UCDocument therefore stops partway, and the cell keeps whatever was set before the
        /// failure. base.OnBindingContextChanged runs afterwards in every case.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            try
            {
                document = (UCDocument)this.BindingContext;
                string docId = document.DocumentID;
                fileName = document.Title;
                _imagesStack.IsVisible = document.BadgeUrl != null;

                // Files are read again on each binding, so a reused row reflects the current
                // document; the previous document's languages and file are dropped first.
                fileLangPicker.Items.Clear();
                currentFile = null;
                // The file list is fetched again on every binding, by the document's DocumentID.
                files = HomePage.dataAccess.GetUCFilesFromDoc(docId);
                var count = 0;
                //Fill the language picker
                foreach (var c in files)
                {
                    // The first file is the default selection. If files is empty, currentFile
                    // stays null.
                    if (count == 0)
                    {
                        currentFile = c;
                    }

                    count++;
                    // Languages is both the picker's label and the value that SelectedItem is
                    // matched against below.
                    fileLangPicker.Items.Add(c.Languages);
                }
                if (currentFile != null)
                {
                    // Setting SelectedItem moves the selection to the first item with this text,
                    // which changes SelectedIndex and runs the handler above against the new
                    // files, picking the same first file.
                    fileLangPicker.SelectedItem = currentFile.Languages;
                    sizeText.Text = currentFile.getMBSize();
                    dateText.Text = currentFile.Release_date;
                }

                // Both platform arguments are evaluated before Device.OnPlatform picks one, so
                // GetDocIcon, and with it the permission check, runs twice on every binding.
                dwnldIcon.Source = Device.OnPlatform(
    //iOS
    ImageSource.FromFile(GetDocIcon()),
    //Android
    ImageSource.FromFile(GetDocIcon()),
    //Windows Phone
     ImageSource.FromFile("")
     );

            }
            catch (Exception ){}
            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Opens the current file directly when the categories permit it. Otherwise it pushes an
        /// AuthPage inside a new ContentPage, handing it LoginCallBack to run after login.
        /// </summary>
        private void OpenFile()
        {
            if (currentFile != null)
            {
                if (UserPermissionToReadThisFile())
                {
                    OpenPDF();
                }
                else//User doesn't have the permission
                {
                  Application.Current.MainPage.Navigation.PushAsync(new ContentPage() { Content = new AuthPage(LoginCallBack)});
                }
            }

        }

        /// <summary>
        /// The check is repeated after login. It rereads "roles" from
        /// Application.Current.Properties, so roles stored by then are taken into account. If
        /// access is still denied, nothing happens.
        /// </summary>
        private void LoginCallBack()
        {
            if (UserPermissionToReadThisFile())
            {
                OpenPDF();
            }
        }

        /// <summary>
        /// Copies the chosen file's fields and the document title into a QRhtml and pushes a
        /// PDFPage for it. It does not check permission itself; OpenFile and LoginCallBack do that
        /// before calling it.
        /// </summary>
        public void OpenPDF() {
            if (currentFile != null)
            {
                QRhtml qRhtml = new QRhtml()
                {
                    Doc_id = currentFile.Doc_id,
                    Download = currentFile.Link,
                    Release_date = currentFile.Release_date,
                    Size = currentFile.Size,
                    Lang = currentFile.Languages,
                    Name = document.Title,
                };
                Application.Current.MainPage.Navigation.PushAsync(new PDFPage(qRhtml));
            }
        }


        /// <summary>
        /// Returns the download icon when the user may read the document and the lock icon
        /// otherwise, so the icon shown in the row reflects access.
        /// </summary>
        private String GetDocIcon()
        {
            if (UserPermissionToReadThisFile())
            {
                return "ico_dwl.png";
            }

            return "lock.png";
        }


        /// <summary>
        /// Categories holds a JSON array of strings. Any category "1" or "3" grants access. Any
        /// other category grants access only if a "roles" entry exists and its Docs list contains
        /// it. For example, ["5","3"] is allowed regardless of roles, while ["5"] needs "5" in
        /// Docs. An empty array returns false.
        /// </summary>
        bool UserPermissionToReadThisFile()
        {
            var categs = JsonConvert.DeserializeObject<List<string>>(document.Categories);
            Boolean userHasAccess = false;
            foreach (var categ in categs)
            {
                if (categ == "1" || categ == "3")
                {
                    userHasAccess = true;
                }
                else if (Application.Current.Properties.ContainsKey("roles"))
                {
                    var jsonRoles = Application.Current.Properties["roles"] as string;
                    // The stored roles JSON is deserialized again for each category that is not
                    // "1" or "3". The loop does not stop at the first match.
                    var permissions = JsonConvert.DeserializeObject<Permission>(jsonRoles);
                    foreach (var permCateg in permissions.Docs)
                    {
                        if (categ == permCateg)
                        {
                            userHasAccess = true;
                        }
                    }
                }
            }

            return userHasAccess;
        }
    }

}
