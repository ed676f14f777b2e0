/*
 * Opens SQLite connections to the database file under the app data folder and runs parameterized
 * commands on them. The methods that take a connection and transaction leave opening, committing
 * and disposal to the caller. The overloads without a connection open a fresh one through
 * GetConnection and dispose it before returning. Parameters come in as a name-to-value dictionary
 * and are bound one by one onto the command. A null or empty dictionary adds no parameters.
 */
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Collections.Generic;

namespace AlneTia
{
    /// <summary>
    /// Singleton class that manages database access.<para/>
    /// It can be used to get <see cref="SQLiteConnection"/>, execute Query or fetch data
    /// </summary>
    public static class DBManager
    {
        /// <summary>
        /// Gets the SQLite connection.
        /// </summary>
        /// <returns>The initialized SQLite connection to the database</returns>
        public static SQLiteConnection GetConnection()
        {
            // Joins the app data folder with data\database.db and appends the Version = 3 setting
            // to the same string, for example ...\Vidpush PRO\data\database.db; Version = 3; so
            // that both settings travel in one data source value.
            string datasourcePath = Path.Combine(Globals.GetAppDataPath(), "data\\database.db") + "; Version = 3;";
            var cnn = new SQLiteConnection("Data Source =" + datasourcePath);
            // The connection is returned already open. The caller owns it and must dispose it, as
            // the using blocks below do.
            cnn.Open();
            return cnn;
        }

        /// <summary>
        /// Gets the SQLite connection.
        /// </summary>
        /// <param name="connectionstring">The connectionstring.</param>
        /// <returns>Initialized SQLite connection</returns>
        public static SQLiteConnection GetConnection(string connectionstring)
        {
            // Opens a connection from a caller-supplied string, with no path built here. Any
            // failure to open is thrown to the caller.
            SQLiteConnection cnn = new SQLiteConnection(connectionstring);
            cnn.Open();
            return cnn;
        }

        /// <summary>
        /// Executes the parametrized non-query and returns number or rows affected.
        /// </summary>
        /// <param name="cnn">The CNN.</param>
        /// <param name="query">The query.</param>
        /// <param name="param">The param.</param>
        /// <param name="trans">The trans.</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(SQLiteConnection cnn, string query, Dictionary<string, object> param, SQLiteTransaction trans)
        {
            // The command joins the caller's transaction, so its changes commit or roll back with
            // it. The connection and the transaction are neither opened nor closed here.
            SQLiteCommand cmd = new SQLiteCommand(query, cnn, trans);
            if (param != null && param.Count > 0)
            {
                foreach (var p in param)
                {
                    if (p.Value is System.DateTime)
                    {
                        cmd.Parameters.Add(p.Key, DbType.Date);
                        cmd.Parameters[p.Key].Value = p.Value;
                    }
                    else
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                }
            }
            // Returns the number of rows the statement changed.
            return cmd.ExecuteNonQuery();
        }

        public static int ExecuteNonQuery(string query, Dictionary<string, object> param = null)
        {
            // Uses a new connection for each call and closes it when the using block ends, so this
            // overload cannot take part in a caller's transaction.
            using (var cnn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, cnn);
                if (param != null && param.Count > 0)
                {
                    foreach (var p in param)
                    {
                        if (p.Value != null)
                        {
                            // A DateTime value is bound with DbType.Date instead of letting
                            // AddWithValue infer the type from the value.
                            if (p.Value.GetType() == typeof(System.DateTime))
                            {
                                cmd.Parameters.Add(p.Key, DbType.Date);
                                cmd.Parameters[p.Key].Value = p.Value;
                            }
                            else
                                cmd.Parameters.AddWithValue(p.Key, p.Value);
                        }
                        else
                        {
                            // A null value is bound as an empty string, so the column receives ''
                            // rather than NULL.
                            cmd.Parameters.AddWithValue(p.Key, "");
                        }

                    }
                }
                // The row count is read before the using block disposes the connection.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Executes the scaler according to the supplied parameters.
        /// </summary>
        /// <param name="cnn">The CNN.</param>
        /// <param name="query">The query to execute.</param>
        /// <param name="param">The parameters to add.</param>
        /// <param name="trans">The trans.</param>
        /// <returns></returns>
        public static object ExecuteScalar(SQLiteConnection cnn, string query, Dictionary<string, object> param, SQLiteTransaction trans)
        {
            // Binds parameters in the same way as the transactional ExecuteNonQuery, then returns
            // the first column of the first row.
            SQLiteCommand cmd = new SQLiteCommand(query, cnn, trans);
            if (param != null && param.Count > 0)
            {
                foreach (var p in param)
                {
                    if (p.Value is System.DateTime)
                    {
                        cmd.Parameters.Add(p.Key, DbType.Date);
                        cmd.Parameters[p.Key].Value = p.Value;
                    }
                    else
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                }
            }
            return cmd.ExecuteScalar();
        }

        public static object ExecuteScalar(string query)
        {
            // Starts as null, so both an empty result and a swallowed error reach the caller as
            // null.
            object result = null;
            using (var cnn = DBManager.GetConnection())
            {
                // Only creating and running the command is guarded. A failure to open the
                // connection inside GetConnection is still thrown.
                try
                {
                    SQLiteCommand cmd = new SQLiteCommand(query, cnn);
                    result = cmd.ExecuteScalar();
                }
                catch (System.Exception)
                {
                }
            }
            return result;
        }

        public static object ExecuteScalar(string query, Dictionary<string, object> param)
        {
            // Opens and disposes its own connection, and the scalar has already been read before
            // disposal. Unlike ExecuteScalar(string), this overload lets errors reach the caller.
            using (var cnn = DBManager.GetConnection())
            {
                SQLiteCommand cmd = new SQLiteCommand(query, cnn);
                if (param != null && param.Count > 0)
                {
                    foreach (var p in param)
                    {
                        if (p.Value is System.DateTime)
                        {
                            cmd.Parameters.Add(p.Key, DbType.Date);
                            cmd.Parameters[p.Key].Value = p.Value;
                        }
                        else
                            cmd.Parameters.AddWithValue(p.Key, p.Value);
                    }
                }
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="cnn">The CNN.</param>
        /// <param name="param">The param.</param>
        /// <returns></returns>
        public static SQLiteCommand GetCommand(string query, SQLiteConnection cnn, Dictionary<string, object> param)
        {
            // The command is tied to the caller's connection and is not run here. The connection
            // must stay open until the caller has run the command and disposed of it.
            SQLiteCommand cmd = new SQLiteCommand(query, cnn);
            if (param != null && param.Count > 0)
            {
                foreach (var p in param)
                {
                    if (p.Value is System.DateTime)
                    {
                        cmd.Parameters.Add(p.Key, DbType.Date);
                        cmd.Parameters[p.Key].Value = p.Value;
                    }
                    else
                        cmd.Parameters.AddWithValue(p.Key, p.Value);
                }
            }
            return cmd;
        }
    }
}
