/*
 * Maps a hub item (image, badge URL, description) to the IHub table with a generated Id, and
 * implements UCElement so the same object can be passed where that interface is expected. None of
 * the text columns is NotNull, so any of them may be null. Setters notify bindings after storing
 * the value.
 */
using SQLite;
using System.ComponentModel;
using Dalvato.View.uc;

namespace Dalvato.renrelor.web
{
    [Table("IHub")]
    public class IHub: INotifyPropertyChanged,UCElement
    {
        private int id;
        private string image;
        private string badgeUrl;
        private string desc;

        [PrimaryKey, AutoIncrement]
        public int Id { get { return id; } set { id = value; OnPropertyChanged("id"); } }
        public string Image { get { return image; } set { image = value; OnPropertyChanged("image"); } }
        public string BadgeUrl { get { return badgeUrl; } set { badgeUrl = value; OnPropertyChanged("badgeUrl"); } }
        public string Desc { get { return desc; } set { desc = value; OnPropertyChanged("desc"); } }
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName) 
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
