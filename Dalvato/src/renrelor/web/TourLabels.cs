/*
 * Keeps the captions of a tour screen for one language in the TourLabels table. SkipText and
 * StartText are read from the _APP_SKIP and _APP_START JSON keys. Language has no JSON attribute,
 * and like both captions it is NOT NULL, so it has to be set before insert. Id is
 * auto-incremented, and ToString returns it as text.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("TourLabels")]
    public class TourLabels : INotifyPropertyChanged
    {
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

        private string skipText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_SKIP")]
        public string SkipText
        {
            get { return skipText; }
            set
            {
                skipText = value;
                OnPropertyChanged("skipText");
            }
        }

        private string startText;
        [NotNull]
        [JsonProperty(PropertyName = "_APP_START")]
        public string StartText
        {
            get { return startText; }
            set
            {
                startText = value;
                OnPropertyChanged("startText");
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
                OnPropertyChanged("language");
            }
        }

        /// <summary>
        /// Notifies after each set so a bound view shows the new caption.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return (id.ToString() ?? "");
        }
    }

}
