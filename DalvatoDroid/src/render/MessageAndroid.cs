/*
 * Shows toast messages for shared code through the IMessage dependency, using the application
 * context so that no activity reference is needed.
 */
using Android.App;
using Android.Runtime;
using Android.Widget;
using Dalvato.View.interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Dalvato.Droid.render.MessageAndroid))]
namespace Dalvato.Droid.render
{
    public class MessageAndroid : IMessage
    {
        /// <summary>
        /// A long toast stays visible longer than the short one used by ShortAlert.
        /// </summary>
        public void LongAlert(string message)
        {
            Toast.MakeText(global::Android.App.Application.Context, message, ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Toast.MakeText(global::Android.App.Application.Context, message, ToastLength.Short).Show();
        }
    }
}
