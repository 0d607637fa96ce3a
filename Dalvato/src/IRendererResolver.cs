using Xamarin.Forms;

namespace Dalvato
{
    /// <summary>
    /// Tells whether the platform has attached a renderer to an element; registered by the platform.
    /// </summary>
    public interface IRendererResolver
    {
        bool HasRenderer(VisualElement element);
    }
}
