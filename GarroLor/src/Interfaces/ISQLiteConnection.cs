/*
 * Declares one getter that hands callers an SQLite SQLiteConnection.
 */
using SQLite;

namespace GarroLor.Interfaces
{
    public interface ISQLiteConnection
    {
        SQLiteConnection GetConnection();
    }
}
