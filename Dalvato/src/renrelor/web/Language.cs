/*
 * Stores one language as a Language row keyed by its Code string, so each code appears once. Name
 * has no NotNull and may be null. Setters store the value and then raise PropertyChanged.
 */
using SQLite;
using System.ComponentModel;

namespace Dalvato.renrelor.web
{
    /**
     * Classe model per i la lingua
     * **/
    [Table("Language")]
    public class Language : INotifyPropertyChanged
    {
        private string code;
        private string name;

        [PrimaryKey]
        public string Code { get { return code; } set { code = value; OnPropertyChanged("code"); } }
        public string Name { get { return name; } set { name = value; OnPropertyChanged("name"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName) 
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


    }
}
