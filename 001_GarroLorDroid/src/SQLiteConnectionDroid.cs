using System.IO;
using GarroLor.Droid;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLiteConnectionDroid))]
namespace GarroLor.Droid
{
    /// <summary>
    /// Uma única conexão SQLite, no arquivo garrolor.db3 da pasta de dados do app (reaberta se a pasta mudar).
    /// </summary>
    public class SQLiteConnectionDroid : GarroLor.Interfaces.ISQLiteConnection
    {
        private static SQLiteConnection _connection;

        public SQLiteConnection GetConnection()
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, "garrolor.db3");

            lock (typeof(SQLiteConnectionDroid))
            {
                if (_connection == null || _connection.DatabasePath != path)
                {
                    _connection?.Close();
                    _connection = new SQLiteConnection(path);
                }

                return _connection;
            }
        }
    }
}
