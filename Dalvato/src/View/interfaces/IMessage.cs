namespace Dalvato.View.interfaces
{
    /// <summary>
    /// A short message shown by the platform over the app.
    /// </summary>
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
