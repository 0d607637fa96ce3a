/*
 * Holds five captions for the _APP_UC_NODOCS, _APP_UC_NOSW, _APP_UC_NODA, _APP_UC_NOIH and
 * _APP_UC_NOPROD JSON keys, plus their language, as one row of the UCLabels table. Newtonsoft.Json
 * matches each key to its property through JsonProperty. A key absent from the JSON leaves the
 * property null, and because every text column is NOT NULL, sqlite-net then rejects the insert. Id
 * is generated on insert.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("UCLabels")]
    public class UCLabels : INotifyPropertyChanged
    {
        /// <summary>
        /// Written by sqlite-net when the row is inserted; 0 before that.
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

        private string noDocsText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_UC_NODOCS")]
        public string NoDocsText
        {
            get { return noDocsText; }
            set
            {
                noDocsText = value;
                OnPropertyChanged("noDocsText");
            }
        }

        private string noSwText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_UC_NOSW")]
        public string NoSwText
        {
            get { return noSwText; }
            set
            {
                noSwText = value;
                OnPropertyChanged("noSwText");
            }
        }

        private string noDaText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_UC_NODA")]
        public string NoDaText
        {
            get { return noDaText; }
            set
            {
                noDaText = value;
                OnPropertyChanged("noDaText");
            }
        }

        private string noIhText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_UC_NOIH")]
        public string NoIhText
        {
            get { return noIhText; }
            set
            {
                noIhText = value;
                OnPropertyChanged("noIhText");
            }
        }
        private string noProdText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_UC_NOPROD")]
        public string NoProdText
        {
            get { return noProdText; }
            set
            {
                noProdText = value;
                OnPropertyChanged("noProdText");
            }
        }

        /// <summary>
        /// Not bound from JSON by attribute, so set it before insert to satisfy NOT NULL.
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

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gives the key as text, e.g. "3".
        /// </summary>
        public override string ToString()
        {
            return (id.ToString() ?? "");
        }
    }

}
