/*
 * Describes one entry as a row of the SQLite table Scheme. Each row has a string key plus title,
 * thumb, preview and a part number reference, all four NOT NULL. No JSON names are declared.
 * Setters raise PropertyChanged with the backing field's name.
 */
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("Scheme")]
    public class Scheme : INotifyPropertyChanged
    {
        // accessors
        string id;
        /// <summary>
        /// Id is a caller-supplied string; SQLite does not generate it.
        /// </summary>
        [PrimaryKey]
        public string Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        string title;
        [NotNull]
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged("title");
            }
        }

        string thumb;
        [NotNull]
        public string Thumb
        {
            get => thumb;
            set
            {
                thumb = value;
                OnPropertyChanged("thumb");
            }
        }

        string preview;
        [NotNull]
        public string Preview
        {
            get => preview;
            set
            {
                preview = value;
                OnPropertyChanged("preview");
            }
        }

        /// <summary>
        /// PartNumberRef holds a part number as plain text. No foreign key is declared, so SQLite
        /// does not check it against any other table.
        /// </summary>
        string partNumberRef;
        [NotNull]
        public string PartNumberRef
        {
            get => partNumberRef;
            set
            {
                partNumberRef = value;
                OnPropertyChanged("partNumberRef");
            }
        }

        // methods
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter goes through this method. The null-conditional call skips raising the event
        /// when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
