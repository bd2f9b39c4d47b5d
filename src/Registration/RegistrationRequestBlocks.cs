using System.Xml.Serialization;

namespace TotalCareSetup.Registration
{
    // The parts that the consumer and the commercial registration requests share.
    public class header
    {
        [XmlElement] public source[] source;
    }

    public class source
    {
        public string app_id;
    }

    public class ExtendedRegistrationSubBlock
    {
        public string born_on_dt, soft_build, reg_ver;
    }

    public class BrandingSubBlock
    {
        public string brand, product_friendly_name;
    }
}
