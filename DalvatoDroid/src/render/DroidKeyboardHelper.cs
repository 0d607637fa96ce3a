/*
 * Hides the soft keyboard and clears focus in the current activity, registered as the
 * IKeyboardHelper dependency; it does nothing unless the Forms context is an Activity.
 */
using Android.Content;
using Android.Runtime;
using Android.Views.InputMethods;
using Dalvato.View.interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Dalvato.Droid.render.DroidKeyboardHelper))]
namespace Dalvato.Droid.render
{
    public class DroidKeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var context = Xamarin.Forms.Forms.Context;
            var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputMethodManager != null && context is Android.App.Activity)
            {
                var activity = context as Android.App.Activity;
                // The null-conditional gives a null token when no view has focus.
                var token = activity.CurrentFocus?.WindowToken;

                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                // Clearing focus on the decor view removes focus from the input field after the
                // keyboard is hidden.
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
