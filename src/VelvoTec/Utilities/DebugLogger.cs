/*
 * Appends timestamped lines to one debug log shared by every caller. The lock keeps lines written
 * from different threads from interleaving. Any error, including one while creating the folder, is
 * swallowed, so logging never throws.
 */
using System;
using System.IO;

namespace VelvoTec.Utilities
{
    /// <summary>
    /// Appends to debug.log in the local VelvoTec folder; a failure to write is ignored.
    /// </summary>
    public static class DebugLogger
    {
        private static readonly object _lock = new object();

        public static void Log(string message)
        {
            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(ProfileStorage.LocalDataPath);
                    File.AppendAllText(Path.Combine(ProfileStorage.LocalDataPath, "debug.log"),
                        $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
                }
            }
            catch
            {
            }
        }

        public static void LogException(string context, Exception ex)
        {
            Log($"ERROR in {context}: {ex}");
        }
    }
}
