/*
 * Maps one preview entry to the DigitalAcademyPreview table through sqlite-net attributes, and
 * raises PropertyChanged from each setter so bound views refresh. Each setter stores the value in
 * its private field first and only then calls OnPropertyChanged, so a handler that reads the
 * property sees the new value. Columns marked NotNull reject an insert or update that leaves them
 * null, while Date, Time and PartNumber may be stored as null.
 */
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    /*Api url -> preview
    */

    [Table("DigitalAcademyPreview")]
    public class DigitalAcademyPreview : INotifyPropertyChanged
    {
        private int id;
        private string date;
        private string time;
        private string category;
        private string category_id;
        private string image;
        private string rolesAllowed;
        private string applicationsAllowed;
        private string partNumber;

        /// <summary>
        /// sqlite-net fills Id when the row is inserted because of AutoIncrement; a new instance
        /// holds 0 until then.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get { return id; } set { id = value; OnPropertyChanged("id"); } }
        public string Date { get { return date; } set { date = value; OnPropertyChanged("date"); } }
        public string Time { get { return time; } set { time = value; OnPropertyChanged("time"); } }
        [NotNull]
        public string Category { get { return category; } set { category = value; OnPropertyChanged("category"); } }
        [NotNull]
        public string Category_id { get { return category_id; } set { category_id = value; OnPropertyChanged("category_id"); } }
        [NotNull]
        public string Image { get { return image; } set { image = value; OnPropertyChanged("image"); } }
        [NotNull]
        public string RolesAllowed { get { return rolesAllowed; } set { rolesAllowed = value; OnPropertyChanged("rolesAllowed"); } }
        [NotNull]
        public string ApplicationsAllowed { get { return applicationsAllowed; } set { applicationsAllowed = value; OnPropertyChanged("applicationsAllowed"); } }
        public string PartNumber { get { return partNumber; } set { partNumber = value; OnPropertyChanged("partNumber"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the event is null and the call is skipped, so setters work without
        /// any listener; otherwise each handler receives this instance as sender.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
