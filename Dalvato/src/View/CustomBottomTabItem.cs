/*
 * Changes the inherited bottom tab so its label named IconText wraps to two centred lines.
 */
using Sharpnado.Tabs;
using Xamarin.Forms;

namespace Dalvato.View
{
    public class CustomBottomTabItem : BottomTabItem
    {
        public CustomBottomTabItem()
        {
            var iconLabel = this.FindByName<Label>("IconText");
            iconLabel.MaxLines = 2;
            iconLabel.HorizontalTextAlignment = TextAlignment.Center;
        }
    }
}
