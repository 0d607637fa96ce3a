/*
 * Maps one document entry to the UCDocument table and exposes it as a UCElement. DocumentID is the
 * caller-supplied primary key, Title and Categories are NOT NULL, and BadgeUrl may be null.
 * Categories is a single text column, so several categories share it in whatever form the caller
 * writes.
 */
using Dalvato.View.uc;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("UCDocument")]
    public class UCDocument : INotifyPropertyChanged, UCElement
    {
        private string documentID;
        [PrimaryKey]
        public string DocumentID
        {
            get { return documentID; }
            set
            {
                documentID = value;
                OnPropertyChanged("DocumentID");
            }
        }

        private string title;
        [NotNull]
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        private string categories;
        [NotNull]
        public string Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                OnPropertyChanged("Categories");
            }
        }

        private string badgeUrl;
        public string BadgeUrl
        {
            get { return badgeUrl; }
            set
            {
                badgeUrl = value;
                OnPropertyChanged("BadgeUrl");
            }
        }

        /// <summary>
        /// Setters pass the property's own name, so bindings to these properties refresh on each
        /// change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
