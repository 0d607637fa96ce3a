/*
 * Holds the last-update values of the app's sections, one text per section. They are read from
 * JSON keys that match the field names and stored as a LastUpdates row. The values are kept as the
 * strings received, and nothing in this class parses or compares them. No column is NotNull, so a
 * section missing from the response is saved as null.
 */
using SQLite;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    /**
     * Classe model che rappresenta le ultime date di aggiornamento delle varie sezioni della app
     * Url API -> lastupdates
     * **/
    [Table("LastUpdates")]
    public class LastUpdates : INotifyPropertyChanged
    {
        private int id;
        private string products;
        private string product_docs;
        private string digitalacademy;
        private string html_manuals;
        private string support;
        private string carousel;
        private string tour;

        /// <summary>
        /// Generated on insert; because it is the only key, rows with identical section values can
        /// coexist in the table.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get { return id; } set { id = value; OnPropertyChanged("id"); } }
        /// <summary>
        /// Each JsonProperty names its key explicitly, so renaming a property in C# does not change
        /// the JSON key it reads.
        /// </summary>
        [JsonProperty(PropertyName = "products")]
        public string Products { get { return products; } set { products = value; OnPropertyChanged("products"); } }
        [JsonProperty(PropertyName = "product_docs")]
        public string Product_docs { get { return product_docs; } set { product_docs = value; OnPropertyChanged("product_docs"); } }
        [JsonProperty(PropertyName = "digitalacademy")]
        public string Digitalacademy { get { return digitalacademy; } set { digitalacademy = value; OnPropertyChanged("digitalacademy"); } }
        [JsonProperty(PropertyName = "html_manuals")]
        public string Html_manuals { get { return html_manuals; } set { html_manuals = value; OnPropertyChanged("html_manuals"); } }
        [JsonProperty(PropertyName = "support")]
        public string Support { get { return support; } set { support = value; OnPropertyChanged("support"); } }
        [JsonProperty(PropertyName = "carousel")]
        public string Carousel { get { return carousel; } set { carousel = value; OnPropertyChanged("carousel"); } }
        [JsonProperty(PropertyName = "tour")]
        public string Tour { get { return tour; } set { tour = value; OnPropertyChanged("tour"); } }


        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
