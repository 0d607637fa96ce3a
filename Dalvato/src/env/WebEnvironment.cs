/*
 * Holds string constants for talking to the app's web API. They cover request parameter names,
 * action values, JSON keys read from responses, page and section names, and profile, feedback and
 * update-center fields. No logic is involved; callers combine these names into requests and parse
 * responses by them.
 */
namespace Dalvato.env
{
    /// <summary>
    /// Request parameter names, action values and response keys used when talking to the web API at
    /// URL plus MAIN_URI.
    /// </summary>
    class WebEnvironment
    {
        // API
        
        /// <summary>
        /// The environment variable DALVATO_URL, when set, points the app at another server.
        /// </summary>
        public static readonly string URL = System.Environment.GetEnvironmentVariable("DALVATO_URL") ?? "https://www.vendor-app.example";
        /// <summary>
        /// Path appended to URL to form the single API endpoint.
        /// </summary>
        public const string MAIN_URI = "/app2.php";
        /// <summary>
        /// Request parameter whose value selects the operation, taken from the API PARAMETERS group
        /// below, e.g. getProduct.
        /// </summary>
        public const string action = "action";
        
        // PARAMETERS
        
        public const string country = "country";
        /// <summary>
        /// The C# name can differ from the value sent: language is sent as "lang" and partnumber as
        /// "pn".
        /// </summary>
        public const string language = "lang";
        public const string partnumber = "pn";
        public const string treeLevel = "level";
        public const string inputMenu = "inputMenu";

        public const string jumpL3 = "jumpL3";
        public const string section = "section";
        public const string code = "code";
        public const string deviceLang = "device_lang";
        public const string type = "type";
        /// <summary>
        /// Has the same value as type, so both name the same "type" parameter.
        /// </summary>
        public const string resource = "type";
        public const string html = "html";
        public const string pdf = "pdf";
        
        
        // RESPONSE PARSER TAGS
        
        public const string product = "product";
        public const string contact = "contact-us";
        /// <summary>
        /// Keys looked up in a product response: the main block, features, documentation, title and
        /// files.
        /// </summary>
        public const string mainJson = "main";
        public const string featureJson = "features";
        public const string docJson = "documentation";
        public const string titleJson = "title";
        public const string fileJson = "files";
        
        public const string schemesJson = "schemes";
        
        public const string badgeJson = "badges";
        
        // PAGE NAMES
        
        public const string couPage = "clselect";
        public const string prodPage = "product";
        public const string dwlPage = "download";
        
        // PAGE TYPE SECTION
        
        public const string menu = "menu";
        
        // SECTION TYPE
        
        public const string tech = "technical";
        public const string comm = "commercial";
        
        // CATEGORIES
        public const string label = "label";
        
        // BODY API RESPONSE CATEGORIES
        public const string body = "body";
        /// <summary>
        /// Keys in the body of login and sign-in responses; the actions themselves are loginAction
        /// and signInAction below.
        /// </summary>
        public const string login = "login";
        public const string signin = "signin";
        
        // PROFILE PARAMETERS
        public const string profile = "profile";
        /// <summary>
        /// The value sent differs from the name: "passwrec".
        /// </summary>
        public const string passRec = "passwrec";

        public const string username = "username";
        public const string password = "password";
        public const string fname = "fname";
        public const string lname = "lname";
        public const string company = "company";
        public const string city = "city";
        /// <summary>
        /// Short field names as sent: cap and prov are passed as they stand.
        /// </summary>
        public const string cap = "cap";
        public const string prov = "prov";
        public const string tel = "tel";
        public const string notes = "notes";
        public const string newsletter = "newsletter";
        public const string privacy = "privacy";
        public const string feedback = "feedback";
        public const string permission = "permission";
        
        public const string tour = "tour";
        
        // UPDATE CENTER
        public const string updatecenter = "updatecenter";
        
        // API VALUES
        public const string userId = "user_id";
        public const string email = "email";
        public const string oldPassword = "oldp";
        public const string newPassword = "nupsw";
        public const string reqPerm = "fk_role_id";
        
        // DIGITAL ACADEMY
        public const string daLocalizeContentId = "id";
        
        // CAROUSEL
        public const string versions = "versions";
        
        // UPDATE CENTER
        public const string elementType = "element_type";
        /// <summary>
        /// Update-center fields: element_type and element in requests, and docs, languages and prod
        /// as keys in its responses.
        /// </summary>
        public const string element = "element";
        public const string ucDocJson = "docs";
        /// <summary>
        /// Files in an update-center response are read from the "languages" key.
        /// </summary>
        public const string ucFilesJson = "languages";
        public const string ucProductsJson = "prod";
        
        // API FEEDBACK
        public const string feedbackType = "feedback_type";
        /// <summary>
        /// Feedback fields that describe the device: manufacturer, model, platform, OS version and
        /// screen size.
        /// </summary>
        public const string message = "message";
        public const string manufacturer = "manufacturer";
        public const string device = "device";
        public const string platform = "platform";
        public const string version = "version";
        public const string screenWidth = "screenWidth";
        public const string screenHeight = "screenHeight";
        
        // API PARAMETERS
        
        public const string getCountries = "getCountries";
        public const string getLanguages = "getLanguages";
        public const string getAutocompleteList = "getAutocompleteList";
        public const string getProduct = "getProduct";
        public const string getLabels = "getLabels";
        public const string getAutocompleteTree = "getAutocompleteTree";
        /// <summary>
        /// Unlike the other entries in this group, these two values are short label categories:
        /// "app" and "support".
        /// </summary>
        public const string getAppsLabel = "app";
        public const string getSupportLabel = "support";
        public const string translateQRCode = "translateQRCode";
        public const string getHTMLManuals = "getHTMLManuals";
        /// <summary>
        /// A separate action value from getHTMLManuals; both are kept so either can be requested.
        /// </summary>
        public const string getHTMLManuals20 = "getHTMLManuals20";
        public const string loginAction = "login";
        public const string signInAction = "signIn";
        public const string getRoles = "getRoles";
        public const string changeEmail = "changeEmail";
        public const string recoverPassword = "recoverPassword";
        public const string changePassword = "changePassword";
        public const string changeRole = "changeRole";
        public const string getDigitalAcademyList = "getDigitalAcademyList";
        public const string getDigitalAcademyPost = "getDigitalAcademyPost";
        public const string getLastUpdates = "getLastUpdates";
        public const string getCarousel =  "getCarousel";
        public const string getStartingTour = "getStartingTour";
        public const string getUCPreferences = "getUCPreferences";
        public const string getUCList = "getUCList";
        public const string sendFeedback = "sendFeedback";
        public const string log = "log";
        public const string sendFirebaseToken = "sendFirebaseToken";
        
        /// <summary>
        /// Parameter names for a token and the one it replaces.
        /// </summary>
        public const string token = "token";
        public const string oldToken = "oldToken";
    }
}
