/*
 * Describes one downloadable document as a row of the SQLite table ManualHtml, keyed by Doc_id.
 * All nine other columns are NOT NULL, so every one must be set before insert. No JSON names are
 * declared, so deserialization matches these properties by their own names. Two values are derived
 * for display: the size in megabytes from a byte count held as text, and the file name without its
 * extension.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;
using System.IO;

namespace Dalvato.renrelor.web
{
    [Table("ManualHtml")]
    public class ManualHtml : INotifyPropertyChanged
    {
        string doc_id;
        [PrimaryKey]
        public string Doc_id { get => doc_id;
            set
            {
                doc_id = value;
                OnPropertyChanged("doc_id");
            }
        }

        string type;
        [NotNull]
        public string Type { get => type;
            set
            {
                type = value;
                OnPropertyChanged("type");
            }
         }

        /// <summary>
        /// Size holds the byte count as a string, and getMBSize parses it, so it must contain
        /// integer text that fits in Int32.
        /// </summary>
        string size;
        [NotNull]
        public string Size { get => size;
            set
            {
                size = value;
                OnPropertyChanged("size");
            }
         }

        string resource;
        [NotNull]
        public string Resource { get => resource;
            set
            {
                resource = value;
                OnPropertyChanged("resource");
            }
        }

        string download;
        [NotNull]
        public string Download { get => download;
            set
            {
                download = value;
                OnPropertyChanged("download");
            }
         }

        string release_date;
        [NotNull]
        public string Release_date { get => release_date;
            set
            {
                release_date = value;
                OnPropertyChanged("release_date");
            }
        }

        string lang;
        [NotNull]
        public string Lang { get => lang;
            set
            {
                lang = value;
                OnPropertyChanged("lang");
            }
         }

        string name;
        [NotNull]
        public string Name { get => name;
            set
            {
                name = value;
                OnPropertyChanged("name");
            }
         }

        string title;
        [NotNull]
        public string Title { get => title;
            set
            {
                title = value;
                OnPropertyChanged("title");
            }
         }

        string families;
        [NotNull]
        public string Families { get => families;
            set
            {
                families = value;
                OnPropertyChanged("families");
            }
        }


        /// <summary>
        /// Converts Size to megabytes rounded to two decimals. For example, "5242880" / 1048576 = 5
        /// gives "5 MB", and "1572864" gives "1.5 MB". A null Size converts to 0 and gives "0 MB".
        /// Non-numeric text throws FormatException, and values above Int32.MaxValue throw
        /// OverflowException. The number is formatted with the current culture, so the decimal
        /// separator can be a comma.
        /// </summary>
        public string getMBSize()
        {
            double fileSize = System.Convert.ToInt32(size);
            fileSize = System.Math.Round((fileSize / 1048576), 2);
            return fileSize.ToString() + " MB";
        }

        // methods
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Strips the folder and extension from Name, so "guide.pdf" becomes "guide"; a null Name
        /// gives null.
        /// </summary>
        public string RealName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(this.Name);
            }
        }
    }
}
