namespace Dalvato.Constants
{
    /// <summary>
    /// Keys shared by Application.Current.Properties and Xamarin.Essentials.Preferences. country,
    /// language and firstLaunch hold the same values as Preferences.Pref.
    /// </summary>
    public static class ApplicationPreferences
    {
        public const string country = "country";
        public const string language = "language";
        public const string firstLaunch = "firstLaunch";
        /// <summary>
        /// The title of the page last shown in a header bar.
        /// </summary>
        public const string PageTitle = "pageTitle";
    }
}
