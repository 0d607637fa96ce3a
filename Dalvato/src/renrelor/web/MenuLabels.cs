/*
 * Stores one set of menu text values as a row of the SQLite table MenuLabels. Each text is filled
 * from the _APP_ JSON key named on its property. The row key is an auto-incremented integer, and a
 * Language column tags the row. Setters raise PropertyChanged with the backing field's name on
 * every assignment, even when the value is unchanged.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("MenuLabels")]
    public class MenuLabels : INotifyPropertyChanged
    {
        // accessors
        int id;
        /// <summary>
        /// SQLite assigns Id on insert, so a new instance holds 0 until it is saved. The JSON
        /// payload has no key for it.
        /// </summary>
        [AutoIncrement, PrimaryKey]
        public int Id { 
            get => id;
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        string prdText;

        /// <summary>
        /// Most text columns are NOT NULL. If the JSON lacked one of their keys, inserting the row
        /// fails with a constraint error.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_PRD")]

        public string PrdText
        {
            get => prdText;
            set
            {
                prdText = value;
                OnPropertyChanged("prdText");
            }
        }

        string supText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_SUPPORT")]

        public string SupText
        {
            get => supText;
            set
            {
                supText = value;
                OnPropertyChanged("supText");
            }
        }

        string servText;

        /// <summary>
        /// ServText, UcText and SelectMenuText carry no [NotNull], so their keys may be absent and
        /// their columns stay NULL.
        /// </summary>
        [JsonProperty(PropertyName = "_APP_SERVICES")]
        public string ServText
        {
            get => servText;
            set
            {
                servText = value;
                OnPropertyChanged("servText");
            }
        }

        string couText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_COUNTRY")]

        public string CouText
        {
            get => couText;
            set
            {
                couText = value;
                OnPropertyChanged("couText");
            }
        }

        string qrText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_QR")]
        public string QrText
        {
            get => qrText;
            set
            {
                qrText = value;
                OnPropertyChanged("qrText");
            }
        }

        string arcText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_ARCHIVE")]

        public string ArcText
        {
            get => arcText;
            set
            {
                arcText = value;
                OnPropertyChanged("arcText");
            }
        }

        string proText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_PROFILE")]

        public string ProText
        {
            get => proText;
            set
            {
                proText = value;
                OnPropertyChanged("proText");
            }
        }

        string manText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_MANUALS")]

        public string ManText
        {
            get => manText;
            set
            {
                manText = value;
                OnPropertyChanged("manText");
            }
        }

        string dgtText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_DGT")]

        public string DgtText
        {
            get => dgtText;
            set
            {
                dgtText = value;
                OnPropertyChanged("dgtText");
            }
        }

        string ucText;

        [JsonProperty(PropertyName = "_APP_UC")]
        public string UcText
        {
            get => ucText;
            set
            {
                ucText = value;
                OnPropertyChanged("ucText");
            }
        }

        string selectMenuText;

        [JsonProperty(PropertyName = "_APP_SELECTMENU")]
        public string SelectMenuText
        {
            get => selectMenuText;
            set
            {
                selectMenuText = value;
                OnPropertyChanged("selectMenuText");
            }
        }

        string language;

        /// <summary>
        /// Language is NOT NULL but has no JSON key. Unless the payload has a key named Language,
        /// code must set it before the row is inserted.
        /// </summary>
        [NotNull]
        public string Language
        {
            get => language;
            set
            {
                language = value;
                OnPropertyChanged("language");
            }
        }

        string cancelText;

        /// <summary>
        /// The "_APP_EXIT" key fills CancelText here. ProductPageLabels maps the same key to its
        /// own CancelText, which there may be NULL.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_EXIT")]

        public string CancelText
        {
            get => cancelText;
            set
            {
                cancelText = value;
                OnPropertyChanged("cancelText");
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

        /// <summary>
        /// Returns the integer key as text, so an unsaved row shows "0".
        /// </summary>
        public override string ToString()
        {
            return id.ToString() ?? "";
        }
    }
}
