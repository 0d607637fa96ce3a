/*
 * Holds the support page's texts for one language as a row of the SupportPageLabels table: a label
 * and a body for each of two sections, Tech and Comm. None of the properties has a JsonProperty
 * attribute, so Newtonsoft.Json would match them only by property name. All five text columns are
 * NOT NULL, so each must be set before the row is inserted. The integer Id is generated on insert.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("SupportPageLabels")]
    public class SupportPageLabels : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned by sqlite-net on insert; reads 0 before the row is stored.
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

        private string labelTech;
        [NotNull]
        public string LabelTech
        {
            get { return labelTech; }
            set
            {
                labelTech = value;
                OnPropertyChanged("labelTech");
            }
        }

        private string labelComm;
        [NotNull]
        public string LabelComm
        {
            get { return labelComm; }
            set
            {
                labelComm = value;
                OnPropertyChanged("labelComm");
            }
        }

        private string bodyTech;
        [NotNull]
        public string BodyTech
        {
            get { return bodyTech; }
            set
            {
                bodyTech = value;
                OnPropertyChanged("bodyTech");
            }
        }

        private string bodyComm;
        [NotNull]
        public string BodyComm
        {
            get { return bodyComm; }
            set
            {
                bodyComm = value;
                OnPropertyChanged("bodyComm");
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

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the generated key as text, "0" before the row is stored.
        /// </summary>
        public override string ToString()
        {
            return (id.ToString() ?? "");
        }
    }

}
