/*
 * Stores one language's login and logout texts as a LoginLabels row. Newtonsoft.Json fills each
 * text from the _APP_ key in its JsonProperty attribute, sqlite-net generates Id, and every setter
 * stores its value before raising PropertyChanged. All text columns, Language included, are
 * NotNull, so a response missing any of these keys cannot be inserted as it stands.
 */
using SQLite;
using System.ComponentModel;
using Newtonsoft.Json;


namespace Dalvato.renrelor.web
{
    /**
     * Url api -> {@param lang}/label
     * **/
    [Table("LoginLabels")]
   public class LoginLabels : INotifyPropertyChanged
    {

        private int id;
        private string loginText;
        private string logoutText;
        private string usernameText;
        private string passwordText;
        private string passwordForgText;
        private string newRegText;
        private string wrongUserPassText;
        private string language;

        [PrimaryKey, AutoIncrement]
        public int Id { get { return id; } set { id = value; OnPropertyChanged("id"); } }

        [JsonProperty(PropertyName = "_APP_LOGIN")]
        [NotNull]
        public string LoginText { get { return loginText; } set { loginText = value; OnPropertyChanged("loginText"); } }
        [JsonProperty(PropertyName = "_APP_LOGOUT")]
        [NotNull]
        public string LogoutText { get { return logoutText; } set { logoutText = value; OnPropertyChanged("logoutText"); } }
        [JsonProperty(PropertyName = "_APP_LOGIN_USERNAME")]
        [NotNull]
        public string UsernameText { get { return usernameText; } set { usernameText = value; OnPropertyChanged("usernameText"); } }
        [JsonProperty(PropertyName = "_APP_LOGIN_PASSWORD")]
        [NotNull]
        public string PasswordText { get { return passwordText; } set { passwordText = value; OnPropertyChanged("passwordText"); } }
        [JsonProperty(PropertyName = "_APP_LOGIN_PASSWORDF")]
        [NotNull]
        public string PasswordForgText { get { return passwordForgText; } set { passwordForgText = value; OnPropertyChanged("passwordForgText"); } }
        [JsonProperty(PropertyName = "_APP_LOGIN_NEWREG")]
        [NotNull]
        public string NewRegText { get { return newRegText; } set { newRegText = value; OnPropertyChanged("newRegText"); } }
        /// <summary>
        /// Filled from the _APP_LOGIN_ERROR1 key, whose name differs from the property name.
        /// </summary>
        [JsonProperty(PropertyName = "_APP_LOGIN_ERROR1")]
        [NotNull]
        public string WrongUserPassText { get { return wrongUserPassText; } set { wrongUserPassText = value; OnPropertyChanged("wrongUserPassText"); } }
        /// <summary>
        /// Not mapped to an _APP_ key; it has to be set before insert because of NotNull.
        /// </summary>
        [NotNull]
        public string Language { get { return language; } set { language = value; OnPropertyChanged("language"); } }

        /**
         * property
         * chnaged utilizzato per il databinding
         */
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips the call when no handler is attached, so setting a property on an
        /// object that nothing is bound to costs only the field write.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /**
        * to string
        * **/
        public override string ToString()
        {
            // Prints the generated id, e.g. "7", or "0" if the row has not been inserted yet.
            return id + "";
        }


    }
}
