/*
 * Holds the localized captions of a sign-in form as one row of the SignInLabels table.
 * Newtonsoft.Json fills each caption from the _APP_SIGNIN_* key named in its JsonProperty
 * attribute. sqlite-net stores the object with an auto-incremented integer key and NOT NULL on
 * every text column. Language has no JsonProperty attribute, so it binds only from a JSON key
 * matching the property name; if it is left null, inserting the row fails the NOT NULL constraint.
 * Each setter stores the value and then raises PropertyChanged.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("SignInLabels")]
    public class SignInLabels : INotifyPropertyChanged
    {
        /// <summary>
        /// sqlite-net writes the generated key back here when the row is inserted, so an object
        /// that has not been stored holds 0.
        /// </summary>
        private int id;
        [PrimaryKey, AutoIncrement]
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        /// <summary>
        /// Each caption below follows the same pattern: the JsonProperty name is the key in the
        /// incoming label set and the backing field holds the value. Because of NotNull, a key
        /// missing from the JSON leaves null and makes the insert fail.
        /// </summary>
        private string fnameText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_FNAME")]
        public string FnameText
        {
            get { return fnameText; }
            set
            {
                fnameText = value;
                OnPropertyChanged("fnameText");
            }
        }

        private string lnameText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_LNAME")]
        public string LnameText
        {
            get { return lnameText; }
            set
            {
                lnameText = value;
                OnPropertyChanged("lnameText");
            }
        }

        private string emailText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_EMAIL")]
        public string EmailText
        {
            get { return emailText; }
            set
            {
                emailText = value;
                OnPropertyChanged("emailText");
            }
        }

        private string companyText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_COMPANY")]
        public string CompanyText
        {
            get { return companyText; }
            set
            {
                companyText = value;
                OnPropertyChanged("companyText");
            }
        }


        private string userTypeText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_USERTYPE")]
        public string UserTypeText
        {
            get { return userTypeText; }
            set
            {
                userTypeText = value;
                OnPropertyChanged("userTypeText");
            }
        }
        private string passwordText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_PASSWORD")]
        public string PasswordText
        {
            get { return passwordText; }
            set
            {
                passwordText = value;
                OnPropertyChanged("passwordText");
            }
        }

        /// <summary>
        /// Read from _APP_SIGNIN_PASSWORDC, a different key from _APP_SIGNIN_PASSWORD above, so the
        /// two captions are stored and shown independently.
        /// </summary>
        private string passwordcText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_PASSWORDC")]
        public string PasswordcText
        {
            get { return passwordcText; }
            set
            {
                passwordcText = value;
                OnPropertyChanged("passwordcText");
            }
        }

        private string signInText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_SIGNIN")]
        public string SignInText
        {
            get { return signInText; }
            set
            {
                signInText = value;
                OnPropertyChanged("signInText");
            }
        }

        private string privacyCheckText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_PRIVACYCHECK")]
        public string PrivacyCheckText
        {
            get { return privacyCheckText; }
            set
            {
                privacyCheckText = value;
                OnPropertyChanged("privacyCheckText");
            }
        }

        private string newsLetterText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_NEWSLETTER")]
        public string NewsLetterText
        {
            get { return newsLetterText; }
            set
            {
                newsLetterText = value;
                OnPropertyChanged("newsLetterText");
            }
        }

        private string mandatoryText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_MANDATORY")]
        public string MandatoryText
        {
            get { return mandatoryText; }
            set
            {
                mandatoryText = value;
                OnPropertyChanged("mandatoryText");
            }
        }

        /// <summary>
        /// The property name differs from its key: this caption comes from _APP_SIGNIN_PASSWORDERR1
        /// and the next one from _APP_SIGNIN_PASSWORDERR2. Renaming either property keeps the
        /// mapping, but changing the key string breaks it.
        /// </summary>
        private string passwordMinCharText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_PASSWORDERR1")]
        public string PasswordMinCharText
        {
            get { return passwordMinCharText; }
            set
            {
                passwordMinCharText = value;
                OnPropertyChanged("passwordMinCharText");
            }
        }

        private string passwordMatchErrText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_PASSWORDERR2")]
        public string PasswordMatchErrText
        {
            get { return passwordMatchErrText; }
            set
            {
                passwordMatchErrText = value;
                OnPropertyChanged("passwordMatchErrText");
            }
        }

        private string privacyPolicyText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_PRIVACYPOLICY")]
        public string PrivacyPolicyText
        {
            get { return privacyPolicyText; }
            set
            {
                privacyPolicyText = value;
                OnPropertyChanged("privacyPolicyText");
            }
        }

        /// <summary>
        /// Msg1 and Msg2 are two separate captions with their own keys, and nothing here joins
        /// them.
        /// </summary>
        private string privacyPolicyMsg1Text;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_PRIVACYPOLICYMSG1")]
        public string PrivacyPolicyMsg1Text
        {
            get { return privacyPolicyMsg1Text; }
            set
            {
                privacyPolicyMsg1Text = value;
                OnPropertyChanged("privacyPolicyMsg1Text");
            }
        }

        private string privacyPolicyMsg2Text;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SIGNIN_PRIVACYPOLICYMSG2")]
        public string PrivacyPolicyMsg2Text
        {
            get { return privacyPolicyMsg2Text; }
            set
            {
                privacyPolicyMsg2Text = value;
                OnPropertyChanged("privacyPolicyMsg2Text");
            }
        }

        /// <summary>
        /// Not filled by a mapped JSON key, so it has to be assigned before insert to satisfy NOT
        /// NULL.
        /// </summary>
        private string language;
        [NotNull]
        public string Language
        {
            get { return language; }
            set
            {
                language = value;
                OnPropertyChanged("language");
            }
        }

        /// <summary>
        /// Raised after every assignment, including one that stores an unchanged value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the key as text, e.g. "7". An unsaved object gives "0".
        /// </summary>
        public override string ToString()
        {
            return (id.ToString() ?? "");
        }
    }

}
