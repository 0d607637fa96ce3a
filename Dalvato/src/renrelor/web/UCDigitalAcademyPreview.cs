/*
 * Describes one preview item as a row of the UCDigitalAcademyPreview table and exposes it as a
 * UCElement alongside the other UC types. Date and Time are separate text columns that may be
 * null. Category, Category_id, Image, RolesAllowed and ApplicationsAllowed are NOT NULL and must
 * be set before insert. Every setter raises PropertyChanged after storing the value.
 */
using Dalvato.View.uc;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("UCDigitalAcademyPreview")]
    public class UCDigitalAcademyPreview : INotifyPropertyChanged, UCElement
    {
        /// <summary>
        /// Generated on insert; 0 on an object not yet stored.
        /// </summary>
        private int id;
        [PrimaryKey, AutoIncrement]
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        /// <summary>
        /// Held as text. Nothing here parses or checks it, so the stored format is whatever the
        /// caller supplies, and the same goes for Time.
        /// </summary>
        private string date;
        public string Date
        {
            get { return date; }
            set
            {
                date = value;
                OnPropertyChanged("date");
            }
        }

        private string time;
        public string Time
        {
            get { return time; }
            set
            {
                time = value;
                OnPropertyChanged("time");
            }
        }

        /// <summary>
        /// Category and Category_id are stored separately, and nothing here keeps the two in step.
        /// </summary>
        private string category;
        [NotNull]
        public string Category
        {
            get { return category; }
            set
            {
                category = value;
                OnPropertyChanged("category");
            }
        }

        private string category_id;
        [NotNull]
        public string Category_id
        {
            get { return category_id; }
            set
            {
                category_id = value;
                OnPropertyChanged("category_id");
            }
        }

        private string image;
        [NotNull]
        public string Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("image");
            }
        }

        /// <summary>
        /// A single text column, so any list it holds stays in whatever encoding the caller writes.
        /// Nothing here splits or checks it, and the same is true of ApplicationsAllowed.
        /// </summary>
        private string rolesAllowed;
        [NotNull]
        public string RolesAllowed
        {
            get { return rolesAllowed; }
            set
            {
                rolesAllowed = value;
                OnPropertyChanged("rolesAllowed");
            }
        }

        private string applicationsAllowed;
        [NotNull]
        public string ApplicationsAllowed
        {
            get { return applicationsAllowed; }
            set
            {
                applicationsAllowed = value;
                OnPropertyChanged("applicationsAllowed");
            }
        }

        /// <summary>
        /// PartNumber and BadgeUrl have no NotNull, so they may be stored as null.
        /// </summary>
        private string partNumber;
        public string PartNumber
        {
            get { return partNumber; }
            set
            {
                partNumber = value;
                OnPropertyChanged("partNumber");
            }
        }

        private string badgeUrl;
        public string BadgeUrl
        {
            get { return badgeUrl; }
            set
            {
                badgeUrl = value;
                OnPropertyChanged("badgeUrl");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
