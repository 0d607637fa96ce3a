/*
 * Maps a document record to the Document table, keyed by a DocumentID string that the caller
 * supplies, and notifies bindings from each setter. PartNumber, Title and Categories are NotNull.
 * ToString returns the part number, so any list that shows items by their string form displays
 * that value.
 */
using System.ComponentModel;
using SQLite;
using Newtonsoft.Json;
using Xamarin.Forms;
using Plugin.DownloadManager.Abstractions;
using Plugin.DownloadManager;
using System.Net.Http;
using Rg.Plugins.Popup.Services;
using PCLStorage;

namespace Dalvato.renrelor.web
{
    /**
     * url api => api/documents
     * */

    [Table("Document")]
    public class Document : INotifyPropertyChanged
    {
        private string documentID;
        private string partNumber;
        private string title;
        private string categories;

        [PrimaryKey]
        public string DocumentID { get { return documentID; } set { documentID = value; OnPropertyChanged("documentID"); } }
        [NotNull]
        public string PartNumber { get { return partNumber; } set { partNumber = value; OnPropertyChanged("partNumber"); } }
        [NotNull]
        public string Title { get { return title; } set { title = value; OnPropertyChanged("title"); } }
        [NotNull]
        public string Categories { get { return categories; } set { categories = value; OnPropertyChanged("categories"); } }
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns the backing field directly, so a document whose PartNumber was never set yields
        /// null here.
        /// </summary>
        public override string ToString()
        {
            return partNumber;
        }

    }



}
