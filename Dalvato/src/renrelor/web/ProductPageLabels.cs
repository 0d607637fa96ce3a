/*
 * Holds one row of product-page text values as a row of the SQLite table ProductPageLabels. The
 * group covers switch, selection and filter prompts, a reset text and a login-required text. Each
 * text property is filled from the _APP_ JSON key on its attribute, and the object is then stored
 * as is. SQLite auto-increments the integer key. Each setter raises PropertyChanged with its
 * backing field's name on every assignment, even when the value is unchanged.
 */
using Newtonsoft.Json;
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    [Table("ProductPageLabels")]
    public class ProductPageLabels : INotifyPropertyChanged
    {
        // accessors
        int id;
        /// <summary>
        /// Id stays 0 until SQLite assigns it on insert; the JSON payload has no key for it.
        /// </summary>
        [AutoIncrement, PrimaryKey]
        public int Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged("id");
            }
        }

        string pnSwitchText;

        /// <summary>
        /// The first seven texts are NOT NULL. A payload missing any of _APP_PN, _APP_APP,
        /// _APP_ENTER, _APP_SPEC, _APP_DOC, _APP_SELECT or _APP_GO yields an object that cannot be
        /// inserted.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_PN")]

        public string PnSwitchText
        {
            get => pnSwitchText;
            set
            {
                pnSwitchText = value;
                OnPropertyChanged("pnSwitchText");
            }
        }

        string appSwitchText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_APP")]

        public string AppSwitchText
        {
            get => appSwitchText;
            set
            {
                appSwitchText = value;
                OnPropertyChanged("appSwitchText");
            }
        }

        string enterText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_ENTER")]

        public string EnterText
        {
            get => enterText;
            set
            {
                enterText = value;
                OnPropertyChanged("enterText");
            }
        }

        string specSwitchText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_SPEC")]

        public string SpecSwitchText
        {
            get => specSwitchText;
            set
            {
                specSwitchText = value;
                OnPropertyChanged("specSwitchText");
            }
        }

        string docSwitchText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_DOC")]

        public string DocSwitchText
        {
            get => docSwitchText;
            set
            {
                docSwitchText = value;
                OnPropertyChanged("docSwitchText");
            }
        }

        string selectText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_SELECT")]

        public string SelectText
        {
            get => selectText;
            set
            {
                selectText = value;
                OnPropertyChanged("selectText");
            }
        }

        string goText;

        [NotNull]
        [JsonProperty(PropertyName = "_APP_GO")]

        public string GoText
        {
            get => goText;
            set
            {
                goText = value;
                OnPropertyChanged("goText");
            }
        }

        string language;

        /// <summary>
        /// Language is NOT NULL with no JSON key, so code must set it before insert unless the
        /// payload has a key named Language.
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
        /// From CancelText onward no column is [NotNull], so absent keys leave NULL and the row
        /// still inserts.
        /// </summary>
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


        string schemeText;

        [JsonProperty(PropertyName = "_APP_SCHEME")]

        public string SchemeText
        {
            get => schemeText;
            set
            {
                schemeText = value;
                OnPropertyChanged("schemeText");
            }
        }

        string filterText;

        [JsonProperty(PropertyName = "_APP_FILTER")]
        public string FilterText
        {
            get => filterText;
            set
            {
                filterText = value;
                OnPropertyChanged("filterText");
            }
        }

        string selectFilterText;

        /// <summary>
        /// Several property names shorten their keys. _APP_SELECTFILTERAPPLICATION feeds
        /// SelectFilterAppText, _APP_SELECTFILTERCATEGORY feeds SelectFilterCatText, and
        /// _APP_SELECTFILTERLANGUAGE feeds SelectFilterLangText, so renaming a key means editing
        /// the attribute, not the property.
        /// </summary>
        [JsonProperty(PropertyName = "_APP_SELECTFILTER")]
        public string SelectFilterText
        {
            get => selectFilterText;
            set
            {
                selectFilterText = value;
                OnPropertyChanged("selectFilterText");
            }
        }

        string selectFilterRoleText;

        [JsonProperty(PropertyName = "_APP_SELECTFILTERROLE")]
        public string SelectFilterRoleText
        {
            get => selectFilterRoleText;
            set
            {
                selectFilterRoleText = value;
                OnPropertyChanged("selectFilterRoleText");
            }
        }

        string selectFilterAppText;

        [JsonProperty(PropertyName = "_APP_SELECTFILTERAPPLICATION")]
        public string SelectFilterAppText
        {
            get => selectFilterAppText;
            set
            {
                selectFilterAppText = value;
                OnPropertyChanged("selectFilterAppText");
            }
        }
        string selectFilterCatText;

        [JsonProperty(PropertyName = "_APP_SELECTFILTERCATEGORY")]
        public string SelectFilterCatText
        {
            get => selectFilterCatText;
            set
            {
                selectFilterCatText = value;
                OnPropertyChanged("selectFilterCatText");
            }
        }


        string selectFilterFamilyText;

        [JsonProperty(PropertyName = "_APP_SELECTFILTERFAMILY")]
        public string SelectFilterFamilyText
        {
            get => selectFilterFamilyText;
            set
            {
                selectFilterFamilyText = value;
                OnPropertyChanged("selectFilterFamilyText");
            }
        }

        string selectFilterLangText;

        [JsonProperty(PropertyName = "_APP_SELECTFILTERLANGUAGE")]
        public string SelectFilterLangText
        {
            get => selectFilterLangText;
            set
            {
                selectFilterLangText = value;
                OnPropertyChanged("selectFilterLangText");
            }
        }


        string resetText;

        [JsonProperty(PropertyName = "_APP_RESET")]
        public string ResetText
        {
            get => resetText;
            set
            {
                resetText = value;
                OnPropertyChanged("resetText");
            }
        }


        string loginRequiredText;

        [JsonProperty(PropertyName = "_APP_LOGINREQUIRED")]
        public string LoginRequiredText
        {
            get => loginRequiredText;
            set
            {
                loginRequiredText = value;
                OnPropertyChanged("loginRequiredText");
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
        /// Returns the id as text, so every unsaved instance prints "0".
        /// </summary>
        public override string ToString()
        {
            return id.ToString() ?? "";
        }
    }
}
