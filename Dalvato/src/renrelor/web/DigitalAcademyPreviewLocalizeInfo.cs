/*
 * Holds one language version of a preview's texts (title, slug, body, description) as a row of the
 * DigitalAcademyPreviewLocalizeInfo table, with the same store-then-notify setters as the preview
 * class. Here the key is a string set by the caller, not generated by the database, so two rows
 * with the same Id conflict on insert.
 */
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
	/*Api url -> preview
    */


	[Table("DigitalAcademyPreviewLocalizeInfo")]
	public class DigitalAcademyPreviewLocalizeInfo : INotifyPropertyChanged
	{
        private string id;
        private int previewId;
        private string fk_container_id;
        private string lang;
        private string title;
        private string slug;
        private string body;
        private string active;
        private string meta_description;

        // Primary Key: tabella digitalacademypreviewlocalizeinfo => Campo id
        [PrimaryKey]
        public string Id { get { return id; } set { id = value; OnPropertyChanged("id"); } }
        /// <summary>
        /// Plain int column with no relation to another table declared here; a value never assigned
        /// is stored as 0.
        /// </summary>
        [NotNull]
        public int PreviewId { get { return previewId; } set { previewId = value; OnPropertyChanged("previewId"); } }
		[NotNull]
		public string Fk_container_id { get { return fk_container_id; } set { fk_container_id = value; OnPropertyChanged("fk_container_id"); } }
		[NotNull]
		public string Lang { get { return lang; } set { lang = value; OnPropertyChanged("lang"); } }
		[NotNull]
		public string Title { get { return title; } set { title = value; OnPropertyChanged("title"); } }
		[NotNull]
		public string Slug { get { return slug; } set { slug = value; OnPropertyChanged("slug"); } }
		/// <summary>
		/// Body and Meta_description are the only text columns, besides the key, without NotNull,
		/// so they may be stored as null.
		/// </summary>
		public string Body { get { return body; } set { body = value; OnPropertyChanged("body"); } }
		[NotNull]
		public string Active { get { return active; } set { active = value; OnPropertyChanged("active"); } }
		public string Meta_description { get { return meta_description; } set { meta_description = value; OnPropertyChanged("meta_description"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
