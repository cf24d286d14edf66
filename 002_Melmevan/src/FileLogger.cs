/*
 * Appends timestamped log entries to a text file in a folder that is created when missing. The
 * file name is either fixed or, by default, the current time formatted as yyyy-MM-dd plus .txt,
 * which gives one file per day. Writes from all instances are serialized through one static lock.
 * Append discards any exception thrown while writing.
 */
using System;
using System.IO;
using System.Text;

namespace Melmevan
{
    public class FileLogger
    {
        private string _folderPath;
        private string _fileNameFormat;
        private bool _fixFileName;
        private static readonly object _locker = new object();

        public string FolderPath
        {
            get { return _folderPath; }
            set
            {
                if (!Directory.Exists(value)) {
                    Directory.CreateDirectory(value);
                }
                _folderPath = value;
            }
        }

        public FileLogger() : this(Util.GetAssemblyDir() + @"\log") { }

        public FileLogger(string folderPath)
            : this(folderPath, "yyyy-MM-dd", false)
        {
        }

        public FileLogger(string folderPath, string fileNameFormat, bool fixFilename)
        {
            _folderPath = folderPath;
            _fileNameFormat = fileNameFormat;
            _fixFileName = fixFilename;
            IOUtils.PrepareFolder(folderPath);
        }

        public string LogFile
        {
            get
            {
                if (_fixFileName) {
                    // When the file name is fixed, the format string itself is the file name and
                    // no .txt is added.
                    return Path.Combine(this.FolderPath, _fileNameFormat);
                } else {
                    return Path.Combine(this.FolderPath, System.DateTime.Now.ToString(_fileNameFormat)) + ".txt";
                }
            }
        }

        public void LogException(Exception e)
        {
            var msg = e.Message + Environment.NewLine + e.StackTrace;
            Append(msg, LogType.Error);
        }

        public void Append(string msg)
        {
            Append(msg, LogType.Info);
        }

        public void Append(string msg, LogType logType)
        {
            // Every exception from writing is discarded, including the IOException raised when
            // another process holds the file open.
            try {
                SafeWriteLog(msg, logType);
            } catch {
            }
        }

        private void SafeWriteLog(string msg, LogType logType)
        {
            lock (_locker) {
                // LogFile is read once, inside the lock, so the existence check and the write use
                // the same path.
                var logFile = this.LogFile;
                // Each entry after the first in a file starts with a newline instead of ending
                // with one; the timestamp, log type and message follow, separated by spaces.
                var rlt = string.Format("{0}{1} {2} {3}", 
                    File.Exists(logFile) ? Environment.NewLine : "",
                    System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                    logType.ToString(),
                    msg);
                using (var fs = File.Open(logFile, FileMode.Append, FileAccess.Write, FileShare.None)) {
                    using (var writer = new StreamWriter(fs, Encoding.UTF8)) {
                        writer.Write(rlt);
                        return;
                    }
                }
            }
        }
    }
}
