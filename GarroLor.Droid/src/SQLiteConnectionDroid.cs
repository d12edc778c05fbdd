using System.IO;
using GarroLor.Droid;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLiteConnectionDroid))]
namespace GarroLor.Droid
{
    /// <summary>
    /// Uma única conexão SQLite, no arquivo garrolor.db3 da pasta de dados do app.
    /// </summary>
    public class SQLiteConnectionDroid : GarroLor.Interfaces.ISQLiteConnection
    {
        private static SQLiteConnection _connection;

        public SQLiteConnection GetConnection()
        {
            lock (typeof(SQLiteConnectionDroid))
                return _connection ?? (_connection = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, "garrolor.db3")));
        }
    }
}
