/*
 * Small helpers on top of the configuration databases and the file system. The setting getters
 * either open a database by path or take an already opened IConfigurationAccess, and each reads
 * one key from IxmelorResource. The length checks compare file names, not whole paths, with
 * MaxFileLength. The access helpers add user mode bits on non-Windows systems and report failure
 * as false rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zensaro.Common.Data.Configurations;

namespace Utilities
{
    public static class UtilitiesHelper
    {
        /// <summary>
        /// Opens the database with create set to false, so a missing file throws
        /// FileNotFoundException; a key with no row gives null.
        /// </summary>
        public static string GetAnalysisSettingByKey(string database, string key)
        {
            return ConfigurationAccess.GetConfigurationInstance(database, false).GetValue(key);
        }

        /// <summary>
        /// The analysis workflow (history) database named by the AW configuration.
        /// </summary>
        public static string GetConfigWorkflowDBPath(string awConfigDb)
        {
            return GetAnalysisSettingByKey(awConfigDb, IxmelorResource.ConfigWorkflowDBKey);
        }

        public static string GetConfigTempPath(IConfigurationAccess config)
        {
            return config.GetValue(IxmelorResource.ConfigTempPathKey);
        }

        public static string GetgLocalWorkFolder(IConfigurationAccess config)
        {
            return config.GetValue(IxmelorResource.ConfigLocalWorkFolderKey);
        }

        public static string GetConfigLogPath(IConfigurationAccess config)
        {
            return config.GetValue(IxmelorResource.ConfigLogPathKey);
        }

        /// <summary>
        /// Whether the file name holds to MaxFileLength characters.
        /// </summary>
        public static bool FileLengthOk(string path)
        {
            // Only the file name counts, not its folder, and the limit is inclusive: with the
            // limit at 80, an 80-character name passes and an 81-character one fails.
            return Path.GetFileName(path).Length <= Convert.ToInt32(IxmelorResource.MaxFileLength);
        }

        /// <summary>
        /// Adds the index of each file name over MaxFileLength, and keeps the longest length seen.
        /// </summary>
        public static bool FileLengthOk(List<string> paths, ref List<int> longIndices, ref int longestLength)
        {
            // Both ref values accumulate: indices are appended to what the caller passed, and the
            // longest length starts from the caller's value. It is measured over every name, not
            // only the ones that are too long.
            bool ok = true;
            for (int i = 0; i < paths.Count; i++)
            {
                longestLength = Math.Max(longestLength, Path.GetFileName(paths[i]).Length);
                if (!FileLengthOk(paths[i]))
                {
                    longIndices.Add(i);
                    ok = false;
                }
            }
            return ok;
        }

        public static bool AddUserDirectoryReadWriteOnlyAccess(string directory)
        {
            // Adds user read, write and execute bits; on a directory the execute bit is what
            // allows entering it.
            return AddUserAccess(directory, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        public static bool AddUserDirectoryReadWriteAccess(string directory)
        {
            // Delegates to the method above, so both directory variants set the same three bits.
            return AddUserDirectoryReadWriteOnlyAccess(directory);
        }

        public static bool AddUserFileReadWriteAccess(string file)
        {
            return AddUserAccess(file, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        }

        /// <summary>
        /// Gives the current user the mode on the path; false when it cannot be set.
        /// </summary>
        static bool AddUserAccess(string path, UnixFileMode mode)
        {
            try
            {
                // On Windows nothing is changed and true is still returned.
                if (!OperatingSystem.IsWindows())
                {
                    // ORs the new bits into the current mode, so bits already set are kept.
                    File.SetUnixFileMode(path, File.GetUnixFileMode(path) | mode);
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, such as a missing path or a mode the process may not change,
                // turns into false.
                return false;
            }
        }
    }
}
