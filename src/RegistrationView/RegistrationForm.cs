/*
 * The data model of the registration form. RegistrationForm names each field as a FieldType
 * property, and a FieldType holds either a SingleFieldType, with a text value, a maximum length
 * and a display flag, or a ListFieldType, with its KeyValuePair choices and the selected one. Main
 * sets fields by property name through reflection, so renaming a property renames the command-line
 * argument that reaches it. Lengths and display flags stay strings as given.
 */
namespace TotalCareSetup.RegistrationView
{
    // The registration form (RegistrationForm.xml): each field is a single (text) field or a list field.
    // "TCS10092004" in a value means that nothing is entered.
    public class RegistrationForm
    {
        /// <summary>
        /// The property names double as Main's Field=value argument names, e.g. Address1=value.
        /// </summary>
        public FieldType Address1 { get; set; }
        public FieldType Address2 { get; set; }
        public FieldType City { get; set; }
        public FieldType CompanyName { get; set; }
        public FieldType ContactByEmail { get; set; }
        public FieldType ContactByMobile { get; set; }
        public FieldType ContactByPhone { get; set; }
        public FieldType ContactByPostal { get; set; }
        public FieldType Country { get; set; }
        public FieldType Email { get; set; }
        public FieldType FirstName { get; set; }
        public FieldType Industry { get; set; }
        public FieldType JobResponsibility { get; set; }
        public FieldType LastName { get; set; }
        public FieldType PhoneAreaCode { get; set; }
        public FieldType PhoneIsMobile { get; set; }
        public FieldType PhoneNumber { get; set; }
        public FieldType PurchaseLocation { get; set; }
        public FieldType State { get; set; }
        public FieldType StateList { get; set; }
        public FieldType Usage { get; set; }
        public FieldType ZipCode { get; set; }
    }

    public class FieldType
    {
        /// <summary>
        /// Main reads SingleFieldType first and takes a null one to mean a list field, whose
        /// ListFieldType it then uses.
        /// </summary>
        public SingleFieldType SingleFieldType { get; set; }
        public ListFieldType ListFieldType { get; set; }
    }

    public class SingleFieldType
    {
        /// <summary>
        /// The internal backing fields let code in this assembly set values directly; the
        /// properties only pass them through.
        /// </summary>
        internal string userEnteredValueField;
        /// <summary>
        /// Stays a string, so a non-numeric value fails only when something parses it as an int.
        /// </summary>
        internal string maxLengthField;
        internal string showInUIField;

        public string UserEnteredValue
        {
            get { return userEnteredValueField; }
            set { userEnteredValueField = value; }
        }

        public string MaxLength
        {
            get { return maxLengthField; }
            set { maxLengthField = value; }
        }

        public string ShowInUI
        {
            get { return showInUIField; }
            set { showInUIField = value; }
        }
    }

    public class ListFieldType
    {
        /// <summary>
        /// The choices; Main sets UserEnteredValue to the one whose CodifiedValue matches.
        /// </summary>
        internal KeyValuePair[] listField;
        internal ListFieldTypeUserEnteredValue userEnteredValueField;
        /// <summary>
        /// Holds a whole selection of the same shape as UserEnteredValue, while
        /// DefaultCodifiedValue keeps only a code.
        /// </summary>
        internal ListFieldTypeUserEnteredValue defualtValueField;
        internal string defaultCodifiedValueField;
        internal string showInUIField;

        public KeyValuePair[] List
        {
            get { return listField; }
            set { listField = value; }
        }

        /// <summary>
        /// Main gives it a new wrapper each time it sets a list field.
        /// </summary>
        public ListFieldTypeUserEnteredValue UserEnteredValue
        {
            get { return userEnteredValueField; }
            set { userEnteredValueField = value; }
        }

        public ListFieldTypeUserEnteredValue DefualtValue
        {
            get { return defualtValueField; }
            set { defualtValueField = value; }
        }

        public string DefaultCodifiedValue
        {
            get { return defaultCodifiedValueField; }
            set { defaultCodifiedValueField = value; }
        }

        public string ShowInUI
        {
            get { return showInUIField; }
            set { showInUIField = value; }
        }
    }

    public class ListFieldTypeUserEnteredValue
    {
        /// <summary>
        /// Points to an entry of the list, or is null when no code matched.
        /// </summary>
        public KeyValuePair KeyValuePair { get; set; }
    }

    public class KeyValuePair
    {
        /// <summary>
        /// CodifiedValue is what Main matches against; DisplayName is what SortCountry orders by.
        /// </summary>
        internal string codifiedValueField;
        internal string displayNameField;

        public string CodifiedValue
        {
            get { return codifiedValueField; }
            set { codifiedValueField = value; }
        }

        public string DisplayName
        {
            get { return displayNameField; }
            set { displayNameField = value; }
        }
    }
}
