/*
 * Gives shared code the Android asset folder URL, registered as the IBaseUrl dependency.
 */
using Android.Runtime;
using Dalvato.View.interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Dalvato.Droid.render.BaseUrlHelper))]
namespace Dalvato.Droid.render
{
    public class BaseUrlHelper : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
