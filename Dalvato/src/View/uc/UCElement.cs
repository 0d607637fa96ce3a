namespace Dalvato.View.uc
{
    /// <summary>
    /// A row of the Update Center list.
    /// </summary>
    public interface UCElement
    {
    }

    /// <summary>
    /// A section heading of the Update Center list.
    /// </summary>
    public class UCTitle : UCElement
    {
        public string Title { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>
    /// Stands in a section with nothing to list.
    /// </summary>
    public class UCEmpty : UCElement
    {
        public string Text { get; set; }
    }
}
