/*
 * Stores one localized support entry in the SuppLabels table, keyed by a caller-supplied string Id
 * rather than a generated number. Newtonsoft.Json fills Label, Body and CouText from the label,
 * body and _APP_COUNTRY keys. Id and Language have no JsonProperty and are bound only by property
 * name. Setters raise PropertyChanged under each property's own name.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("SuppLabels")]
    public class SuppLabels : INotifyPropertyChanged
    {
        /// <summary>
        /// A string primary key is not generated, so it must be assigned before insert, and reusing
        /// a value collides with the existing row.
        /// </summary>
        private string id;
        [PrimaryKey]
        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }
        private string label;
        [NotNull]
        [JsonProperty(PropertyName = "label")]
        public string Label
        {
            get { return label; }
            set
            {
                label = value;
                OnPropertyChanged("Label");
            }
        }

        private string body;
        [NotNull]
        [JsonProperty(PropertyName = "body")]
        public string Body
        {
            get { return body; }
            set
            {
                body = value;
                OnPropertyChanged("Body");
            }
        }

        private string couText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_COUNTRY")]
        public string CouText
        {
            get { return couText; }
            set
            {
                couText = value;
                OnPropertyChanged("CouText");
            }
        }

        private string language;
        [NotNull]
        public string Language
        {
            get { return language; }
            set
            {
                language = value;
                OnPropertyChanged("Language");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the raw Id, so an entry with no Id gives null rather than an empty string.
        /// </summary>
        public override string ToString()
        {
            return (id);
        }
    }

}
