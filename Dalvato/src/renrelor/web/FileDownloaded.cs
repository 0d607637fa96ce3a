/*
 * Records a file that has been downloaded, as a FileDownloaded row. It repeats every column of
 * File and adds Name and Path for the saved copy, both NotNull. Doc_id is the primary key, so each
 * document can appear only once, and inserting a second row with the same Doc_id violates the key.
 * getMBSize turns the byte string into megabytes.
 */
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    /**
     * API LINK -> api/{$DALVATO_PART}/{$LANG}/docs
     */
    [Table("FileDownloaded")]
    public class FileDownloaded : INotifyPropertyChanged
    {
        private string doc_id;
        private string docRef;
        private string release_date;
        private string languages;
        private string size;
        private string link;
        private string name;
        private string path;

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
            // Same conversion as in File.getMBSize: null becomes 0, while non-numeric text or a
            // value too large for an int throws.
            double size = System.Convert.ToInt32(this.size);
            // Example: "5242880" / 1048576 = 5, which ToString prints without decimals, so the
            // result is "5 MB".
            size = System.Math.Round((size / 1048576), 2);
            return size.ToString() + " MB";
        }

        [NotNull]
        public string Link { get { return link; } set { link = value; OnPropertyChanged("link"); } }
        [NotNull]
        public string Name { get { return name; } set { name = value; OnPropertyChanged("name"); } }
        [NotNull]
        public string Path { get { return path; } set { path = value; OnPropertyChanged("path"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
