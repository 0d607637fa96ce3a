/*
 * Represents one feature and value pair of a product as a FeatureDetails row. The JSON keys
 * partnumber, feature and value fill PartNumber, Feature and Val, and the database assigns Id on
 * insert. Val is the only text column that may be null.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    /**
     * Rappresenta un elemento delle caratteristiche del prodotto
     * **/
    [Table("FeatureDetails")]
    public class FeatureDetails : INotifyPropertyChanged
    {
        private int id;
        private string partNumber;
        private string feature;
        private string val;
        /// <summary>
        /// Id has no JsonProperty and stays 0 until sqlite-net inserts the row and assigns it.
        /// </summary>
        [PrimaryKey,AutoIncrement]
        public int Id { get { return id; } set { id = value ; OnPropertyChanged("id"); } }
         [JsonProperty(PropertyName = "partnumber")]
        [NotNull]        
        public string PartNumber { get { return partNumber; } set { partNumber = value; OnPropertyChanged("partNumber"); } }

        [JsonProperty(PropertyName = "feature")]
        [NotNull]
        public string Feature { get { return feature; } set { feature = value; OnPropertyChanged("feature"); } }

        [JsonProperty(PropertyName ="value")]   
        public string Val { get { return val; } set { val = value; OnPropertyChanged("val"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
