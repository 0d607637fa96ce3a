/*
 * A list cell showing one item as an orange label inside padded stacks, used for rows of string
 * items.
 */
namespace Dalvato.View
{
    using Xamarin.Forms;
    public class PnCell : ViewCell
    {
        public PnCell()
        {
            var stack = new StackLayout();
            var vStack = new StackLayout();

            var label = new Label { TextColor = Color.FromHex("#ef6c0e") };
            // Android and iOS name a font file and family, while WinPhone names a system font.
            label.FontFamily = Device.OnPlatform<string>(iOS: "Raleway-Regular.ttf#Raleway-Regular", Android: "Raleway-Regular.ttf#Raleway-Regular", WinPhone: "Comic Sans MS");
            // The "." path binds to the whole item, so each row shows the item value itself.
            label.SetBinding(Label.TextProperty, ".");




            vStack.Orientation = StackOrientation.Vertical;
            vStack.VerticalOptions = LayoutOptions.FillAndExpand;

            vStack.Children.Add(label);

            stack.Children.Add(vStack);
           
            stack.VerticalOptions = LayoutOptions.FillAndExpand;
            stack.Padding = new Thickness(16, 16, 16, 16);
          

            View = stack;

        }

    }
}
