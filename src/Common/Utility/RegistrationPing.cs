/*
 * Gives the registration ping's server, local file and program path from the settings, with
 * environment variables expanded on each read, and its job name as stored. These four values match
 * the parameters of Locale.StartBitsJob.
 */
using System;
using TotalCareSetup.Common.Utility.Properties;

namespace TotalCareSetup.Common.Utility
{
    // The BITS job that sends the registration, from the settings, environment variables expanded.
    public static class RegistrationPing
    {
        public static string Server
        {
            get { return Environment.ExpandEnvironmentVariables(Settings.Default.RegistrationPingServer); }
        }

        public static string FileToCreateLocally
        {
            get { return Environment.ExpandEnvironmentVariables(Settings.Default.RegistrationPingFileToCreateLocally); }
        }

        public static string EXEToRun
        {
            get { return Environment.ExpandEnvironmentVariables(Settings.Default.RegistrationPingEXEToRun); }
        }

        public static string JobName
        {
            get { return Settings.Default.RegistrationPingJobName; }
        }
    }
}
