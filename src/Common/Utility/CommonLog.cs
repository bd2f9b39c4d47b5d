/*
 * Turns an exception or a message into one timestamped entry and appends it to TCSLog.txt, in the
 * folder that Main stores in the global settings; that setting must be set before anything logs.
 */
using System;
using System.IO;

namespace TotalCareSetup.Common.Utility
{
    // Appends to the program's log file, TCSLog.txt in the generated-files folder.
    public static class CommonLog
    {
        public static void AddLogRecord(Exception ex)
        {
            AddLogRecord(ex, ex.Message);
        }

        public static void AddLogRecord(Exception ex, string message)
        {
            // The exception's ToString follows on a new line, so an entry with a stack trace spans
            // several lines of the file.
            AddLogRecord(message + Environment.NewLine + ex);
        }

        public static void AddLogRecord(string message)
        {
            string logFile = Path.Combine((string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation], "TCSLog.txt");
            // The "s" format gives local time as yyyy-MM-ddTHH:mm:ss, with no time zone.
            File.AppendAllText(logFile, DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
        }
    }
}
