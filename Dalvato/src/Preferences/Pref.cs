/*
 * Holds the key strings for values kept in the application property store: locale, user details
 * and roles, policy and tour flags, last-update markers, the database version and the token.
 * Helper looks up country, language and user id with them.
 */
namespace Dalvato.Preferences {
    public class Pref {
        public const string LANGUAGE = "language";
        public const string COUNTRY = "country";
        public const string FIRST_LAUNCH = "firstLaunch";
        public const string CURRENT_DB_VERSION = "currentDbVersion";
        /// <summary>
        /// Other classes read and remove "user_id" and "roles" as literals, so changing these
        /// values would split them from those lookups.
        /// </summary>
        public const string USER_ID = "user_id";
        public const string USER_NAME = "name";
        public const string USER_EMAIL = "email";
        public const string USER_COMPANY = "company";
        public const string USER_PERMISSION = "roles";
        public const string POLICY_READED = "policy_readed";
        public const string TOUR_COMPLETED = "tour_completed";
        public const string LAST_UPDATES_PRODUCTS = "last_updates_products";
        public const string LAST_UPDATES_DIGITAL_ACADEMY = "last_updates_digital_academy";
        public const string LAST_UPDATES_HTML_MANUAL = "last_updates_html_manual";
        public const string LAST_UPDATES_SUPPORT = "last_updates_support";
        /// <summary>
        /// Lookups match the key text, not the constant name, so its spelling must stay as stored.
        /// </summary>
        public const string LAST_UPDATES_CAROUSEL = "last_updates_carosel";
        public const string LAST_UPDATES_TOUR = "last_updates_tour";
        public const string TOKEN = "token";
    }
}
