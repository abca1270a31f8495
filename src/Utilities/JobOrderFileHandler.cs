using System;
using System.IO;

namespace Utilities
{
    /// <summary>
    /// Deletes the files and folders of a run. An empty path or one already gone is no error; a failure returns
    /// false with the error set, and never throws.
    /// </summary>
    public class JobOrderFileHandler
    {
        public bool DeleteFile(string path, ref string error)
        {
            return Delete(path, File.Exists, File.Delete, ref error);
        }

        public bool DeleteFolder(string path, ref string error)
        {
            return Delete(path, Directory.Exists, p => Directory.Delete(p, true), ref error);
        }

        static bool Delete(string path, Func<string, bool> exists, Action<string> delete, ref string error)
        {
            try
            {
                if (!String.IsNullOrEmpty(path) && exists(path))
                {
                    delete(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }
    }
}
