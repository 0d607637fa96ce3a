/*
 * A picker whose text starts bold in dark gray, with a settable CancelButtonText string for
 * callers.
 */
using Xamarin.Forms;


namespace Dalvato.View
{
    public class MyPickerVisualArrow : Picker
    {
      
        public MyPickerVisualArrow()
        {

            this.TextColor = Color.FromHex("#555");
            this.FontAttributes = FontAttributes.Bold;
 

        }

        public string CancelButtonText { get; set; }





    }
}
