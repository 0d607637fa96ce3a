/*
 * Stores a role as a row of the SQLite table Role. The row is keyed by a string Id that JSON
 * supplies under "id", and Name is required. Setters pass nameof of the backing field, "id" or
 * "name", to OnPropertyChanged. That method is internal, so other types in the assembly can raise
 * the event too.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("Role")]
    public class Role : INotifyPropertyChanged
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

        // methods
        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
