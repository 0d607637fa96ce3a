using System.ComponentModel;
using System.Linq;
using Android.Content;
using Dalvato.View;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Dalvato.View.MultiChoicePicker), typeof(Dalvato.Droid.MultiChoicePickerRenderer))]

namespace Dalvato.Droid
{
    /// <summary>
    /// Renderer for the register page's user-type picker. A tap opens a multi-choice dialog of the
    /// items, ticked from MultiSelected; its confirm button writes the ticks back. As the stock
    /// picker does, the element is focused while the dialog is open, so the unfocusing when it
    /// closes is the property change the page listens for. The field shows the ticked items.
    /// </summary>
    public class MultiChoicePickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer, IPickerRenderer
    {
        Android.App.AlertDialog dialog;

        public MultiChoicePickerRenderer(Context context) : base(context)
        {

        }

        MultiChoicePicker Picker => (MultiChoicePicker)Element;

        void IPickerRenderer.OnClick()
        {
            if (dialog != null)
                return;

            bool[] ticks = Picker.MultiSelected.ToArray();
            ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);

            dialog = new Android.App.AlertDialog.Builder(Context)
                .SetTitle(Picker.Title)
                .SetMultiChoiceItems(Picker.Items.ToArray(), ticks, (sender, args) => ticks[args.Which] = args.IsChecked)
                .SetPositiveButton(Picker.PositiveButtonText, (sender, args) => Picker.MultiSelected = ticks.ToList())
                .SetNegativeButton(Picker.CancelButtonText, (sender, args) => { })
                .Create();
            dialog.DismissEvent += (sender, args) =>
            {
                dialog = null;
                ((IElementController)Element)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            };
            dialog.Show();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // After the base has shown the picker's own text, the ticked items replace it.
            EditText.Text = string.Join(", ", Picker.Items.Where((item, i) => Picker.MultiSelected[i]));
        }
    }
}
