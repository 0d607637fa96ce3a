/*
 * Holds the description of a hub item in one language as an IHubLocalizeInfo row, keyed by an Id
 * string that the caller supplies. The JSON key descrizione fills Desc, which may be null. HubId
 * is a plain int column with no declared relation to another table.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using SQLite;

namespace Dalvato.renrelor.web
{
    /**
     * classe model per il localize info del
     * IHub
     * **/
    [Table("IHubLocalizeInfo")]
    public class IHubLocalizeInfo : INotifyPropertyChanged
    {
        private string id;
        private int hubId;
        private string lang;
        private string desc;


        [PrimaryKey]
        public string Id { get { return id; } set { id = value; OnPropertyChanged("id"); } }
        [NotNull]
        public int HubId { get { return hubId; } set { hubId = value; OnPropertyChanged("hubId"); } }
        [NotNull]
        public string Lang { get { return lang; } set { lang = value; OnPropertyChanged("lang"); } }
        [JsonProperty(PropertyName = "descrizione")]
        public string Desc { get { return desc; } set { desc = value; OnPropertyChanged("desc"); } }

       

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
