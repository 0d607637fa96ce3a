/*
 * Holds a title and a body for one language as a row of the SQLite table PrivacyLabels, read from
 * the JSON keys "title" and "body". SQLite fills the integer key on insert. Setters raise
 * PropertyChanged with the backing field's name.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("PrivacyLabels")]
    public class PrivacyLabels : INotifyPropertyChanged
    {
        // accessors
        int id;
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

        string privacyText;

        [JsonProperty(PropertyName = "title")]
        public string PrivacyText
        {
            get => privacyText;
            set
            {
                privacyText = value;
                OnPropertyChanged("privacyText");
            }
        }

        string privacyBody;

        [JsonProperty(PropertyName = "body")]

        public string PrivacyBody
        {
            get => privacyBody;
            set
            {
                privacyBody = value;
                OnPropertyChanged("privacyBody");
            }
        }

        string language;

        /// <summary>
        /// The title and body may be NULL, and only Language is required. Language has no JSON key,
        /// so it must be set in code or arrive under a key named Language.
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
        /// Returns the id as text: "0" until the row is inserted.
        /// </summary>
        public override string ToString()
        {
            return id.ToString() ?? "";
        }
    }
}
