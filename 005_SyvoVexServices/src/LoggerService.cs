/*
 * Static log shared by every caller in the process, with all access going through one lock. Init
 * picks a timestamped file under the user data folder, or an in-memory store if that fails. Finish
 * swaps in a dummy store and deletes the file. Init must run before LogInfo, because the store is
 * null until then.
 */
using System;
using System.IO;

namespace SyvoVex.Services
{
    public static class LoggerService
    {
        private const string _braledorLogsPrefix = "BraledorAuth";
        private static IZenvatroLogStorage _logStorage;
        private static string _logFilePath;

        private static readonly object _lockObject = new object();
        public static string OutputDirectory
        {
            get
            {
                var filePath = RegistryService.UserDataFolderPath;
                return filePath;
            }
        }

        public static void Init(string logsPrefix = null)
        {

            lock (_lockObject)
            {
                try
                {
                    // The name is the prefix, an underscore, a yyyyMMddHHmmssffff timestamp and
                    // ".log", so Init calls made a ten-thousandth of a second or more apart start
                    // different files.
                    var logFileName = $"{logsPrefix ?? _braledorLogsPrefix}_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".log";
                    _logFilePath = Path.Combine(OutputDirectory, logFileName);
                    _logStorage = new FileLogStorage(_logFilePath);
                }
                catch (Exception ex)
                {
                    _logStorage = new StringBuilderLogStorage();
                    // Runs while the lock is held. Monitor locks are re-entrant, so the nested
                    // lock in LogInfo does not deadlock.
                    LogException(ex);
                }
            }
        }


        public static void Finish()
        {
            try
            {
                lock (_lockObject)
                {
                    _logStorage = new DummyLogStorage();
                }
                // The file is deleted outside the lock, and any error here is swallowed.
                if (!string.IsNullOrEmpty(_logFilePath) && File.Exists(_logFilePath))
                {
                    File.Delete(_logFilePath);
                }
            }
            catch { }
        }
        public static string GetLog()
        {
            lock (_lockObject)
            {
                return _logStorage.GetLog();
            }
        }

        public static void LogInfo(string message)
        {
            lock (_lockObject)
            {
                // Each line starts with the managed thread id and an HH-mm-ss:ffff time.
                _logStorage.AppendLine($"{System.Threading.Thread.CurrentThread.ManagedThreadId} : {DateTime.Now.ToString("HH-mm-ss:ffff")} : {message}");
            }
        }

        public static void LogException(Exception e)
        {
            var message = $"{e.Message}{Environment.NewLine}{e.StackTrace}";
            var baseException = e.GetBaseException();
            // When the exception wraps another, the innermost exception's message and stack trace
            // are appended as well.
            if (e != baseException)
            {
                message += $"{Environment.NewLine}Base Exception:{Environment.NewLine}{baseException.Message}{Environment.NewLine}{baseException.StackTrace}";
            }
            LogInfo(message);
        }
    }

}
