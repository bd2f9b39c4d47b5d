/*
 * Keeps the maximum lengths of three request fields as read-only application settings, in one
 * shared, synchronized instance. Each getter casts the stored setting to int, and when the config
 * file sets none, the attribute's string default is converted to that type. The names pair with
 * the model_id, prod_serial_id and tele_country_access_cd elements of the request.
 */
namespace TotalCareSetup.RegistrationView
{
    // The lengths that the registration server takes, in the settings designer's form.
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class RegistrationSettings : global::System.Configuration.ApplicationSettingsBase
    {
        private static RegistrationSettings defaultInstance = ((RegistrationSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new RegistrationSettings())));

        public static RegistrationSettings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int model_id_len
        {
            get { return ((int)(this["model_id_len"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int prod_serial_id_len
        {
            get { return ((int)(this["prod_serial_id_len"])); }
        }

        /// <summary>
        /// Three digits covers every international calling code, e.g. 1 or 355.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int tele_country_access_cd_len
        {
            get { return ((int)(this["tele_country_access_cd_len"])); }
        }
    }
}
