/*
 * Pairs a Material-styled Entry with a hidden error label beneath it in a StackLayout. The
 * properties pass straight through to the Entry, and their setters are limited to this assembly.
 * Setting ErrorMessage shows the label and clearError hides it, so the label is visible only
 * between those two calls.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
	public class MaterialEntry : StackLayout
	{
		private Entry entry;
		private Label errorMessage;

        public MaterialEntry()
		{

			entry = new Entry
			{
				Visual = VisualMarker.Material,
				PlaceholderColor = Color.FromHex("#ef6c0e"),
				TextColor = Color.FromHex("#555"),
                BackgroundColor = Color.FromHex("#ffffff"),
            };

			errorMessage = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = Color.FromHex("e6331b"),
				IsVisible = false
			};

			this.Children.Add(entry);
			this.Children.Add(errorMessage);
		}

		public string Placeholder
		{
			get { return entry.Placeholder; }
			internal set { entry.Placeholder = value; }
		}

		public bool IsPassword
		{
			get { return entry.IsPassword; }
			internal set { entry.IsPassword = value; }
		}

		public ReturnType ReturnType
		{
			get { return entry.ReturnType; }
			internal set { entry.ReturnType = value; }
		}

		public string Text
		{
			get { return entry.Text; }
			internal set { entry.Text = value; }
		}

		public string ErrorMessage
		{
			get { return errorMessage.Text; }
			// Any value, including null or an empty string, makes the label visible. Only
			// clearError hides it again.
			internal set
			{
				errorMessage.Text = value;
				errorMessage.IsVisible = true;
			}
		}

		public TextAlignment HorizontalTextAlignment
		{
			get { return entry.HorizontalTextAlignment; }
			internal set { entry.HorizontalTextAlignment = value; }
		}

		public void clearError()
		{
			errorMessage.Text = null;
			errorMessage.IsVisible = false;
		}
	}
}
