/*
 * Describes one downloadable document file as a row of the File table, keyed by the Doc_id string
 * that the caller supplies. Size holds a byte count as a string, and getMBSize turns it into
 * megabytes for display. Setters store the value and then notify bindings.
 */
using SQLite;
using System;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    /**
     * API LINK -> api/{$DALVATO_PART}/{$LANG}/docs
     */
    [Table("File")]
    public class File : INotifyPropertyChanged
    {

        private string doc_id;
        private string docRef;
        private string release_date;
        private string languages;
        private string size;
        private string link;

        [PrimaryKey]
        public string Doc_id { get { return doc_id; } set { doc_id = value; OnPropertyChanged("doc_id"); } }

        [NotNull]
        public string DocRef { get { return docRef; } set { docRef = value; OnPropertyChanged("docRef"); } }
        [NotNull]
        public string Release_date { get { return release_date; } set { release_date = value; OnPropertyChanged("release_date"); } }
        [NotNull]
        public string Languages { get { return languages; } set { languages = value; OnPropertyChanged("languages"); } }
        [NotNull]
        public string Size { get { return size; } set { size = value; OnPropertyChanged("size"); } }

        /**
         * Converte il size in mb e restituisce la stringa che lo contiene
         * **/
        public string getMBSize()
        {
            // Parses the byte count as an int: null gives 0, non-numeric text throws
            // FormatException, and a value above int.MaxValue throws OverflowException.
            double size = Convert.ToInt32(this.size);
            // Divides by 1048576 (1024 × 1024) and rounds to two decimals, e.g. "1572864" gives
            // 1.5 and returns "1.5 MB"; the number is formatted with the current culture.
            size = Math.Round((size / 1048576), 2);
            return size.ToString() + " MB";
        }

        [NotNull]
        public string Link { get { return link; } set { link = value; OnPropertyChanged("link"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
