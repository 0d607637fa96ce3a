/*
 * Keeps a part number and a name as a row of the SQLite table ProductDetails, with the part number
 * as primary key and the name required. No JSON names are declared. Setters raise PropertyChanged
 * with the field name. ToString returns only the part number, unlike Product's combined form.
 */
using SQLite;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace Dalvato.renrelor.web
{
    [Table("ProductDetails")]
    public class ProductDetails : INotifyPropertyChanged
    {
        // accessors
        string partNumber;
        [PrimaryKey]
        public string PartNumber
        {
            get => partNumber;
            set
            {
                partNumber = value;
                OnPropertyChanged("partNumber");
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
                OnPropertyChanged("name");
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
