/*
 * Stores one language's set of download-screen texts. Newtonsoft.Json fills each text property
 * from the _APP_ key named in its JsonProperty attribute, and sqlite-net saves the object as a row
 * of DownloadPageLabels with a generated Id. Most text columns are NotNull, so a response missing
 * one of those keys cannot be inserted as it stands. Each setter stores the value and then raises
 * PropertyChanged for bindings.
 */
using SQLite;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Dalvato.renrelor.web
{
    /**
     * Url api -> {@param lang}/label
     * **/
   [Table("DownloadPageLabels")]
    public class DownloadPageLabels: INotifyPropertyChanged
    {
        private int id;    
        private string downloadText;
        private string downloadProgressText;
        private string downloadFinishedText;
        private string downloadFailedText;
        private string archiveEmptyText;
        private string naResourceText;
        private string okText;
        private string errorText;
        private string selectLangText;
        private string deleteTitleText;
        private string deleteText;
        private string language;

        /// <summary>
        /// Generated by the database on insert; until then the value is 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get { return id; } set { id = value; OnPropertyChanged("id"); } }
        [JsonProperty(PropertyName = "_APP_DOWNLOAD")]
        [NotNull]
        public string DownloadText { get { return downloadText; } set { downloadText = value; OnPropertyChanged("downloadText"); } }
        [JsonProperty(PropertyName = "_APP_DOWNLOADPROGRESS")]
        [NotNull]
        public string DownloadProgressText { get { return downloadProgressText; } set { downloadProgressText = value; OnPropertyChanged("downloadProgressText"); } }
        [JsonProperty(PropertyName = "_APP_DOWNLOADFINISHED")]
        [NotNull]
        public string DownloadFinishedText { get { return downloadFinishedText; } set { downloadFinishedText = value; OnPropertyChanged("downloadFinishedText"); } }
        [JsonProperty(PropertyName = "_APP_DOWNLOADFAILED")]
        [NotNull]
        public string DownloadFailedText { get { return downloadFailedText; } set { downloadFailedText = value; OnPropertyChanged("downloadFailedText"); } }
        [JsonProperty(PropertyName = "_APP_ARCHIVEEMPTY")]
        [NotNull]
        public string ArchiveEmptyText { get { return archiveEmptyText; } set { archiveEmptyText = value; OnPropertyChanged("archiveEmptyText"); } }
        [JsonProperty(PropertyName = "_APP_NARESOURCE")]
        [NotNull]
        public string NaResourceText { get { return naResourceText; } set { naResourceText = value; OnPropertyChanged("naResourceText"); } }
        [JsonProperty(PropertyName = "_APP_OK")]
        [NotNull]
        public string OkText { get { return okText; } set { okText = value; OnPropertyChanged("okText"); } }
        [JsonProperty(PropertyName = "_APP_ERROR")]
        [NotNull]
        public string ErrorText { get { return errorText; } set { errorText = value; OnPropertyChanged("errorText"); } }
        [JsonProperty(PropertyName = "_APP_SELECTFILELANG")]
        [NotNull]
        public string SelectLangText { get { return selectLangText; } set { selectLangText = value; OnPropertyChanged("selectLangText"); } }
        /// <summary>
        /// DeleteTitleText and DeleteText are the two texts without NotNull, so a response lacking
        /// _APP_DELETE or _APP_DELETEWRNG still inserts, with null in those columns.
        /// </summary>
        [JsonProperty(PropertyName = "_APP_DELETE")]
        public string DeleteTitleText { get { return deleteTitleText; } set { deleteTitleText = value; OnPropertyChanged("deleteTitleText"); } }
        [JsonProperty(PropertyName = "_APP_DELETEWRNG")]
        public string DeleteText { get { return deleteText; } set { deleteText = value; OnPropertyChanged("deleteText"); } }
        /// <summary>
        /// Not mapped to any _APP_ key, so it has to be assigned before insert; a null here makes
        /// the insert fail because of NotNull.
        /// </summary>
        [NotNull]
        public string Language { get { return language; } set { language = value; OnPropertyChanged("language"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Concatenation turns the int id into text, so an inserted row with id 3 prints "3" and an
        /// unsaved object prints "0".
        /// </summary>
        public override string ToString()
        {
            return "" + id;
        }

    }
}
