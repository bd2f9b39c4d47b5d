/*
 * Holds program-wide state and helpers. m_GlobalSettings maps eGlobalVariables keys to boxed
 * values that Main stores first, and the typed properties and path helpers read from it, so most
 * of them throw if read before Main has filled it. Machine facts come from a fixed registry key
 * under HKEY_LOCAL_MACHINE and are read anew on each call. The brand, content folders and remapped
 * server values derive from these facts, the UI culture and the data folder.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace TotalCareSetup.Common.Utility
{
    public static class Utils
    {
        /// <summary>
        /// Each key has its own value type: byte arrays for the two cipher keys, strings for the
        /// paths and the offer id, and the enums below for platform, launch mode and reminder.
        /// </summary>
        public enum eGlobalVariables
        {
            TripleDesCipherEncoderIV,
            TripleDesCipherEncoderKey,
            GeneratedFileslocation,
            DataFileslocation,
            AppPlatform,
            AppLaunchMode,
            IsReminder,
            RegistrationOfferID,
            ApplicationDataDirectoryProtected
        }

        public enum ePlatform
        {
            eDesktop,
            eNotebook,
            eNotebookGateway,
            eConsumerDesktop,
            eConsumerNotebook
        }

        public enum eAPPLAUNCHMODES
        {
            TCSPIL,
            Item14TCSRichText,
            IFHReminderUI,
            DeviceDriverInstall,
            PostSoftPaq
        }

        public enum eReminder
        {
            No,
            Yes
        }

        public enum eCompanyBrand
        {
            HP,
            Cyralio
        }

        private const string SystemPropertiesKey = @"SOFTWARE\Velvito-Calmelix\System Properties";

        /// <summary>
        /// Values are stored boxed, so readers must cast to the exact type Main stored.
        /// </summary>
        public static Hashtable m_GlobalSettings = new Hashtable();

        public static DateTime BornDate;

        public static eAPPLAUNCHMODES AppLaunchMode
        {
            get { return (eAPPLAUNCHMODES)m_GlobalSettings[eGlobalVariables.AppLaunchMode]; }
        }

        public static bool IsConsumerMachine
        {
            get
            {
                // Unboxing needs the exact enum type, so the value must have been stored as
                // ePlatform; a missing entry throws.
                var thePlatform = (ePlatform)m_GlobalSettings[eGlobalVariables.AppPlatform];
                return thePlatform == ePlatform.eConsumerDesktop || thePlatform == ePlatform.eConsumerNotebook;
            }
        }

        public static string TCSVersion
        {
            get { return typeof(Utils).Assembly.GetName().Version.ToString(); }
        }

        public static string Locale
        {
            get { return CultureInfo.CurrentUICulture.Name; }
        }

        public static string TwoLetterCountryCode
        {
            // Follows the user's region setting, which can differ from the UI language in Locale.
            get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
        }

        // The machine's brand; a machine whose facts name none is of the company's own brand.
        public static eCompanyBrand CompanyBrand
        {
            get
            {
                string brand = MachineFact("Brand");
                // An empty fact gives the enum's first member. Any other value is parsed ignoring
                // case, so "cyralio" gives Cyralio, and a name outside the enum throws
                // ArgumentException.
                return brand == "" ? eCompanyBrand.HP : (eCompanyBrand)Enum.Parse(typeof(eCompanyBrand), brand, true);
            }
        }

        // A value of the machine's System Properties key; "" where it is missing.
        public static string MachineFact(string name)
        {
            // Opened read-only on every call. In a 32-bit process on 64-bit Windows,
            // HKEY_LOCAL_MACHINE reads go through registry redirection.
            RegistryKey facts = Registry.LocalMachine.OpenSubKey(SystemPropertiesKey);
            if (facts == null)
            {
                return "";
            }
            // The as cast turns a value of another registry type, such as a DWORD, into null, so
            // it is returned as "".
            var value = facts.GetValue(name) as string;
            facts.Close();
            return value ?? "";
        }

        public static string LocalizedContentPath(string pillar)
        {
            // E.g. pillar "Help" under UI culture fr-FR gives Data\Help\fr-FR if that folder
            // exists; otherwise it gives Data\Help\en-US, which is not checked.
            string pillarPath = Path.Combine((string)m_GlobalSettings[eGlobalVariables.DataFileslocation], pillar);
            string localePath = Path.Combine(pillarPath, Locale);
            return Directory.Exists(localePath) ? localePath : Path.Combine(pillarPath, "en-US");
        }

        public static string ReMapAttributeToSendToServer(string attribute, string value)
        {
            var map = new XmlDocument();
            // The map is loaded from disk on every call, and a missing or malformed file throws.
            map.Load(Path.Combine((string)m_GlobalSettings[eGlobalVariables.DataFileslocation], "ReMapAttributes.xml"));
            foreach (XmlElement entry in map.SelectNodes("/ReMap/Attribute"))
            {
                // The first entry matching both name and value wins; with no match the result is
                // "".
                if (entry.GetAttribute("name") == attribute && entry.GetAttribute("value") == value)
                {
                    return entry.InnerText;
                }
            }
            return "";
        }
    }
}
