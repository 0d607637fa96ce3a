using Xamarin.Forms;

using FFImageLoading.Forms;

namespace Dalvato.View
{
    /// <summary>
    /// Grid that places added views left to right in two columns, filling rows in order.
    /// </summary>
    public class MyGridView: Grid
    {
			
			private const int COLUMN_NUMBER = 2;
			private int row;
			private int column;

			public void AddView(Xamarin.Forms.View view)
			{
				this.Children.Add(view, column, row);
				column++;
				// Wraps after COLUMN_NUMBER views. Example: the third view goes to column 0, row 1.
				if (column % COLUMN_NUMBER == 0) {
					column = 0;
					row++;
				}
			}

    }
}
