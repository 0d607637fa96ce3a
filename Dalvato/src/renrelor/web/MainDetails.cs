/*
 * Holds one product's descriptive record, mapped both to the SQLite table MainDetails and to
 * lower-case JSON keys, so one deserialized instance can be stored without conversion. Each setter
 * stores the value and then raises PropertyChanged with the backing field's name, whether or not
 * the value changed. ToString yields the part number.
 */
using SQLite;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace Dalvato.renrelor.web
{
    [Table("MainDetails")]
    public class MainDetails : INotifyPropertyChanged
    {
        // accessors
        string partNumber;
        /// <summary>
        /// PartNumber is the primary key, so a second insert with the same part number violates the
        /// key.
        /// </summary>
        [PrimaryKey]
        [JsonProperty(PropertyName = "partnumber")]
        public string PartNumber
        {
            get => partNumber;
            set
            {
                partNumber = value;
                OnPropertyChanged("partNumber");
            }
        }

        string product_name;

        /// <summary>
        /// No column other than the key is NOT NULL, so a payload missing product_name, slug, body
        /// or image still inserts.
        /// </summary>
        [JsonProperty(PropertyName = "product_name")]

        public string Product_name
        {
            get => product_name;
            set
            {
                product_name = value;
                OnPropertyChanged("product_name");
            }
        }

        string slug;

        [JsonProperty(PropertyName = "slug")]

        public string Slug
        {
            get => slug;
            set
            {
                slug = value;
                OnPropertyChanged("slug");
            }
        }

        string body;

        [JsonProperty(PropertyName = "body")]

        public string Body
        {
            get => body;
            set
            {
                body = value;
                OnPropertyChanged("body");
            }
        }

        string imageUrl;

        /// <summary>
        /// The JSON key "image" fills ImageUrl, and the text is kept as received.
        /// </summary>
        [JsonProperty(PropertyName = "image")]

        public string ImageUrl
        {
            get => imageUrl;
            set
            {
                imageUrl = value;
                OnPropertyChanged("imageUrl");
            }
        }

        // methods
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return partNumber;
        }

    }


}
