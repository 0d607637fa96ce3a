/*
 * Row model for the SQLite "CountryPageLabels" table holding one set of label texts per language.
 * Its text properties are filled from JSON keys _APP_COUNTRY, _APP_LANGUAGE, _APP_SELECT, _APP_GO
 * and _APP_EXIT. Each setter stores the value and then raises PropertyChanged with the lowercase
 * backing-field name, for example "couText". ToString shows the row's numeric key.
 */
using Newtonsoft.Json;
using SQLite;

namespace Dalvato.renrelor.web
{
    [Table("CountryPageLabels")]
    public class CountryPageLabels : System.ComponentModel.INotifyPropertyChanged
    {
        private int id;
        private string couText;
        private string langText;
        private string selectText;
        private string goText;
        private string language;
        private string cancelText;

        /// <summary>
        /// Auto-incremented key that sqlite-net assigns on insert; it stays 0 on a fresh object.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        /// <summary>
        /// Label text for the JSON key _APP_COUNTRY; the column is non-null, so a payload without
        /// this key leaves it null and the insert breaks the constraint.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_COUNTRY")]
        public string CouText
        {
            get
            {
                return couText;
            }
            set
            {
                couText = value;
                OnPropertyChanged("couText");
            }
        }

        /// <summary>
        /// The backing field is langText, the column is named LangText and the JSON key is
        /// _APP_LANGUAGE.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_LANGUAGE")]
        public string LangText
        {
            get
            {
                return langText;
            }
            set
            {
                langText = value;
                OnPropertyChanged("langText");
            }
        }

        [NotNull]
        [JsonProperty(PropertyName = "_APP_SELECT")]
        public string SelectText
        {
            get
            {
                return selectText;
            }
            set
            {
                selectText = value;
                OnPropertyChanged("selectText");
            }
        }

        [NotNull]
        [JsonProperty(PropertyName = "_APP_GO")]
        public string GoText
        {
            get
            {
                return goText;
            }
            set
            {
                goText = value;
                OnPropertyChanged("goText");
            }
        }

        /// <summary>
        /// Language has no JSON key mapping, so it binds only to a JSON property named like it.
        /// Otherwise it stays null and must be set before insert, because the column is non-null.
        /// </summary>
        [NotNull]
        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
                OnPropertyChanged("language");
            }
        }

        /// <summary>
        /// The _APP_EXIT text is the only label column without NotNull, so a payload lacking that
        /// key still stores a row with a null CancelText.
        /// </summary>
        [JsonProperty(PropertyName = "_APP_EXIT")]
        public string CancelText
        {
            get
            {
                return cancelText;
            }
            set
            {
                cancelText = value;
                OnPropertyChanged("cancelText");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null check covers the case with no subscribers, where the event field is null.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            // int.ToString never yields null, so this always returns the key's digits, for example
            // "0" for a row not yet inserted or "7" after the seventh insert.
            return id.ToString() ?? "";
        }
    }
}
