/*
 * An interface with a single parameterless void method, HideKeyboard.
 */
namespace Dalvato.View.interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
