// Stand-in for the Windows Background Intelligent Transfer Service (BITS), which can't be had here.
// A job is kept under its name (a file in BitsJobs of the generated-files folder) until it is done: it copies
// the server's file (file:// or http://127.0.0.1 on this machine) to the local file, then runs
// the program to run, where it exists. A failed transfer leaves the job queued.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace TotalCareSetup.Common.Utility
{
    public static partial class Locale
    {
        public static void CleanBitsJob(string jobName)
        {
            foreach (FileInfo job in BitsJobs().GetFiles(jobName + ".*.job"))
            {
                job.Delete();
            }
        }

        public static void StartBitsJob(string server, string fileToCreateLocally, string exeToRun, string jobName, string arguments)
        {
            string jobFile = Path.Combine(BitsJobs().FullName, jobName + "." + Guid.NewGuid() + ".job");
            File.WriteAllLines(jobFile, new[] { server, fileToCreateLocally, exeToRun, arguments });
            try
            {
                new WebClient().DownloadFile(server, fileToCreateLocally);
            }
            catch (Exception ex)
            {
                CommonLog.AddLogRecord("BITS job " + jobName + " stays queued: " + ex.Message);
                return;
            }
            if (File.Exists(exeToRun))
            {
                Process.Start(exeToRun, arguments).WaitForExit();
            }
            File.Delete(jobFile);
        }

        private static DirectoryInfo BitsJobs()
        {
            return Directory.CreateDirectory(Path.Combine((string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation], "BitsJobs"));
        }
    }
}
