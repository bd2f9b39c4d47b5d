namespace TotalCareSetup.Registration
{
    // The subset of the consumer registration that is kept in RegistrationSubset.xml.
    public class HPRegistration
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Country { get; set; }
    }
}
