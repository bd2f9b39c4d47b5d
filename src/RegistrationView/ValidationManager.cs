namespace TotalCareSetup.RegistrationView
{
    public static class ValidationManager
    {
        public static string ReturnTruncatedString(string value, int length)
        {
            return value != null && value.Length > length ? value.Substring(0, length) : value;
        }

        public static string ReturnTruncatedString(string value, string length)
        {
            return ReturnTruncatedString(value, int.Parse(length));
        }

        // The value where it is set and fits in the length, else the fallback.
        public static string ReturnAppropiateString(string value, int length, string fallback)
        {
            return string.IsNullOrEmpty(value) || value.Length > length ? fallback : value;
        }
    }
}
