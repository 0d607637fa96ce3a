/*
 * A list row showing a single small-font text line, bound to the context's Text property, inside a
 * white frame with 16-unit side margins and 16 units of padding above and below.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
    public class UCEmptyCell : StackLayout
    {
        public UCEmptyCell()
        {

            StackLayout contentLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("#ffffff")
            };
            
            //Labels                       
            Label titleLabel = new MyLabel()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = Device.OnPlatform("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS"),
                VerticalTextAlignment = TextAlignment.Center
            };
            
            // The text comes only from this binding. If the context has no Text property, the
            // label stays empty.
            titleLabel.SetBinding(Label.TextProperty, "Text");

            StackLayout titleContainer = new StackLayout() { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center };

            titleContainer.Children.Add(titleLabel);
            contentLayout.Children.Add(titleContainer);

            //Padding
            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Padding = new Thickness(0, 16, 0, 16);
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
        /// The override only calls the base, so the binding set in the constructor is what updates
        /// the label when the context changes.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
        }

    }
}
