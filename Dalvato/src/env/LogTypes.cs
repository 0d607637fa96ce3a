/*
 * Category values for content logging; WebViewPage logs a manual view with manual.
 */
namespace Dalvato.env
{
    internal class LogTypes
    {
        public const string partnumber = "partnumber";
        public const string document = "document";
        public const string manual = "manual";
        public const string dacontent = "dacontent";
    }
}
