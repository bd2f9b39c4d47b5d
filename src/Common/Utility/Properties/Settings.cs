/*
 * Gives the application-scoped settings as read-only strings through one shared, synchronized
 * instance. Each getter reads the value from the config file, or the default in its attribute when
 * the file sets none. The path defaults hold unexpanded variables such as %ProgramData%, so
 * readers pass them through Environment.ExpandEnvironmentVariables, as Main and RegistrationPing
 * do. The job name is the only value RegistrationPing passes on without expanding it.
 */
namespace TotalCareSetup.Common.Utility.Properties
{
    // The program's settings, in the settings designer's form; the paths expand environment variables.
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized; the
        /// instance is made once, with the class.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Application scope makes these settings read-only at run time, hence getters only; they
        /// change only through the config file.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"%ProgramData%\TotalCareSetup\RegData")]
        public string PathRegData
        {
            get { return ((string)(this["PathRegData"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"%ProgramData%\TotalCareSetup\GeneratedFiles")]
        public string PathGeneratedFiles
        {
            get { return ((string)(this["PathGeneratedFiles"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"%ProgramData%\TotalCareSetup\Protected")]
        public string PathApplicationDataProtected
        {
            get { return ((string)(this["PathApplicationDataProtected"])); }
        }

        /// <summary>
        /// A path relative to a registry hive; Main creates it under HKEY_LOCAL_MACHINE, or opens
        /// it if it already exists.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"SOFTWARE\Velvito-Calmelix\TotalCareSetup")]
        public string RegKeyHPSetup
        {
            get { return ((string)(this["RegKeyHPSetup"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RegistrationSubsetInfo")]
        public string RegValueSubsetInfo
        {
            get { return ((string)(this["RegValueSubsetInfo"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("file://%ProgramData%/TotalCareSetup/RegistrationServer/RegistrationPing.xml")]
        public string RegistrationPingServer
        {
            get { return ((string)(this["RegistrationPingServer"])); }
        }

        /// <summary>
        /// Lies under the RegData folder, which Main creates, so the downloaded file has a folder
        /// to go into.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"%ProgramData%\TotalCareSetup\RegData\RegistrationPing.xml")]
        public string RegistrationPingFileToCreateLocally
        {
            get { return ((string)(this["RegistrationPingFileToCreateLocally"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"%ProgramData%\TotalCareSetup\RegistrationPing.exe")]
        public string RegistrationPingEXEToRun
        {
            get { return ((string)(this["RegistrationPingEXEToRun"])); }
        }

        /// <summary>
        /// A plain name, not a path, so RegistrationPing returns it without expanding it.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("TCSRegistrationPing")]
        public string RegistrationPingJobName
        {
            get { return ((string)(this["RegistrationPingJobName"])); }
        }
    }
}
