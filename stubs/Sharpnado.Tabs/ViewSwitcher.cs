// Stand-in for the Sharpnado.Tabs package, written for this app (members the app uses only).
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    /// <summary>
    /// A Grid whose children share one cell and of which only the child at
    /// <see cref="SelectedIndex"/> is visible. An index outside the children (e.g. -1) shows none.
    /// With <see cref="Animate"/> the newly shown child fades in.
    /// </summary>
    public class ViewSwitcher : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), 0,
            propertyChanged: (b, o, n) => ((ViewSwitcher)b).ShowSelected(animate: true));

        public static readonly BindableProperty AnimateProperty = BindableProperty.Create(
            nameof(Animate), typeof(bool), typeof(ViewSwitcher), false);

        private const uint FadeMilliseconds = 200;

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool Animate
        {
            get => (bool)GetValue(AnimateProperty);
            set => SetValue(AnimateProperty, value);
        }

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            ShowSelected(animate: false);
        }

        protected override void OnRemoved(View view)
        {
            base.OnRemoved(view);
            // A removed view goes back to its normal state.
            view.IsVisible = true;
            view.Opacity = 1;
            ShowSelected(animate: false);
        }

        private void ShowSelected(bool animate)
        {
            int selected = SelectedIndex;
            for (int i = 0; i < Children.Count; i++)
            {
                View child = Children[i];
                bool show = i == selected;
                bool appearing = show && !child.IsVisible;
                child.IsVisible = show;

                if (appearing && animate && Animate)
                {
                    _ = FadeIn(child);
                }
            }
        }

        private static async Task FadeIn(View view)
        {
            view.Opacity = 0;
            try
            {
                await view.FadeTo(1, FadeMilliseconds, Easing.CubicOut);
            }
            catch
            {
                // No animation support (e.g. no platform ticker): the view is shown at once below.
            }
            finally
            {
                view.Opacity = 1;
            }
        }
    }
}
