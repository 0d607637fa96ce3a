/*
 * Row model for the SQLite "Country" table that is also filled from JSON through Newtonsoft. Name
 * is the primary key and is read from the JSON key "country". Code, Language and Area are non-null
 * columns that bind to JSON keys matching their property names. Each setter stores the value and
 * then raises PropertyChanged with the lowercase field name.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("Country")]
    public class Country : INotifyPropertyChanged
    {
        private string name;
        private string code;
        private string language;
        private string area;

        /// <summary>
        /// The primary key has no auto-increment, so the name itself identifies the row, and a
        /// second row with the same name breaks the key's uniqueness.
        /// </summary>
        [PrimaryKey]
        [JsonProperty(PropertyName = "country")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("name");
            }
        }

        [NotNull]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
                OnPropertyChanged("code");
            }
        }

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

        [NotNull]
        public string Area
        {
            get
            {
                return area;
            }
            set
            {
                area = value;
                OnPropertyChanged("area");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only raised when a handler is attached, since the event field is null otherwise.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }


}
