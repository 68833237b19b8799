using System;
using System.Data.SQLite;
using System.IO;

namespace DataAccess
{
    /// <summary>
    /// Base of the data access classes: one shared, open connection to the database file beside
    /// the program, created when missing.
    /// </summary>
    public class SqliteDataAcess
    {
        private static SQLiteConnection connection;

        public static SQLiteConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = new SQLiteConnection("Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScanImageData.db"));
                    connection.Open();
                }
                return connection;
            }
        }
    }
}
