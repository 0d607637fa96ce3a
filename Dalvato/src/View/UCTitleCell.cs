/*
 * A header row showing a 32-unit icon beside a large-font title, bound to the context's Icon and
 * Title properties, inside a white frame with 16-unit side margins.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
    public class UCTitleCell : StackLayout
    {
        public UCTitleCell()
        {

            StackLayout contentLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("#ffffff")
            };

            Image titleIcon = new Image()
            {
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center
            };

            //Labels                       
            Label titleLabel = new MyLabel()
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS"),
                VerticalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            // The icon's source is bound to Icon, so the context supplies the image. Without that
            // property, the 32-unit space stays empty beside the title.
            titleIcon.SetBinding(Image.SourceProperty, "Icon");

            StackLayout titleContainer = new StackLayout() { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center };

            titleContainer.Children.Add(titleIcon);
            titleContainer.Children.Add(titleLabel);           
            contentLayout.Children.Add(titleContainer);

            //Padding
            contentLayout.VerticalOptions = LayoutOptions.Start;
            // There are 16 units of padding above and 4 below, so the header sits close to the
            // rows under it. Start alignment keeps the content at its natural height.
            contentLayout.Padding = new Thickness(0, 16, 0, 4);
            //Cell content
            Children.Add(new Frame()
            {
                Margin = new Thickness(16, 0, 16, 0),
                Padding = 0,
                Content = contentLayout,
                HasShadow = false
            });
        }

        /// <summary>
        /// The override only calls the base, so both bindings set in the constructor refresh the
        /// icon and title when the context changes.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

        }

    }
}
