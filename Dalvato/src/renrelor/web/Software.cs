/*
 * Defines two sqlite-net tables whose rows are used as UCElement items. Software is keyed by its
 * SoftwareID text, and SoftwareRelease has one row per release with an auto-incremented key. A
 * release stores its software's identifier in SoftwareId as plain text with no declared foreign
 * key, so the database does not enforce the link. SoftwareRelease also derives a megabyte label
 * from its byte-count Size. No column in either class is NOT NULL, so any property may be stored
 * as null, and every setter raises PropertyChanged.
 */
using Dalvato.View.uc;
using SQLite;
using System;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("Software")]
    public class Software : INotifyPropertyChanged, UCElement
    {
        /// <summary>
        /// Primary key: inserting a second Software with the same SoftwareID fails on the key.
        /// </summary>
        private string softwareID;
        [PrimaryKey]
        public string SoftwareID
        {
            get { return softwareID; }
            set
            {
                softwareID = value;
                OnPropertyChanged("softwareID");
            }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("title");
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
    }

    [Table("SoftwareRelease")]
    public class SoftwareRelease : INotifyPropertyChanged, UCElement
    {
        /// <summary>
        /// Filled by sqlite-net on insert; 0 until then.
        /// </summary>
        private int id;
        [PrimaryKey, AutoIncrement]
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        /// <summary>
        /// Plain text with no foreign-key constraint, so the table accepts any value here,
        /// including null.
        /// </summary>
        private string softwareId;
        public string SoftwareId
        {
            get { return softwareId; }
            set
            {
                softwareId = value;
                OnPropertyChanged("softwareId");
            }
        }

        private string release_date;
        public string Release_date
        {
            get { return release_date; }
            set
            {
                release_date = value;
                OnPropertyChanged("release_date");
            }
        }

        private string release;
        public string Release
        {
            get { return release; }
            set
            {
                release = value;
                OnPropertyChanged("release");
            }
        }

        private string size;
        public string Size
        {
            get { return size; }
            set
            {
                size = value;
                OnPropertyChanged("size");
            }
        }

        /// <summary>
        /// Computed on every read through getMBSize from the current Size; no backing field of its
        /// own.
        /// </summary>
        public string Formatted_Size
        {
            get { return getMBSize(); }
        }
        /// <summary>
        /// Same conversion as the other size helpers: "2097152" is 2 MB and yields "2 MB", and a
        /// null Size yields "0 MB". Non-numeric text throws FormatException, which also reaches any
        /// caller reading Formatted_Size.
        /// </summary>
        public String getMBSize()
        {
            Double fileSize = Convert.ToInt32(this.size);
            fileSize = Math.Round(fileSize / 1048576, 2);
            return fileSize.ToString() + " MB";
        }

        
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
