/*
 * XmlSerializer classes for the consumer registration request. Each field maps to an element of
 * its name, and the [XmlElement] arrays serialize as repeated unwrapped elements, so the blocks
 * nest just as the request XML does.
 */
using System.Xml.Serialization;

namespace TotalCareSetup.Registration.ServerFormConsumer
{
    // The consumer registration request (ServerFormConsumer.xml, DataToPostToServer.xml).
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
        /// Address and phone fields have no suffix. GetSystemInfo writes tele_country_access_cd,
        /// the one here, only for app ids 310 and 311.
        /// </summary>
        public string product_create_dt, model_id, prod_serial_id, pers_give_nm, pers_last_nm, email_add_nm,
            addr_nm, addr_nm2, addr_city_nm, state_cd, zip_postal_cd, addr_country_cd,
            tele_country_access_cd, tele_city_cd, tele_phone_nr, mobile_country_access_cd, mobile_phone_nr,
            priv_email_cd, priv_phone_cd, priv_postal_cd, priv_wireless_device, segment_nm, segment_nm2;
    }

    public class LibraryBlock
    {
        public string lang_code, operating_system, operating_system_2, pur_loc1;
    }

    public class CustomBlock
    {
        [XmlElement] public ExtendedRegistrationSubBlock[] ExtendedRegistrationSubBlock;
        /// <summary>
        /// XmlSerializer writes fields in declaration order, so the product offer comes between the
        /// extended registration and the branding sub-blocks.
        /// </summary>
        [XmlElement] public ProductOfferSubBlock[] ProductOfferSubBlock;
        [XmlElement] public BrandingSubBlock[] BrandingSubBlock;
    }

    public class ProductOfferSubBlock
    {
        /// <summary>
        /// Both values are plain strings; nothing here checks their format.
        /// </summary>
        public string product_offer_id, product_offer_id_creation_date;
    }
}
