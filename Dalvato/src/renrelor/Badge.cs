/*
 * Row model for the SQLite "Badges" table. Each setter stores the value and then raises
 * PropertyChanged with the property's own name, so bound views refresh. Image, Link and PartNumber
 * are non-null columns.
 */
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor
{
    [Table("Badges")]
    public class Badge : INotifyPropertyChanged
    {
        private int id;
        private string image;
        private string link;
        private string partNumber;

        /// <summary>
        /// Auto-incremented primary key; sqlite-net fills it in on insert, so a new Badge starts at
        /// 0 until it is saved.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        [NotNull]
        public string Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        [NotNull]
        public string Link
        {
            get
            {
                return link;
            }
            set
            {
                link = value;
                OnPropertyChanged("Link");
            }
        }

        [NotNull]
        public string PartNumber
        {
            get
            {
                return partNumber;
            }
            set
            {
                partNumber = value;
                OnPropertyChanged("PartNumber");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The event field is null while nothing is subscribed, which is why it is checked
            // before the call.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
