using SQLite;

namespace Dalvato.Database
{
    /// <summary>
    /// The platform opens the app's SQLite file and registers this with the DependencyService.
    /// </summary>
    public interface DatabaseConnection
    {
        SQLiteConnection DbConnection();
    }
}
