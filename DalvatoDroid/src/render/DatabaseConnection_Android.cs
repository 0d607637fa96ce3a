using System.IO;
using Dalvato.Database;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(Dalvato.Droid.render.DatabaseConnection_Android))]
namespace Dalvato.Droid.render
{
    public class DatabaseConnection_Android : DatabaseConnection
    {
        public SQLiteConnection DbConnection()
        {
            // The app's private files folder, kept across launches and removed with the app.
            var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Dalvato.db3");
            return new SQLiteConnection(path);
        }
    }
}
