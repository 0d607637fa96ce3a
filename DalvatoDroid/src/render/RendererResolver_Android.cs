/*
 * Registered with DependencyService, it reports whether an element already has an Android
 * renderer, since GetRenderer gives null until one is attached.
 */
using Xamarin.Forms;

[assembly: Dependency(typeof(Dalvato.Droid.render.RendererResolver_Android))]
namespace Dalvato.Droid.render
{
    public class RendererResolver_Android : IRendererResolver
    {
        public bool HasRenderer(VisualElement element)
        {
            return Xamarin.Forms.Platform.Android.Platform.GetRenderer(element) != null;
        }
    }
}
