/*
 * Pairs a part number with a display name as a row of the SQLite table Product, raising
 * PropertyChanged on each assignment.
 */
using SQLite;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace Dalvato.renrelor.web
{
    [Table("Product")]
    public class Product : INotifyPropertyChanged
    {
        // accessors
        string partNumber;
        [PrimaryKey]
        public string PartNumber { 
            get => partNumber;
            set
            {
                partNumber = value;
                OnPropertyChanged("partNumber");
            }
        }

        string name;
        /// <summary>
        /// Name is NOT NULL, so a product without one cannot be inserted.
        /// </summary>
        [NotNull]
        public string Name { 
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

        /// <summary>
        /// ToString and FullName both build "name (partNumber)". Name "Pump" with part "A100" gives
        /// "Pump (A100)", and a null part gives "Pump ()".
        /// </summary>
        public override string ToString()
        {
            return name + " (" + partNumber +")";
        }

        public string FullName { get { return name + " (" + partNumber + ")"; } }
    }
}
