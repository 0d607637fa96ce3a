/*
 * Checks email text against a fixed pattern, and sends a content-view log request. The request
 * carries the country, language and user id saved in the application properties, falling back to
 * GB, en and an empty id when a key is missing.
 */
using Dalvato.renrelor.web;
using System.Text.RegularExpressions;
using Dalvato.request;
using Xamarin.Forms;

namespace Dalvato.Preferences {
	public class Helper {
        private const string EMAIL_REGEX = @"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$";

        public static bool IsValidEmail(string email) {
            return Regex.IsMatch(email, EMAIL_REGEX);
        }

        public static void LogContent(string elementType, string elementId) {
            Country AppCountry = new Country (){ Code = "GB", Language = "en" };
            if(Application.Current.Properties.ContainsKey(Pref.COUNTRY)) {
                // The "as string" cast yields null if the stored value is not a string, replacing
                // the GB default.
                AppCountry.Code = Application.Current.Properties["country"] as string;
            }
            if(Application.Current.Properties.ContainsKey(Pref.LANGUAGE)) {
                AppCountry.Language = Application.Current.Properties["language"] as string;
            }
            string idUser = "";
            if(Application.Current.Properties.ContainsKey(Pref.USER_ID)) {
                idUser = Application.Current.Properties["user_id"] as string;
            }
            Request.LogContentPageRequest(idUser, AppCountry, elementType, elementId);
        }
	}
}
