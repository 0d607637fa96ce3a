/*
 * Stores one tree node in the Tree table, identified by a string Id that the caller supplies. Slug
 * and Name are NOT NULL and Image may be null. Level is an integer, while Selected and JumpL3 are
 * stored booleans, which sqlite-net writes as integers. Setters notify under the property name, so
 * bindings on Selected update when it is toggled.
 */
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("Tree")]
    public class Tree : INotifyPropertyChanged
    {
        private string id;
        [PrimaryKey]
        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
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
                OnPropertyChanged("Slug");
            }
        }

        private string name;
        [NotNull]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        private string image;
        public string Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// A bool is never null, so NotNull here only adds the column constraint. An unset value is
        /// stored as false, and the same holds for JumpL3 and, with 0, for Level.
        /// </summary>
        private bool selected;
        [NotNull]
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                OnPropertyChanged("Selected");
            }
        }

        private bool jumpL3;
        [NotNull]
        public bool JumpL3
        {
            get { return jumpL3; }
            set
            {
                jumpL3 = value;
                OnPropertyChanged("JumpL3");
            }
        }

        private int level;
        [NotNull]
        public int Level
        {
            get { return level; }
            set
            {
                level = value;
                OnPropertyChanged("Level");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the Id unchanged, which is null when no Id has been set.
        /// </summary>
        public override string ToString()
        {
            return (id);
        }
    }

}
