/*
 * Renders one product feature as a card: the feature name in bold gray above its value, followed
 * by a thin separator line. The cell binds to FeatureDetails items, reading Feature and Val, and
 * turns the value orange when the feature is the part number. Product page labels for the current
 * language are loaded in the constructor from HomePage.dataAccess.
 */
using Dalvato.renrelor.web;
using Dalvato.Page;

namespace Dalvato.View
{
    using Xamarin.Forms;

    public class ProdDetailCell : ViewCell
    {
        private Label featureLabel;
        private Label valueLabel;
        /// <summary>
        /// Holds the last label set returned for the current language, or stays null when none is
        /// returned.
        /// </summary>
        public ProductPageLabels productPageLabels
        {
            get;
            private set;
        }

        public ProdDetailCell()
        {

            // Runs each time a cell is created and reads the "language" key from the application
            // properties, which must be present.
            foreach (var e in HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                productPageLabels = e;
            }


            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(4, 4, 4, 4)
            };

            // Row 0 sizes to the feature text and row 1 takes the remaining height for the value.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });



            featureLabel = new Label
            {
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                Padding = 0
              
            };
            featureLabel.SetBinding(Label.TextProperty, nameof(FeatureDetails.Feature));

            valueLabel = new Label
            {
              
                FontFamily = Device.OnPlatform(
                                       iOS: null,
                                       Android: "Raleway-Bold.ttf#Raleway-Bold",
                                       WinPhone: null

                       ),
                  TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,

                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };
            valueLabel.FontAttributes = FontAttributes.Bold;

            valueLabel.SetBinding(Label.TextProperty, nameof(FeatureDetails.Val));
            featureLabel.TextColor = Color.FromHex("#555");
            featureLabel.FontAttributes = FontAttributes.Bold;

            valueLabel.TextColor = Color.FromHex("#555");


            var leftStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var rightStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };





            // A 2-unit-high light gray bar under the grid acts as the separator between rows.
            var boxView = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.FromHex("#eeeeee")
            };

            grid.Children.Add(this.featureLabel, 0, 0);
            grid.Children.Add(this.valueLabel, 0, 1);
            var vStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };


            vStack.Children.Add(grid);
            vStack.Children.Add(boxView);


            
            // A shadowless frame with zero padding adds only the 16-unit side margins around the
            // card.
            var frame = new Frame()
            {
                Margin = new Thickness(16, 0, 16, 0),
                Padding = 0,
                Content = vStack,
                HasShadow = false
            };

         
            View = frame;
        }

        protected override void OnBindingContextChanged()
        {
            var f = BindingContext as FeatureDetails;

            // Contexts that are not FeatureDetails, including null, return before the base call.
            if (f == null)
            {
                return;
            }

            // Exact, case-sensitive string match on the feature name.
            if (f.Feature == "Part Number")
            {
                valueLabel.TextColor = Color.FromHex("#ef6c0e");
            }




            base.OnBindingContextChanged();
        }


    }
}
