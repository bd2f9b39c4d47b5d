/*
 * Checks that a first run fills the saved, encrypted form's country list, sorted by en-US
 * collation, and selects the country of the process locale. It also checks that a later run under
 * another locale keeps that saved list but selects the new locale's country.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using TotalCareSetup.RegistrationView;
using Xunit;

namespace TotalCareSetup.Tests
{
    public class FormTests
    {
        private static RegistrationForm SavedForm(string root)
        {
            // The saved form is read back with the same XmlSerializer type the program writes,
            // after decrypting it from the generated-files folder.
            return (RegistrationForm)new XmlSerializer(typeof(RegistrationForm)).Deserialize(new StringReader(Start.Decrypt(root, "RegistrationForm.xml")));
        }

        [Fact]
        public void TheEmptyCountryListIsFilledSortedWithTheMachinesCountryAndASavedListSelectsIt()
        {
            string root = Start.NewRoot();
            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerDesktop", "next");

            ListFieldType country = SavedForm(root).Country.ListFieldType;
            string[] names = Array.ConvertAll(country.List, entry => entry.DisplayName);
            string[] sorted = (string[])names.Clone();
            // The comparer is culture-aware and case-sensitive (ignoreCase false), so the saved
            // order must match en-US collation rather than ordinal order.
            Array.Sort(sorted, StringComparer.Create(new CultureInfo("en-US"), false));
            Assert.True(names.Length > 100);
            Assert.Equal(sorted, names);
            Assert.Equal("US", country.UserEnteredValue.KeyValuePair.CodifiedValue);
            Assert.Equal("US", country.DefaultCodifiedValue);

            Start.Run(root, "fr_FR.UTF-8", "TCSPIL", "eConsumerDesktop", "next");

            country = SavedForm(root).Country.ListFieldType;
            // An unchanged length shows the list was kept rather than rebuilt, while the selection
            // follows LANG fr_FR to FR.
            Assert.Equal(names.Length, country.List.Length);
            Assert.Equal("FR", country.UserEnteredValue.KeyValuePair.CodifiedValue);
        }
    }
}
