using System;
using Xamarin.Forms;

namespace Dalvato.View
{
	/// <summary>
	/// Picker with grey text and cancel-button text that this class itself does not use.
	/// </summary>
	public class MyPicker : Picker
	{
		public MyPicker()
		{
			this.TextColor = Color.FromHex ("#555");
		}

		public String CancelButtonText { get; set; }
	}
}
