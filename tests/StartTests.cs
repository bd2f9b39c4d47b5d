/*
 * Runs the program as in the readme and checks that the request carries the given first name and
 * that the log holds exactly one exception, a CryptographicException.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace TotalCareSetup.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheReadmeRunFinishesAndLogsOnlyThePlaceholderSubsetKeyFault()
        {
            string root = Start.NewRoot();
            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerNotebook", "next", "FirstName=Ann", "LastName=Lee");

            Assert.Contains("<pers_give_nm>Ann</pers_give_nm>", Start.Decrypt(root, "DataToPostToServer.xml"));
            // The pattern matches dotted type names ending in "Exception:", counting each logged
            // exception once.
            MatchCollection exceptions = Regex.Matches(Start.Read(root, "GeneratedFiles/TCSLog.txt"), @"[\w.]+Exception:");
            Assert.Single(exceptions);
            Assert.Equal("System.Security.Cryptography.CryptographicException:", exceptions[0].Value);
        }
    }
}
