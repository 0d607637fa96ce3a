/*
 * When Alternate is true, this ListView paints each ViewCell's root view as cells are set up:
 * white at even indexes and light grey at odd ones.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
	public class MyListView : ListView
	{
		bool alternate;
		public bool Alternate{ get{ return alternate; }set{ alternate = value; }}
		protected override void SetupContent (Cell pContent, int pIndex) { 
			base.SetupContent (pContent, pIndex); 
			if (pContent is ViewCell) { 
				var viewcell = pContent as ViewCell; 
				if (alternate && viewcell != null) { 
					viewcell.View.BackgroundColor = (pIndex % 2 == 0) ? Color.FromHex("#ffffff") : Color.FromHex("#dddddd"); 
				}
			} 
		}
	}
	
}
