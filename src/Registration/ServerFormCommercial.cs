/*
 * XmlSerializer classes for the commercial registration request. Each field maps to an element of
 * the same name, and the [XmlElement] arrays serialize as repeated elements with no wrapping
 * element, so the blocks nest just as the request XML does.
 */
using System.Xml.Serialization;

namespace TotalCareSetup.Registration.ServerFormCommercial
{
    // The commercial registration request (ServerFormCommercial.xml, DataToPostToServer.xml).
    public class registrationrequest
    {
        [XmlElement] public header[] header;
        [XmlElement] public payload[] payload;
    }

    public class payload
    {
        [XmlElement] public registration[] registration;
    }

    public class registration
    {
        [XmlElement] public FoundationBlock[] FoundationBlock;
        [XmlElement] public LibraryBlock[] LibraryBlock;
        [XmlElement] public CustomBlock[] CustomBlock;
    }

    public class FoundationBlock
    {
        /// <summary>
        /// Address and phone fields carry a _bus suffix. Unlike the consumer block, this one has
        /// company_nm and no mobile, wireless or second segment fields.
        /// </summary>
        public string product_create_dt, model_id, prod_serial_id, pers_give_nm, pers_last_nm, email_add_nm,
            company_nm, addr_nm_bus, addr_nm2_bus, addr_city_nm_bus, state_cd_bus, zip_postal_cd_bus, addr_country_cd_bus,
            tele_country_access_cd_bus, tele_city_cd_bus, tele_phone_nr_bus,
            priv_email_cd, priv_phone_cd, priv_postal_cd, segment_nm;
    }

    public class LibraryBlock
    {
        /// <summary>
        /// ind_of_use and job_resp come after the language and OS fields that Locale.GetSystemInfo
        /// also fills.
        /// </summary>
        public string lang_code, operating_system, operating_system_2, ind_of_use, job_resp;
    }

    public class CustomBlock
    {
        /// <summary>
        /// There is no ProductOfferSubBlock here, unlike the consumer CustomBlock.
        /// </summary>
        [XmlElement] public ExtendedRegistrationSubBlock[] ExtendedRegistrationSubBlock;
        [XmlElement] public BrandingSubBlock[] BrandingSubBlock;
    }
}
