/*
 * Holds the texts of the feedback form for one language. Newtonsoft.Json reads them from the
 * _APP_FEEDBACK keys, sqlite-net stores them as a FeedbackLabels row with a generated Id, and each
 * setter raises PropertyChanged after storing the value. Every text column, Language included, is
 * NotNull, so an incomplete response or an unset Language makes the insert fail.
 */
using SQLite;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Dalvato.renrelor.web
{
    /**
     * Url api -> {@param lang}/label
     * **/

    [Table("FeedbackLabels")]
    public class FeedbackLabels : INotifyPropertyChanged
    {
        private int id;
        private string feedbackText;
        private string selectText;
        private string bugText;
        private string improvmentText;
        private string messageText;
        private string sendText;
        private string language;

        [PrimaryKey, AutoIncrement]
        public int Id { get { return id; } set { id = value; OnPropertyChanged("id"); } }
        [JsonProperty(PropertyName = "_APP_FEEDBACK")]
        [NotNull]
        public string FeedbackText { get { return feedbackText; } set { feedbackText = value; OnPropertyChanged("feedbackText"); } }
        [JsonProperty(PropertyName = "_APP_FEEDBACK_SELECT")]
        [NotNull]
        public string SelectText { get { return selectText; } set { selectText = value; OnPropertyChanged("selectText"); } }
        [JsonProperty(PropertyName = "_APP_FEEDBACK_BUG")]
        [NotNull]
        public string BugText { get { return bugText; } set { bugText = value; OnPropertyChanged("bugText"); } }
        /// <summary>
        /// Attribute order does not matter; NotNull placed before JsonProperty behaves the same as
        /// on the other properties.
        /// </summary>
        [NotNull]
        [JsonProperty(PropertyName = "_APP_FEEDBACK_IMPROVEMENT")]
        public string ImprovmentText { get { return improvmentText; } set { improvmentText = value; OnPropertyChanged("improvmentText"); } }
        [JsonProperty(PropertyName = "_APP_FEEDBACK_MESSAGE")]
        [NotNull]
        public string MessageText { get { return messageText; } set { messageText = value; OnPropertyChanged("messageText"); } }
        [JsonProperty(PropertyName = "_APP_FEEDBACK_SEND")]
        [NotNull]
        public string SendText { get { return sendText; } set { sendText = value; OnPropertyChanged("sendText"); } }
        /// <summary>
        /// Not mapped to any _APP_ key, so it must be assigned before insert to satisfy NotNull.
        /// </summary>
        [NotNull]
        public string Language { get { return language; } set { language = value; OnPropertyChanged("language"); } }


        /**
         * property
         * chnaged utilizzato per il databinding
         */
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /**
         * to string
         * **/
        public override string ToString()
        {
            // Returns the generated id as text, "0" before the row is inserted.
            return id + "";
        }
    }
}
