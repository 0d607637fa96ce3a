/*
 * Maps one downloadable file to the UCFile table and reads it from JSON with Newtonsoft.Json. The
 * JSON key "id" fills Doc_id, the primary key, while the JSON key "doc_id" fills DocRef. The
 * property named Doc_id therefore does not take the JSON field of the same name. Size holds a byte
 * count as text and getMBSize turns it into a megabyte label; Link may be null.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("UCFile")]
    public class UCFile : INotifyPropertyChanged
    {
        private string doc_id;
        [PrimaryKey]
        [JsonProperty(PropertyName = "id")]
        public string Doc_id
        {
            get { return doc_id; }
            set
            {
                doc_id = value;
                OnPropertyChanged("doc_id");
            }
        }

        private string docRef;
        [NotNull]
        [JsonProperty(PropertyName = "doc_id")]
        public string DocRef
        {
            get { return docRef; }
            set
            {
                docRef = value;
                OnPropertyChanged("docRef");
            }
        }

        private string release_date;
        [NotNull]
        public string Release_date
        {
            get { return release_date; }
            set
            {
                release_date = value;
                OnPropertyChanged("release_date");
            }
        }

        /// <summary>
        /// A single text column, so several languages are kept together in whatever form the caller
        /// writes.
        /// </summary>
        private string languages;
        [NotNull]
        public string Languages
        {
            get { return languages; }
            set
            {
                languages = value;
                OnPropertyChanged("languages");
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
        /// Converts Size to an int and divides by 1048576, so "524288" gives 0.5 and returns "0.5
        /// MB". Null gives "0 MB". Non-numeric text throws FormatException, and sizes of 2 GiB or
        /// more throw OverflowException.
        /// </summary>
        public string getMBSize()
        {
            Double fileSize = Convert.ToInt32(this.size);
            fileSize = Math.Round(fileSize / 1048576, 2);
            return fileSize.ToString() + " MB";
        }

        private string link;
        public string Link
        {
            get { return link; }
            set
            {
                link = value;
                OnPropertyChanged("link");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
