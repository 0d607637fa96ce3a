/*
 * Frame subtype whose constructor sets nothing, so it acts as a plain Frame.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
	public class MyFrame : Frame
	{
	 
		public MyFrame()
		{
      
		}
	}
}
