using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    /// <summary>
    /// A role of the logged-in user with its Status: "active", "not_active" or "request".
    /// </summary>
    [Table("UserRole")]
    public class UserRole : INotifyPropertyChanged
    {
        // accessors
        string id;
        [PrimaryKey]
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged(nameof(id));
            }
        }

        string name;
        [NotNull]
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(name));
            }
        }

        string status;
        public string Status
        {
            get => status;
            set
            {
                status = value;
                OnPropertyChanged(nameof(status));
            }
        }

        // methods
        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
