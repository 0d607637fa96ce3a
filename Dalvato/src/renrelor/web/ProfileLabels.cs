/*
 * Holds one row of text values as a row of the SQLite table ProfileLabels. Every text reads an
 * _APP_PROFILE_ JSON key, except UcPrefsText, which reads _APP_UCPREFERENCES. SQLite assigns the
 * integer key on insert. Setters raise PropertyChanged with the backing field's name on each
 * assignment, even when the value is unchanged.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("ProfileLabels")]
    public class ProfileLabels : INotifyPropertyChanged
    {
        // accessors
        int id;
        /// <summary>
        /// Id is 0 until SQLite assigns it on insert, and no JSON key supplies it.
        /// </summary>
        [AutoIncrement, PrimaryKey]
        public int Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        string fnameText;

        /// <summary>
        /// Every text column up to RolesReqText is NOT NULL, thirteen in all. A payload missing any
        /// of their keys produces an object that fails on insert.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_FNAME")]
        public string FnameText
        {
            get => fnameText;
            set
            {
                fnameText = value;
                OnPropertyChanged("fnameText");
            }
        }

        string lnameText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_LNAME")]

        public string LnameText
        {
            get => lnameText;
            set
            {
                lnameText = value;
                OnPropertyChanged("lnameText");
            }
        }

        string chooseRolesText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_CHOOSEROLES")]

        public string ChooseRolesText
        {
            get => chooseRolesText;
            set
            {
                chooseRolesText = value;
                OnPropertyChanged("chooseRolesText");
            }
        }

        string waitingText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_WAITING")]

        public string WaitingText
        {
            get => waitingText;
            set
            {
                waitingText = value;
                OnPropertyChanged("waitingText");
            }
        }


        string editText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_EDIT")]

        public string EditText
        {
            get => editText;
            set
            {
                editText = value;
                OnPropertyChanged("editText");
            }
        }

        string mailChangeText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_MAILCHANGE")]

        public string MailChangeText
        {
            get => mailChangeText;
            set
            {
                mailChangeText = value;
                OnPropertyChanged("mailChangeText");
            }
        }

        string mailChangeNewText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_MAILCHANGENEW")]

        public string MailChangeNewText
        {
            get => mailChangeNewText;
            set
            {
                mailChangeNewText = value;
                OnPropertyChanged("mailChangeNewText");
            }
        }

        string pswChangeText;

        /// <summary>
        /// The four Psw texts share the _APP_PROFILE_PSWCHANGE key stem. Three add the suffixes
        /// OLD, NEW and CONF, which the property names keep as Old, New and Conf.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_PSWCHANGE")]

        public string PswChangeText
        {
            get => pswChangeText;
            set
            {
                pswChangeText = value;
                OnPropertyChanged("pswChangeText");
            }
        }

        string pswChangeOldText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_PSWCHANGEOLD")]

        public string PswChangeOldText
        {
            get => pswChangeOldText;
            set
            {
                pswChangeOldText = value;
                OnPropertyChanged("pswChangeOldText");
            }
        }

        string pswChangeNewText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_PSWCHANGENEW")]

        public string PswChangeNewText
        {
            get => pswChangeNewText;
            set
            {
                pswChangeNewText = value;
                OnPropertyChanged("pswChangeNewText");
            }
        }

        string pswChangeConfText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_PSWCHANGECONF")]

        public string PswChangeConfText
        {
            get => pswChangeConfText;
            set
            {
                pswChangeConfText = value;
                OnPropertyChanged("pswChangeConfText");
            }
        }

        string rolesText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_ROLES")]

        public string RolesText
        {
            get => rolesText;
            set
            {
                rolesText = value;
                OnPropertyChanged("rolesText");
            }
        }

        string rolesReqText;

        /// <summary>
        /// This key is the only one here with an underscore before its last word. A payload
        /// spelling it _APP_PROFILE_ROLESREQUEST would leave RolesReqText null and the row
        /// uninsertable.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE_ROLES_REQUEST")]

        public string RolesReqText
        {
            get => rolesReqText;
            set
            {
                rolesReqText = value;
                OnPropertyChanged("rolesReqText");
            }
        }

        string ucPrefsText;

        /// <summary>
        /// UcPrefsText is the one nullable text, and it sits outside the _APP_PROFILE_ prefix.
        /// </summary>
        [JsonProperty(PropertyName = "_APP_UCPREFERENCES")]

        public string UcPrefsText
        {
            get => ucPrefsText;
            set
            {
                ucPrefsText = value;
                OnPropertyChanged("ucPrefsText");
            }
        }

        string language;
        /// <summary>
        /// Language is NOT NULL with no JSON key, so it must be set in code before insert unless
        /// the payload has a key named Language.
        /// </summary>
        [NotNull]
        public string Language
        {
            get => language;
            set
            {
                language = value;
                OnPropertyChanged("language");
            }
        }

        // methods
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter goes through this method. The null-conditional call skips raising the event
        /// when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the id as text: "0" before insert.
        /// </summary>
        public override string ToString()
        {
            return id.ToString() ?? "";
        }
    }
}
