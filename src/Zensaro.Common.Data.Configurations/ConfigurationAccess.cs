/*
 * Gives read access to a configuration database, which is an SQLite file with a Settings key/value
 * table. GetConfigurationInstance decides what happens when the file is missing. GetValue runs one
 * query per call against the stored path and keeps no connection or cache between calls.
 */
using System.IO;
using System.Linq;
using Zensaro.Data.DataAccess;

namespace Zensaro.Common.Data.Configurations
{
    public interface IConfigurationAccess
    {
        string GetValue(string key);
    }

    /// <summary>
    /// Reads the key/value table (Settings) of a configuration database.
    /// </summary>
    public class ConfigurationAccess : IConfigurationAccess
    {
        private readonly string _database;

        private ConfigurationAccess(string database)
        {
            _database = database;
        }

        /// <summary>
        /// With a missing file, create false throws FileNotFoundException, while create true makes
        /// the file with an empty Settings table. An existing file is used as it is, without
        /// checking that the table exists.
        /// </summary>
        public static IConfigurationAccess GetConfigurationInstance(string database, bool create)
        {
            if (!File.Exists(database))
            {
                if (!create)
                {
                    throw new FileNotFoundException("The configuration database was not found.", database);
                }
                SqliteDatabase.Execute(database, true, "CREATE TABLE Settings (Key TEXT PRIMARY KEY, Value TEXT)");
            }
            return new ConfigurationAccess(database);
        }

        /// <summary>
        /// The value stored under the key; null when there is none.
        /// </summary>
        public string GetValue(string key)
        {
            // Takes the first matching row. Because of "as string", a value stored as something
            // other than text also comes back as null.
            return SqliteDatabase.Query(_database, r => r[0] as string, "SELECT Value FROM Settings WHERE Key = $0", key)
                                 .FirstOrDefault();
        }
    }
}
