using System;
using System.IO;

namespace Zensaro.Core.Common
{
    /// <summary>
    /// Appends one line a message (time, category, severity, message) to a text file.
    /// </summary>
    public class TextLogger : ILogger
    {
        private static readonly object _sync = new object();
        private readonly string _logFile;

        public TextLogger(string logFile)
        {
            _logFile = logFile;
        }

        public void Write(string message, Category category, Severity severity)
        {
            lock (_sync)
            {
                File.AppendAllText(_logFile, String.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}{4}", DateTime.Now,
                                                           category, severity, message, Environment.NewLine));
            }
        }
    }
}
