/*
 * Holds one row of text values read from _APP_PASSWREC JSON keys as a row of the SQLite table
 * RecPassLabels, with an auto-incremented integer key. Every text except ErrorText is NOT NULL,
 * and so is Language. Setters raise PropertyChanged with the backing field's name.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("RecPassLabels")]
    public class RecPassLabels : INotifyPropertyChanged
    {
        // accessors
        int id;
        /// <summary>
        /// Id stays 0 until SQLite assigns it on insert.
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


        string passRecText;

        /// <summary>
        /// PassRecText reads the bare _APP_PASSWREC key. The other texts read that key with a
        /// suffix such as _TITLE, _SUCCESS, _SEND or _ERROR.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_PASSWREC")]
        public string PassRecText
        {
            get => passRecText;
            set
            {
                passRecText = value;
                OnPropertyChanged("passRecText");
            }
        }

        string titleText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PASSWREC_TITLE")]
        public string TitleText
        {
            get => titleText;
            set
            {
                titleText = value;
                OnPropertyChanged("titleText");
            }
        }

        string succText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PASSWREC_SUCCESS")]

        public string SuccText
        {
            get => succText;
            set
            {
                succText = value;
                OnPropertyChanged("succText");
            }
        }
        string sendText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PASSWREC_SEND")]

        public string SendText
        {
            get => sendText;
            set
            {
                sendText = value;
                OnPropertyChanged("sendText");
            }
        }

        string errorText;

        /// <summary>
        /// ErrorText may be NULL, so a payload without _APP_PASSWREC_ERROR still yields an
        /// insertable row.
        /// </summary>
        [JsonProperty(PropertyName = "_APP_PASSWREC_ERROR")]

        public string ErrorText
        {
            get => errorText;
            set
            {
                errorText = value;
                OnPropertyChanged("errorText");
            }
        }


        string language;
        /// <summary>
        /// Language has no JSON key, so it must be set in code before insert unless the payload has
        /// a key named Language.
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

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the id as text; an unsaved instance gives "0".
        /// </summary>
        public override string ToString()
        {
            return id.ToString() ?? "";
        }
    }
}
