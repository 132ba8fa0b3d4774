using System;
using System.IO;

namespace WelviLin.Desktop
{
    internal static partial class DesktopDiagnostics
    {
        /// <summary>
        /// Appends one entry to the log. The log is the last fallback, so a log that cannot be
        /// written is skipped rather than thrown.
        /// </summary>
        internal static void Write(string heading, string text)
        {
            lock (Gate)
            {
                try
                {
                    Directory.CreateDirectory(LogDirectory);
                    File.AppendAllText(
                        LogPath,
                        $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {heading}{Environment.NewLine}{text}{Environment.NewLine}");
                }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
