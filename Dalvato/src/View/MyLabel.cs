/*
 * Label preset with grey text at the Large named size. Only Android gets the bundled Raleway Bold
 * font; iOS and Windows Phone keep the default font.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
	public class MyLabel : Label
	{
       
        public MyLabel () 
		{
			this.TextColor = Color.FromHex("#555");
			this.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));	
					

		    this.FontFamily = Device.OnPlatform<string>
						(null,
						 "Raleway-Bold.ttf#Raleway-Bold",
						 null);
		}
}
}
