/*
 * A card for one Software item. It shows a badge image and a title, both bound from the context,
 * and a picker of that software's releases. Below the picker, icon rows show the chosen release's
 * date and size. On binding, the card fetches the releases from HomePage.dataAccess, fills the
 * picker with each release's Release text in order, and preselects the first one. When the picker
 * changes, the card walks the same releases sequence to the chosen position and refreshes the two
 * labels. The picker's entries and the releases sequence must stay in the same order, because only
 * the position links them.
 */
using System;
using System.Collections.Generic;
using Dalvato.renrelor.web;
using Dalvato.Page;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Dalvato.View
{
    public class SoftwareCell : StackLayout
    {
        /// <summary>
        /// Filled in code from currentRelease, not through a binding.
        /// </summary>
        private Label dateText;

        private Label releasesText;

        /// <summary>
        /// Filled in code with the release's getMBSize() result.
        /// </summary>
        private Label sizeText;

        private Grid dateGrid;

        private Grid sizeGrid;

        private MyPicker releaseVersionPicker;

        private StackLayout _imagesStack;

        private Software software;

        /// <summary>
        /// The release whose date and size are on screen. It is reset to null on each rebind and
        /// then set to the first release.
        /// </summary>
        private SoftwareRelease currentRelease;

        /// <summary>
        /// Enumerated once on binding and again on every picker change, so the data access call's
        /// result is walked more than once.
        /// </summary>
        IEnumerable<SoftwareRelease> releases;

        public SoftwareCell()
        {
            Xamarin.Forms.StackLayout panelTipo1BodyOuter = new Xamarin.Forms.StackLayout
            {
                Spacing = 0
            };

            Xamarin.Forms.StackLayout softwareTitle = new Xamarin.Forms.StackLayout
            {
                BackgroundColor = Xamarin.Forms.Color.FromHex("#eeeeee"),
                Padding = new Xamarin.Forms.Thickness(0, 16, 0, 0)

            };


            // Device.OnPlatform picks the Raleway font file on iOS and Android and a system font
            // on Windows Phone.
            Xamarin.Forms.Label labelTitle = new Xamarin.Forms.Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = Xamarin.Forms.Device.OnPlatform<string>(
                    iOS: "Raleway-Regular.ttf#Raleway-Regular",
                    Android: "Raleway-Regular.ttf#Raleway-Regular",
                    WinPhone: "Comic Sans MS"),
            };

            // The 22 by 22 icon matches the 22-unit first column of sizeGrid.
            Xamarin.Forms.Image sizeImage = new Xamarin.Forms.Image
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Xamarin.Forms.Device.OnPlatform(
                    iOS: Xamarin.Forms.ImageSource.FromFile("ico_cartella.png"),
                    Android: Xamarin.Forms.ImageSource.FromFile("ico_cartella.png"),
                    WinPhone: Xamarin.Forms.ImageSource.FromFile("")),
            };

            // The FontFamily given here is replaced at once by the platform-specific value set
            // just below.
            sizeText = new Xamarin.Forms.Label
            {
                TextColor = Xamarin.Forms.Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "Raleway",
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Xamarin.Forms.Thickness(0, 0, 0, 0),

            };

            sizeText.FontFamily = Xamarin.Forms.Device.OnPlatform<string>(
                    iOS: "Raleway-Regular.ttf#Raleway-Regular",
                    Android: "Raleway-Regular.ttf#Raleway-Regular",
                    WinPhone: "Comic Sans MS");


            // Icon and text sit side by side in one row. The text column is fixed at 96 units,
            // unlike dateGrid's star column.
            sizeGrid = new Xamarin.Forms.Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(22, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(96, GridUnitType.Absolute) }
                },
                RowDefinitions = {
                    new RowDefinition ()
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            sizeGrid.Children.Add(sizeImage);
            sizeGrid.Children.Add(sizeText);

            // Row and column are attached properties, so setting them after Add, as here, or
            // before Add, as in dateGrid, gives the same placement.
            Grid.SetRow(sizeImage, 0);
            Grid.SetRow(sizeText, 0);

            Grid.SetColumn(sizeImage, 0);
            Grid.SetColumn(sizeText, 1);


            Xamarin.Forms.Image dateImage = new Xamarin.Forms.Image
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Xamarin.Forms.Device.OnPlatform(
                    iOS: Xamarin.Forms.ImageSource.FromFile("ico_calendar.png"),
                    Android: Xamarin.Forms.ImageSource.FromFile("ico_calendar.png"),
                    WinPhone: Xamarin.Forms.ImageSource.FromFile("")),
            };

            dateText = new Xamarin.Forms.Label
            {
                TextColor = Xamarin.Forms.Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Xamarin.Forms.Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "Raleway",
                HorizontalTextAlignment = TextAlignment.Start,
            };

            dateText.FontFamily = Xamarin.Forms.Device.OnPlatform<string>(
                    iOS: "Raleway-Regular.ttf#Raleway-Regular",
                    Android: "Raleway-Regular.ttf#Raleway-Regular",
                    WinPhone: "Comic Sans MS");

            // The second column is star-sized, so the date text takes whatever width is left after
            // the 22-unit icon.
            dateGrid = new Xamarin.Forms.Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(22, GridUnitType.Absolute) },
                    new ColumnDefinition()
                },
                RowDefinitions = {
                    new RowDefinition ()
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            Grid.SetRow(dateImage, 0);
            Grid.SetRow(dateText, 0);

            Grid.SetColumn(dateImage, 0);
            Grid.SetColumn(dateText, 1);

            dateGrid.Children.Add(dateImage);
            dateGrid.Children.Add(dateText);

            // The title is bound to Software.Title, so it updates whenever the bound object
            // changes.
            labelTitle.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(Software.Title));

            Xamarin.Forms.StackLayout panelTipo1Header = new Xamarin.Forms.StackLayout
            {
                Orientation = Xamarin.Forms.StackOrientation.Vertical
            };

            Xamarin.Forms.StackLayout panelTipo1BodyInner = new Xamarin.Forms.StackLayout
            {
                Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                Margin = new Xamarin.Forms.Thickness(16, 0, 16, 0),
                BackgroundColor = Xamarin.Forms.Color.FromHex("#eeeeee"),
            };
            panelTipo1BodyInner.Children.Add(labelTitle);


            // panelTipo1Rule1 and panelTipo1Rule2 are built here but are never added to the layout
            // below.
            var panelTipo1Rule1 = new Xamarin.Forms.StackLayout
            {
                Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                Margin = new Xamarin.Forms.Thickness(16, 0, 16, 0),
            };

            var panelTipo1Rule2 = new Xamarin.Forms.StackLayout
            {
                Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                Margin = new Xamarin.Forms.Thickness(16, 0, 16, 0),
            };

            // This row holds the date and size panel and, after it, the version picker, side by
            // side.
            var panelTipo1Rule3 = new Xamarin.Forms.StackLayout
            {
                Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                Margin = new Xamarin.Forms.Thickness(16, 0, 16, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Xamarin.Forms.Thickness(0, 16, 0, 16),
                BackgroundColor = Xamarin.Forms.Color.FromHex("#eeeeee"),
            };

            // The icon column is 49 units wide, although the icon asks for 22, which leaves a gap
            // before the picker.
            Xamarin.Forms.Grid horizontalVersion = new Xamarin.Forms.Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(49, GridUnitType.Absolute)},
                    new ColumnDefinition ()
                },
                RowDefinitions = {
                    new RowDefinition ()
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            Xamarin.Forms.Image downloadVersionImage = new Xamarin.Forms.Image
            {
                HeightRequest = 22,
                WidthRequest = 22,
                Source = Xamarin.Forms.Device.OnPlatform(
                    iOS: Xamarin.Forms.ImageSource.FromFile("ico_sw_version.png"),
                    Android: Xamarin.Forms.ImageSource.FromFile("ico_sw_version.png"),
                    WinPhone: Xamarin.Forms.ImageSource.FromFile(""))
            };

            // ProductsPage.productPageLabels is read when each cell is constructed, so it must
            // already be assigned by then.
            releaseVersionPicker = new MyPicker
            {
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                CancelButtonText = ProductsPage.productPageLabels.CancelText
            };

            // The handler counts positions in releases and picks the one whose position equals
            // SelectedIndex. For example, with releases a, b, c and index 2, currentRelease
            // becomes c. An index of -1 or one past the end matches nothing, so currentRelease
            // keeps its previous value.
            releaseVersionPicker.SelectedIndexChanged += (sender, args) =>
            {
                if (releases != null)
                {
                    int i = 0;
                    foreach (var release in releases)
                    {
                        if (i == releaseVersionPicker.SelectedIndex)
                        {
                            currentRelease = release;
                        }
                        i++;
                    }

                    // The labels change only when a release is known. Otherwise they keep their
                    // last text.
                    if (currentRelease != null)
                    {
                        this.sizeText.Text = currentRelease.getMBSize();
                        this.dateText.Text = currentRelease.Release_date;
                    }
                }
            };

            Grid.SetRow(downloadVersionImage, 0);
            Grid.SetRow(releaseVersionPicker, 0);

            Grid.SetColumn(downloadVersionImage, 0);
            Grid.SetColumn(releaseVersionPicker, 1);

            horizontalVersion.Children.Add(downloadVersionImage);
            horizontalVersion.Children.Add(releaseVersionPicker);


            // The date row is placed above the size row, with 16 units of right padding before the
            // picker.
            Xamarin.Forms.StackLayout panelDateSize = new Xamarin.Forms.StackLayout
            {
                Orientation = Xamarin.Forms.StackOrientation.Vertical,
                Padding = new Xamarin.Forms.Thickness(0, 0, 16, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Xamarin.Forms.Color.FromHex("#eeeeee"),
            };

            panelDateSize.Children.Add(dateGrid);
            panelDateSize.Children.Add(sizeGrid);

            panelTipo1Rule3.Children.Add(panelDateSize);

            Xamarin.Forms.StackLayout panelTipo1Footer = new Xamarin.Forms.StackLayout
            {
                Orientation = Xamarin.Forms.StackOrientation.Horizontal,
                Spacing = 2,
            };

            _imagesStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 15,
                Padding = new Thickness(0, 0),
                BackgroundColor = Color.FromHex("#eeeeee"),
            };


            // The badge keeps its aspect ratio inside a 75 by 45 box and sits 16 units in from the
            // left.
            Xamarin.Forms.Image badgeImage = new Xamarin.Forms.Image
            {
                HeightRequest = 45,
                WidthRequest = 75,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(16, 0, 0, 0),
            };

            _imagesStack.Children.Add(badgeImage);

            // The source is bound to BadgeUrl on the context, so the badge changes with the bound
            // software.
            badgeImage.SetBinding(Xamarin.Forms.Image.SourceProperty, nameof(Software.BadgeUrl));


            panelTipo1Rule3.Children.Add(horizontalVersion);

            // The order of the children sets the vertical order: badge, then title, then the date,
            // size and version row.
            softwareTitle.Orientation = Xamarin.Forms.StackOrientation.Vertical;
            softwareTitle.VerticalOptions = LayoutOptions.EndAndExpand;
            softwareTitle.Children.Add(_imagesStack);
            softwareTitle.Children.Add(panelTipo1BodyInner);
            softwareTitle.Children.Add(panelTipo1Rule3);

            panelTipo1BodyOuter.Children.Add(softwareTitle);
            // A 2-unit orange rule is drawn under the grey card body.
            panelTipo1BodyOuter.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#ef6c0e"),
                HeightRequest = 2,
                Margin = new Xamarin.Forms.Thickness(0, 0, 0, 0)
            });

            panelTipo1BodyOuter.VerticalOptions = LayoutOptions.FillAndExpand;
            panelTipo1BodyOuter.Padding = new Xamarin.Forms.Thickness(0, 16, 0, 0);

            // The frame has no shadow and no padding, with 16-unit side margins matching the other
            // cells.
            Children.Add(new Xamarin.Forms.Frame
            {
                Content = panelTipo1BodyOuter,
                Margin = new Thickness(16, 0, 16, 0),
                Padding = 0,
                HasShadow = false
            });
        }

        protected override void OnBindingContextChanged()
        {
            try
            {
                // A context that is not a Software throws on the cast. A null context throws when
                // SoftwareID is read. Either way the catch below skips the rest, so the picker
                // keeps the entries of the previously bound software.
                software = (Software)BindingContext;
                releases = HomePage.dataAccess.GetAllSoftwareReleases(software.SoftwareID);

                // A recycled cell drops the earlier software's entries and release first.
                releaseVersionPicker.Items.Clear();
                currentRelease = null;

                // Each release adds its Release text in order, so picker position i always refers
                // to the i-th release. Only the first release, at i == 0, becomes current.
                int i = 0;
                foreach (var release in releases)
                {
                    if (i == 0)
                        currentRelease = release;
                    i++;
                    releaseVersionPicker.Items.Add(release.Release);
                }

                if (currentRelease != null)
                {
                    // Selecting by the first release's text puts the picker on the first entry
                    // that has that text. That is position 0, even if the text appears more than
                    // once.
                    releaseVersionPicker.SelectedItem = currentRelease.Release;
                    // The labels are set directly here, so they are right even if no change event
                    // fires.
                    this.sizeText.Text = currentRelease.getMBSize();
                    this.dateText.Text = currentRelease.Release_date;
                }
            }
            catch (Exception e)
            {
            }

            // The base call runs whether or not the block above failed.
            base.OnBindingContextChanged();
        }
    }
}
