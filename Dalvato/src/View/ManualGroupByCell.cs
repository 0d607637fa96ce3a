/*
 * Shows one manual that is grouped by title as a list cell: the title, a language picker, and the
 * release date and size of the version chosen in that picker. The constructor builds the fixed
 * layout once and binds the title label to the context's Title. OnBindingContextChanged refills
 * the picker from the group's ManualHtmls each time the cell is bound, and it shows entry 0. The
 * picker's index is kept in selectedIndexFile, and both the labels and openHTML read it, so a tap
 * on the title opens the version that is displayed.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Dalvato.Page;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;

using Dalvato.renrelor.web;

namespace Dalvato.View
{
	public class ManualGroupByCell : ViewCell
	{

        /// <summary>
        /// The manual group bound to the cell. It is null until a context of that type arrives, and
        /// it is set back to null at the start of each rebind.
        /// </summary>
        private ManualHtmlGroupByTitle currentFile;
        /// <summary>
        /// Index into currentFile.ManualHtmls of the language chosen in the picker. It lines up
        /// with the picker's items because OnBindingContextChanged adds them in ManualHtmls order.
        /// openHTML reads it.
        /// </summary>
        private int selectedIndexFile;
        private string fileName;
        Label sizeText;
        Label dateText;
        Grid dateGrid;
        Grid sizeGrid;
        MyPicker fileLangPicker;
        Image dwnldIcon;
        IEnumerable<File> files;
        public ManualGroupByCell()
		{

            // Layout tree: frame, then mainStack, then frmStack. frmStack holds dwnlstack (icon
            // and title) and topLayout (the date/size column and the language picker). A 2-unit
            // orange rule sits under frmStack.
            var mainStack = new StackLayout { Spacing = 0 };
            StackLayout frmStack = new StackLayout();
            frmStack.BackgroundColor = Color.FromHex("#eeeeee");
            frmStack.Padding = new Thickness(0, 16, 0, 0);

            // Tapping the title goes through OpenFile and opens the version chosen in the picker.
            TapGestureRecognizer titleTap = new TapGestureRecognizer()
            {
                Command = new Command(OpenFile)
            };

            var titolo = new Label
            {
                TextColor = Color.FromHex("#ef6c0e"),
                GestureRecognizers = {
                               titleTap
                }
            };
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order. The
            // first two name the bundled Raleway font file.
            titolo.FontFamily = Device.OnPlatform<string>("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");
            var sizeImage = new Image
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Device.OnPlatform<ImageSource>(ImageSource.FromFile("ico_cartella.png"), ImageSource.FromFile("ico_cartella.png"), ImageSource.FromFile(""))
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
            sizeText.FontFamily = Device.OnPlatform<string>("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");

            // The icon column is 22 units wide to fit the 22×22 image. The text column is 98 - 2.0
            // = 96 units, so each info row is 118 units wide. dateGrid uses the same sizes.
            sizeGrid = new Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition {Width = 22 },
                    new ColumnDefinition { Width = new GridLength(98 - 2.0, GridUnitType.Absolute) },
                },
                RowDefinitions = {
                    new RowDefinition()
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            sizeGrid.Children.Add(sizeImage);
            sizeGrid.Children.Add(sizeText);
            Grid.SetRow(sizeImage, 0);
            Grid.SetRow(sizeText, 0);
            Grid.SetColumn(sizeImage, 0);
            Grid.SetColumn(sizeText, 1);

            var dateimage = new Image
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Device.OnPlatform<ImageSource>(ImageSource.FromFile("ico_calendar.png"), ImageSource.FromFile("ico_calendar.png"), ImageSource.FromFile(""))
            };

            dateText = new Label
            {
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "Raleway",
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14
            };
            dateText.FontFamily = Device.OnPlatform<string>("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS");
            dateGrid = new Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition {Width = 22 },
                    new ColumnDefinition { Width = new GridLength(98 - 2.0, GridUnitType.Absolute) },
                },
                RowDefinitions = {
                    new RowDefinition()
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            Grid.SetRow(dateimage, 0);
            Grid.SetRow(dateText, 0);
            Grid.SetColumn(dateimage, 0);
            Grid.SetColumn(dateText, 1);
            dateGrid.Children.Add(dateimage);
            dateGrid.Children.Add(dateText);

            // The title follows the context's Title through this binding, so
            // OnBindingContextChanged never sets it.
            titolo.SetBinding(Label.TextProperty, "Title");
            var horLayout2 = new StackLayout { Orientation = StackOrientation.Vertical };
            var dwnlstack = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.FromHex("#eeeeee"), Margin = new Thickness(16, 0, 16, 0) };

            // The icon starts as lock.png. OnBindingContextChanged replaces it with GetDocIcon's
            // image on iOS and Android.
            dwnldIcon = new Image
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Source = Device.OnPlatform<ImageSource>(ImageSource.FromFile("lock.png"),
                ImageSource.FromFile("lock.png"),
                ImageSource.FromFile(""))
            };
            var nameStack = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(16, 0, 16, 0) };
            var typeStack = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(16, 0, 16, 0) };

            dwnlstack.Children.Add(dwnldIcon);
            dwnlstack.Children.Add(titolo);

            var topLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(16, 0, 16, 0), HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0, 16, 0, 16), BackgroundColor = Color.FromHex("#eeeeee") };


            var langImage = new Image()
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Device.OnPlatform<ImageSource>(ImageSource.FromFile("ico_cou_on.png"), ImageSource.FromFile("ico_cou_on.png"), ImageSource.FromFile(""))
            };
            // CancelButtonText is read from ProductsPage's labels once, when the cell is built,
            // and the cell keeps that text afterwards.
            fileLangPicker = new MyPicker
            {
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                CancelButtonText = ProductsPage.productPageLabels.CancelText
            };
            // Keeps the size and date labels in step with the chosen language. SelectedIndex is -1
            // when the items are cleared, so they are cleared while no group is set.
            fileLangPicker.SelectedIndexChanged += ((sender, args) =>
            {
                selectedIndexFile = fileLangPicker.SelectedIndex;
                if (currentFile != null)
                {
                    sizeText.Text = currentFile.ManualHtmls[selectedIndexFile].getMBSize();
                    dateText.Text = currentFile.ManualHtmls[selectedIndexFile].Release_date;
                }
            });
            // The flag image gets a fixed 49-unit column. The picker takes the rest of the width
            // through the default star column.
            var langLayout = new Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition {Width = 49 },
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

            Grid.SetRow(langImage, 0);
            Grid.SetRow(fileLangPicker, 0);
            Grid.SetColumn(langImage, 0);
            Grid.SetColumn(fileLangPicker, 1);
            langLayout.Children.Add(langImage);
            langLayout.Children.Add(fileLangPicker);

            var bottomInfoLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, Padding = new Thickness(0, 0, 16, 0), VerticalOptions = LayoutOptions.Center, BackgroundColor = Color.FromHex("#eeeeee") };
            bottomInfoLayout.Children.Add(dateGrid);
            bottomInfoLayout.Children.Add(sizeGrid);

            topLayout.Children.Add(bottomInfoLayout);

            StackLayout bottomLayout = new StackLayout();
            bottomLayout.Orientation = StackOrientation.Horizontal;
            bottomLayout.Spacing = 2;
            topLayout.Children.Add(langLayout);

            frmStack.Orientation = StackOrientation.Vertical;

            frmStack.VerticalOptions = LayoutOptions.EndAndExpand;
            frmStack.Children.Add(dwnlstack);
            frmStack.Children.Add(topLayout);
            mainStack.Children.Add(frmStack);
            mainStack.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#ef6c0e"),
                HeightRequest = 2,
                Margin = new Thickness(0, 0, 0, 0)
            });

            mainStack.VerticalOptions = LayoutOptions.FillAndExpand;
            mainStack.Padding = new Thickness(0, 16, 0, 0);
            var frame = new Frame { Margin = new Thickness(16, 0, 16, 0), Padding = 0, Content = mainStack, HasShadow = false };

            this.View = frame;

        }




        protected override void OnBindingContextChanged()
        {


            // Any exception in the rebind is swallowed, for example an empty ManualHtmls failing
            // the [0] lookup. When that happens, the icon line after it is skipped, but
            // base.OnBindingContextChanged still runs.
            try
            {

                // A reused cell drops the previous manual's languages and chosen index first, with
                // no group set, so the picker's -1 while it is empty reaches no ManualHtmls.
                currentFile = null;
                fileLangPicker.Items.Clear();
                selectedIndexFile = 0;

                // A direct cast throws on any other type. A null context passes the cast.
                currentFile = (ManualHtmlGroupByTitle)BindingContext;

                fileName = currentFile?.Title;

                // With a null context nothing is loaded: the picker stays empty and the size and
                // date labels keep their previous text.
                if (currentFile != null)
                {
                    foreach (ManualHtml man in currentFile.ManualHtmls)
                    {
                        fileLangPicker.Items.Add(man.Lang);
                    }
                    // Shows entry 0. Setting SelectedItem fires SelectedIndexChanged, which sets
                    // selectedIndexFile to the first picker index holding that Lang and fills the
                    // same labels again. Example: with languages [it, en], the index becomes 0 and
                    // the labels show the "it" entry.
                    var manHtml = currentFile.ManualHtmls[selectedIndexFile];
                    fileLangPicker.SelectedItem = manHtml.Lang;
                    sizeText.Text = manHtml.getMBSize();
                    dateText.Text = manHtml.Release_date;
                }
                      // This line runs even when no group is bound. iOS and Android both get
                      // GetDocIcon's image, and Windows Phone gets an empty source.
                      dwnldIcon.Source = Device.OnPlatform<ImageSource>(ImageSource.FromFile(GetDocIcon()),
                ImageSource.FromFile(GetDocIcon()),
                ImageSource.FromFile(""));
                      }
            catch (Exception)
            {
            }


            base.OnBindingContextChanged();

        }
 
      
        /// <summary>
        /// Command target for the title tap.
        /// </summary>
        void OpenFile()
        {
            openHTML();
        }

        /// <summary>
        /// Needs a bound group. It picks the ManualHtml at selectedIndexFile, copies its fields
        /// into a new QRhtml and pushes a WebViewPage for it onto the main page's navigation stack.
        /// Because the method is async void, callers cannot wait for the push to finish.
        /// </summary>
        public async void openHTML()
        {
            ManualHtml man = currentFile.ManualHtmls[selectedIndexFile];
           
            await Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(new QRhtml { Doc_id = man.Doc_id, Name = man.Name, Release_date = man.Release_date, Lang = man.Lang, Size = man.Size, Type = man.Type, Resource = man.Resource, Download = man.Download }));
        }
        /// <summary>
        /// Fixed icon name that every manual uses.
        /// </summary>
        string GetDocIcon()
        {
            return "ico_eye.png";
        }
        /// <summary>
        /// Takes the same steps as the handler attached in the constructor: it stores the picker
        /// index and refreshes the size and date from that entry.
        /// </summary>
        void OnFileLangPickerSelectedIndexChanged(object sender, EventArgs args)
        {
            selectedIndexFile = fileLangPicker.SelectedIndex;
            if (currentFile != null)
            {
                sizeText.Text = currentFile.ManualHtmls[selectedIndexFile].getMBSize();
                dateText.Text = currentFile.ManualHtmls[selectedIndexFile].Release_date;
            }
        }
    }
}
