/*
 * Holds a log folder and file name, each passed through ArgumentUtility.NotNullOrWhiteSpace when
 * constructed, and joins them into one path.
 */
using renvaZa.Infrastructure;

namespace renvaZa.Scanner.MobileApp.Model
{
    public class LoggerConfigurations
    {
        private readonly string _baseLogFolder;
        private readonly string _logFileName;

        public LoggerConfigurations(string baseLogFolder, string logFileName)
        {
            _baseLogFolder = ArgumentUtility.NotNullOrWhiteSpace(baseLogFolder, nameof(baseLogFolder));
            _logFileName = ArgumentUtility.NotNullOrWhiteSpace(logFileName, nameof(logFileName));
        }

        public string BaseLogFolder => _baseLogFolder;

        public string LogFileName => _logFileName;

        /// <summary>
        /// Path.Combine with "logs" and "app.log" gives "logs/app.log" (platform separator), while
        /// a rooted file name replaces the folder.
        /// </summary>
        public string FullPath => Path.Combine(_baseLogFolder, _logFileName);
    }
}
