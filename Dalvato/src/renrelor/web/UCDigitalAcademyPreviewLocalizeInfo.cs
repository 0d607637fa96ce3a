/*
 * Holds the text of a preview in one language as a row of the UCDigitalAcademyPreviewLocalizeInfo
 * table. PreviewId is an integer and Fk_container_id a string reference; neither is declared as a
 * foreign key, so the database does not check that the referenced rows exist. Fk_container_id,
 * Lang, Title, Slug and Active are NOT NULL, while Body and Meta_description may stay null. Id is
 * a string key supplied by the caller rather than generated.
 */
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("UCDigitalAcademyPreviewLocalizeInfo")]
    public class UCDigitalAcademyPreviewLocalizeInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Not generated: it must be assigned before insert, and a repeated value collides on the
        /// primary key.
        /// </summary>
        private string id;
        [PrimaryKey]
        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        /// <summary>
        /// An int column; an unset value is stored as 0, so NotNull never rejects it.
        /// </summary>
        private int previewId;
        [NotNull]
        public int PreviewId
        {
            get { return previewId; }
            set
            {
                previewId = value;
                OnPropertyChanged("previewId");
            }
        }

        private string fk_container_id;
        [NotNull]
        public string Fk_container_id
        {
            get { return fk_container_id; }
            set
            {
                fk_container_id = value;
                OnPropertyChanged("fk_container_id");
            }
        }

        private string lang;
        [NotNull]
        public string Lang
        {
            get { return lang; }
            set
            {
                lang = value;
                OnPropertyChanged("lang");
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
                OnPropertyChanged("title");
            }
        }

        private string slug;
        [NotNull]
        public string Slug
        {
            get { return slug; }
            set
            {
                slug = value;
                OnPropertyChanged("slug");
            }
        }

        private string body;
        public string Body
        {
            get { return body; }
            set
            {
                body = value;
                OnPropertyChanged("body");
            }
        }

        /// <summary>
        /// Stored as text rather than a bool, and nothing here converts or checks it.
        /// </summary>
        private string active;
        [NotNull]
        public string Active
        {
            get { return active; }
            set
            {
                active = value;
                OnPropertyChanged("active");
            }
        }

        private string meta_description;
        public string Meta_description
        {
            get { return meta_description; }
            set
            {
                meta_description = value;
                OnPropertyChanged("meta_description");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
