/*
 * Entry that works as a picker. Focusing it opens a MyPopupPage2 popup built from this control,
 * then gives up focus so that no typing starts. Title is copied into the placeholder. Items and
 * SelectedIndex are plain stored values and raise no change notice.
 */
using System;
using System.Collections.Generic;
using Dalvato.View;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace Dalvato.View
{
	public class MyPickerPN : Entry
	{
		string title;
        string valuePN;
        public string cancelText;
        Color colorHint; 
		IList<String> items;
		private int index;
        Xamarin.Forms.Page p;
        internal Func<object, object, bool> SelectedIndexChanged;
		public MyPickerPN(Xamarin.Forms.Page p, String cancelText)
		{
            colorHint = this.PlaceholderColor;
            this.TextColor = Color.FromHex ("#555");
            this.p = p;
            items = new List<String> ();
            this.cancelText = cancelText;
            // title is still null at this point, so the placeholder stays empty until Title is
            // set.
            this.Placeholder = title;

            // Every tap into the field raises Focused, so each tap opens the popup again.
            this.Focused += (object c, FocusEventArgs e) => {
                showPopup();
            };
		}

		public string Title {
			get {
				return title;
			}
			set {
				title = value;
				this.Placeholder = title;
			}
		}

        public void clear()
        {
            this.Text = "";
        }

		public IList<string> Items {
			get {
				return items;
			}
			set {
				items = value;
			}
		}

		public int SelectedIndex {
			get {
				return index;
			}
			set {
				index = value;
			}
		}

        public void showPopup()
        {
            String[] itemsStr = new String[items.Count];
         
			items.CopyTo(itemsStr, 0);
			var lblSingleChoice = new MyLabel ();
			lblSingleChoice.Text = "ccc";
            MyPopupPage2 mpp = new MyPopupPage2(this);
            // The push is not awaited, so FlowDirection is set and focus is dropped while the
            // popup may still be opening.
            Navigation.PushPopupAsync(mpp);
             mpp.FlowDirection = FlowDirection.LeftToRight;
           
            this.Unfocus();
        }
	}
}
