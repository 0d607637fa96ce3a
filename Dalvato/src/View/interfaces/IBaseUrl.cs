namespace Dalvato.View.interfaces
{
    /// <summary>
    /// The base address of the files the platform ships with the app.
    /// </summary>
    public interface IBaseUrl
    {
        string Get();
    }
}
