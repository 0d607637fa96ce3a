/*
 * Holds the app's colour hex strings and margin sizes in Xamarin.Forms device-independent units.
 * The role names at the end, such as MAIN_COLOR and TEXT_COLOR, alias palette entries, so a role
 * can be re-pointed in one place.
 */
namespace Dalvato.env
{
    public class AppStyle
    {
        public const string GREY  = "#555";
        public const string ORANGE_DALVATO = "#ef6c0e";
        public const string WHITE = "#ffffff";
        public const string LIGHT_GREY = "#eeeeee";
        public const string LINE_GREY = "#dddddd";
        public const string RED = "e6331b";
        public const double MARGIN_BIG = 32d;
        public const double MARGIN_MEDIUM = 24d;
        public const double MARGIN_SMALL = 16d;
        public const double MARGIN_MINIMAL = 4d;
        public const string MAIN_COLOR = ORANGE_DALVATO;
        public const string TEXT_COLOR = GREY;
        public const string BUTTON_TEXT_COLOR = WHITE;
        public const string LIST_BACKGROUND_COLOR = LIGHT_GREY;
    }
}
