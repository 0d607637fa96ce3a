// Stand-in for the Sharpnado.Tabs package, written for this app (members the app uses only).
namespace Sharpnado.Tabs
{
    /// <summary>How a <see cref="TabHostView"/> sizes its tabs.</summary>
    public enum TabType
    {
        /// <summary>All tabs share the host's width equally.</summary>
        Fixed,

        /// <summary>Each tab takes the width it needs; the row scrolls sideways.</summary>
        Scrollable,
    }
}
