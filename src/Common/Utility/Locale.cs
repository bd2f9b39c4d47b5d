/*
 * Builds two XML strings from the system's culture data: a country list headed by the machine's
 * default country, and a registration request. The request carries machine facts from the
 * registry, the UI language and OS version, and a telephone calling code. Both methods walk the
 * same country table, which is rebuilt on each call from every specific culture, so a region
 * shared by several cultures appears only once.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml.Linq;
using PhoneNumbers;

namespace TotalCareSetup.Common.Utility
{
    public static partial class Locale
    {
        // <CListRoot><DefCntr>machine's country</DefCntr><Country><iso/><CName/></Country>...</CListRoot>
        public static string GetCountryList()
        {
            var root = new XElement("CListRoot", new XElement("DefCntr", Utils.TwoLetterCountryCode));
            // Hashtable enumeration has no set order, so the Country elements come out unsorted.
            foreach (RegionInfo country in Countries().Values)
            {
                root.Add(new XElement("Country", new XElement("iso", country.TwoLetterISORegionName), new XElement("CName", country.DisplayName)));
            }
            return root.ToString();
        }

        // The registration request (consumer or commercial, by the base app id) with the system information:
        // the machine's facts, the runtime's OS and language, and the telephone code of the country.
        public static string GetSystemInfo(string countryDisplayName, int baseAppId)
        {
            // Stays "" when no display name matches, and the request then holds an empty code
            // element.
            string teleCountryCode = "";
            foreach (RegionInfo country in Countries().Values)
            {
                // Compared with ==, so the name must match a DisplayName exactly, as
                // GetCountryList gives it out, including case.
                if (country.DisplayName == countryDisplayName)
                {
                    // The library returns the calling code for a region, e.g. "FR" gives 33; for a
                    // region it doesn't know it returns 0, which goes in as "0".
                    teleCountryCode = PhoneNumberUtil.GetInstance().GetCountryCodeForRegion(country.TwoLetterISORegionName).ToString();
                }
            }
            // Only ids 310 and 311 count as consumer; any other id, e.g. 312 or 0, gets the
            // commercial element name tele_country_access_cd_bus.
            bool consumer = baseAppId == 310 || baseAppId == 311;
            // The element names follow the fields of the registrationrequest classes. A missing
            // machine fact becomes an empty element, not an absent one.
            var request = new XElement("registrationrequest",
                new XElement("header", new XElement("source", new XElement("app_id", baseAppId))),
                new XElement("payload", new XElement("registration",
                    new XElement("FoundationBlock",
                        new XElement("model_id", Utils.MachineFact("SystemModel")),
                        new XElement("prod_serial_id", Utils.MachineFact("SerialNumber")),
                        new XElement(consumer ? "tele_country_access_cd" : "tele_country_access_cd_bus", teleCountryCode)),
                    new XElement("LibraryBlock",
                        new XElement("lang_code", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName),
                        new XElement("operating_system", Environment.OSVersion.VersionString),
                        new XElement("operating_system_2", Environment.OSVersion.ServicePack)),
                    new XElement("CustomBlock",
                        new XElement("ExtendedRegistrationSubBlock",
                            new XElement("born_on_dt", Utils.MachineFact("BornOnDate")),
                            new XElement("soft_build", Utils.MachineFact("BuildID")),
                            new XElement("reg_ver", Utils.TCSVersion)),
                        new XElement("BrandingSubBlock",
                            new XElement("brand", Utils.MachineFact("Brand")),
                            new XElement("product_friendly_name", Utils.MachineFact("FriendlyName")))))));
            return request.ToString();
        }

        // The countries that the system knows, by ISO code.
        private static Hashtable Countries()
        {
            // Keyed by two-letter ISO code, so a code seen again overwrites its entry and the last
            // culture read for it wins.
            var countries = new Hashtable();
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                // Specific cultures always name a region, e.g. "fr-CA" and "en-CA" both give CA.
                var country = new RegionInfo(culture.Name);
                // Regions whose ISO name is not two letters are left out of the table.
                if (country.TwoLetterISORegionName.Length == 2)
                {
                    countries[country.TwoLetterISORegionName] = country;
                }
            }
            return countries;
        }
    }
}
