/*
 * Maps one row of the SchemeVersion table for sqlite-net and raises PropertyChanged from each
 * setter so bound views refresh. Every property holds text. Size carries a byte count as a string,
 * which getMBSize turns into a megabyte label. Orig_name is the primary key, so storing two
 * records with the same value collides on that key, and all the other columns are declared NOT
 * NULL.
 */
using SQLite;
using System;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("SchemeVersion")]
    public class SchemeVersion : INotifyPropertyChanged
    {
        private string orig_name;
        [PrimaryKey]
        public string Orig_name
        {
            get { return orig_name; }
            set
            {
                orig_name = value;
                OnPropertyChanged("orig_name");
            }
        }
        private string schemeRef;
        [NotNull]
        public string SchemeRef
        {
            get { return schemeRef; }
            set
            {
                schemeRef = value;
                OnPropertyChanged("schemeRef");
            }
        }
        private string created;
        [NotNull]
        public string Created
        {
            get { return created; }
            set
            {
                created = value;
                OnPropertyChanged("created");
            }
        }
        private string extension;
        [NotNull]
        public string Extension
        {
            get { return extension; }
            set
            {
                extension = value;
                OnPropertyChanged("extension");
            }
        }
        private string size;
        [NotNull]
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
        /// Parses size as a 32-bit int, divides by 1048576 bytes per MB and rounds to two places,
        /// so "1572864" gives 1.5 and returns "1.5 MB". A null size converts to 0 and gives "0 MB".
        /// Text that is not an integer throws FormatException, and values above Int32.MaxValue
        /// throw OverflowException. The decimal separator follows the current culture.
        /// </summary>
        public string getMBSize()
        {
            Double fileSize = Convert.ToInt32(this.size);
            fileSize = Math.Round(fileSize / 1048576, 2);
            return fileSize.ToString() + " MB";
        }

        private string url;
        [NotNull]
        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                OnPropertyChanged("url");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
