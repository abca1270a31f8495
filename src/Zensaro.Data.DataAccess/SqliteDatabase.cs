/*
 * Wraps Microsoft.Data.Sqlite so a caller passes a database path and SQL and gets the work done in
 * one call. Execute and Query each open a fresh connection through Open, build the command through
 * Command, and dispose the connection before returning. Query copies every row into a list through
 * the caller's read function, so no reader outlives its connection.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Zensaro.Data.DataAccess
{
    /// <summary>
    /// A connection per call, unpooled, so that no file stays held; parameters are $0, $1, ...
    /// </summary>
    internal static class SqliteDatabase
    {
        internal static SqliteConnection Open(string database, bool create)
        {
            // Mode decides whether a missing file is created; with ReadWrite, opening a path that
            // does not exist fails here.
            SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = database,
                Mode = create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite,
                Pooling = false
            }.ToString());
            connection.Open();
            return connection;
        }

        internal static SqliteCommand Command(SqliteConnection connection, string sql, params object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                // Names match positional placeholders, so the third value binds to $2; a null
                // value is sent as SQL NULL.
                command.Parameters.AddWithValue("$" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        internal static void Execute(string database, bool create, string sql, params object[] values)
        {
            using (SqliteConnection connection = Open(database, create))
            {
                Command(connection, sql, values).ExecuteNonQuery();
            }
        }

        internal static List<T> Query<T>(string database, Func<SqliteDataReader, T> read, string sql,
                                         params object[] values)
        {
            List<T> results = new List<T>();
            // Opens without create, so querying a database file that does not exist yet fails.
            using (SqliteConnection connection = Open(database, false))
            using (SqliteDataReader reader = Command(connection, sql, values).ExecuteReader())
            {
                while (reader.Read())
                {
                    results.Add(read(reader));
                }
            }
            return results;
        }
    }
}
