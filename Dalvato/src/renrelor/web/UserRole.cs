using SQLite;

namespace Dalvato.renrelor.web
{
    /// <summary>
    /// A role of the logged-in user with its Status: "active", "not_active" or "request".
    /// </summary>
    [Table("UserRole")]
    public class UserRole : Role
    {
        string status;
        public string Status
        {
            get => status;
            set
            {
                status = value;
                OnPropertyChanged(nameof(status));
            }
        }
    }
}
