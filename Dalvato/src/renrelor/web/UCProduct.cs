/*
 * Maps one product to the UCProduct table, keyed by its PartNumber, and exposes it as a UCElement.
 * Name is NOT NULL, while Image and BadgeUrl may be null. ToString and FullName build the same
 * display text from name and part number, so a list bound to either shows the same label.
 */
using Dalvato.View.uc;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("UCProduct")]
    public class UCProduct : INotifyPropertyChanged, UCElement
    {
        private string partNumber;
        [PrimaryKey]
        public string PartNumber
        {
            get { return partNumber; }
            set
            {
                partNumber = value;
                OnPropertyChanged("partNumber");
            }
        }

        private string name;
        [NotNull]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("name");
            }
        }

        private string image;
        public string Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("image");
            }
        }

        private string badgeUrl;
        public string BadgeUrl
        {
            get { return badgeUrl; }
            set
            {
                badgeUrl = value;
                OnPropertyChanged("badgeUrl");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Concatenates as "name (partNumber)", so Name "Valve" with PartNumber "V-20" gives "Valve
        /// (V-20)". A null part renders as empty, as in "Valve ()".
        /// </summary>
        public override string ToString()
        {
            return (this.name + " (" + this.partNumber + ")");
        }
        public string FullName
        {
            get
            {
                return (this.name + " (" + this.partNumber + ")");
            }
        }
    }

}
