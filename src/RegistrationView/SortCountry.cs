using System.Collections;

namespace TotalCareSetup.RegistrationView
{
    // Orders the country list's entries by display name.
    public class SortCountry : IComparer
    {
        public int Compare(object x, object y)
        {
            return string.Compare(((KeyValuePair)x).DisplayName, ((KeyValuePair)y).DisplayName);
        }
    }
}
