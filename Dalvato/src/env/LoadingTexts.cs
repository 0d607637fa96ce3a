/*
 * Holds the fixed English messages for the loading steps, from the initial asset load through the
 * update center. They are compile-time constants, so their values are copied into the code that
 * uses them.
 */
namespace Dalvato.env
{
    class LoadingTexts
    {
        public const string DOWNLOAD_START = "Please wait, loading assets";
        public const string DOWNLOAD_CHECK_LAST_UPDATE = "Checking for new contents...";
        public const string DOWNLOAD_PRODUCTS = "Download products";
        public const string DOWNLOAD_SUPPORTS = "Download support content";
        public const string DOWNLOAD_HTML_MANUALS = "Download html manuals";
        public const string DOWNLOAD_ROLES = "Download roles";
        public const string DOWNLOAD_DA = "Download digital academy";
        public const string DOWNLOAD_TREE_L1 = "Download family tree";
        public const string DOWNLOAD_LABELS = "Download labels";
        public const string DOWNLOAD_LANG_AND_COUNTRIES = "Download languages and countries";
        public const string DOWNLOAD_CAROUSEL = "Download carousel assets";
        public const string DOWNLOAD_TOUR = "Download tour assets";
        public const string DOWNLOAD_UC = "Download update center";
    }
}
