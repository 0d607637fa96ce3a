/*
 * Row model for the SQLite "CarouselElement" table, with an auto-incremented key and per-element
 * language, link, portrait image values and type. Each setter stores the value and then raises
 * PropertyChanged with the lowercase backing-field name, so handlers see, for example,
 * "mobilePortrait" and not "MobilePortrait".
 */
using SQLite;
using System;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("CarouselElement")]
    public class CarouselElement : INotifyPropertyChanged
    {
        private int id;
        private string language;
        private string link;
        private string mobilePortrait;
        private string tabletPortrait;
        private string type;

        /// <summary>
        /// sqlite-net assigns this key on insert, and the setter then raises "id".
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        /// <summary>
        /// Language is the only non-null column here; Link, MobilePortrait, TabletPortrait and Type
        /// may be stored as null.
        /// </summary>
        [NotNull]
        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
                OnPropertyChanged("language");
            }
        }

        public string Link
        {
            get
            {
                return link;
            }
            set
            {
                link = value;
                OnPropertyChanged("link");
            }
        }

        public string MobilePortrait
        {
            get
            {
                return mobilePortrait;
            }
            set
            {
                mobilePortrait = value;
                OnPropertyChanged("mobilePortrait");
            }

        }

        public string TabletPortrait
        {
            get
            {
                return tabletPortrait;
            }
            set
            {
                tabletPortrait = value;
                OnPropertyChanged("tabletPortrait");
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                OnPropertyChanged("type");
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Skipped when there are no subscribers, because the event field is null then.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }


}
