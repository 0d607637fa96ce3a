/*
 * Models one app filter as a Filter row. The database generates Id, while FilterId, Type and Label
 * are texts supplied by the caller that must not be null. Since only Id is the key, FilterId is
 * not unique here, and the same filter may be stored more than once.
 */
using System;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    /**
     * Classe che rappresenta il model per i filtri della app
     * Url API -> {@return lang}/getfilter
     * **/

    [Table("Filter")]
    public class Filter : INotifyPropertyChanged
    {
        private int id;
        private string filterId;
        private string type;
        private string label;

        [PrimaryKey, AutoIncrement]
        public int Id { get { return id; } set { id = value; OnPropertyChanged("id"); } }

        [NotNull]
        public string FilterId { get { return filterId; } set { filterId = value; OnPropertyChanged("filterId"); } }

        [NotNull]
        public string Type { get { return type; } set { type = value; OnPropertyChanged("type"); } }

        [NotNull]
        public string Label { get { return label; } set { label = value; OnPropertyChanged("label"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
