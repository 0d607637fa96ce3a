/*
 * Button preset with an orange background, white text and the platform's Large named font size.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
	public class MyButton : Button
	{

		public MyButton() 
		{
            
			this.BackgroundColor = Color.FromHex("#ef6c0e");
			this.TextColor = Color.FromHex("#ffffff");
			this.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
		}
}
}
