/*
 * MyPicker subtype that only adds two settable properties: a positive button text and a list of
 * selection flags.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dalvato.View
{
    public class MultiChoicePicker: MyPicker {
		public MultiChoicePicker()
		{

		}

        #region Properties
        public string PositiveButtonText { get; set; }
		public IList<bool> MultiSelected { get; set; }

        #endregion
    }
}
