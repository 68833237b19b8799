/*
 * Thin wrappers that run SQLite commands on a connection the caller supplies. The methods that
 * take a command bind it to that connection, and the ones that take text build and dispose their
 * own. None of them closes an open connection, so one shared connection can serve every call.
 */
using System.Data;
using System.Data.SQLite;

namespace DataAccess
{
    public static class SQLiteHelper
    {
        /// <summary>
        /// Runs the command on the connection, inside a transaction when useTransaction is true
        /// (VACUUM cannot run inside one).
        /// </summary>
        public static int ExecuteNonQuery(SQLiteConnection connection, SQLiteCommand command, bool useTransaction)
        {
            command.Connection = connection;
            if (!useTransaction)
            {
                return command.ExecuteNonQuery();
            }
            // If ExecuteNonQuery throws, Commit is skipped and disposing the transaction rolls it
            // back.
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                command.Transaction = transaction;
                int rows = command.ExecuteNonQuery();
                transaction.Commit();
                return rows;
            }
        }

        public static int ExecuteNonQuery(SQLiteConnection connection, string commandText, CommandType commandType, params SQLiteParameter[] parameters)
        {
            using (SQLiteCommand command = new SQLiteCommand(commandText, connection))
            {
                command.CommandType = commandType;
                command.Parameters.AddRange(parameters);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Fill opens the connection if it is closed and returns it to that state; each result set
        /// becomes its own table: Table, Table1 and so on.
        /// </summary>
        public static DataSet ExecuteDataSet(SQLiteConnection connection, string commandText, CommandType commandType)
        {
            using (SQLiteCommand command = new SQLiteCommand(commandText, connection))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
            {
                command.CommandType = commandType;
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// The caller closes the reader.
        /// </summary>
        public static SQLiteDataReader ExecuteReader(SQLiteConnection connection, SQLiteCommand command)
        {
            command.Connection = connection;
            // The reader is opened without CloseConnection, so closing it leaves the connection
            // open for later calls.
            return command.ExecuteReader();
        }

        public static object ExecuteScalar(SQLiteConnection connection, SQLiteCommand command)
        {
            command.Connection = connection;
            // Gives the first column of the first row, or null when there are no rows.
            return command.ExecuteScalar();
        }
    }
}
