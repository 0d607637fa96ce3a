using Android.Views;

namespace Dalvato.Droid
{
    /// <summary>
    /// The listener MyWebViewRender hands to its GestureDetector. It only has to be one: the
    /// renderer reads nothing from it, so the base class's default answers are kept.
    /// </summary>
    public class MyGestureListener : GestureDetector.SimpleOnGestureListener
    {
    }
}
