/*
 * Runs the program three times in one root, pressing next, back and later in turn. It checks that
 * only next queues a sending job, and that each press appends one XML event element to
 * Ceement.log.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace TotalCareSetup.Tests
{
    public class ButtonTests
    {
        [Fact]
        public void EachButtonRecordsItsEventAndOnlyNextStartsTheSendingJob()
        {
            string root = Start.NewRoot();
            string jobs = Path.Combine(root, "TotalCareSetup", "GeneratedFiles", "BitsJobs");

            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerDesktop", "next", "FirstName=Ann", "Address1=Main", "ContactByPostal=N");
            // Exactly one job file appears. Deleting the folder lets the later check show that
            // back and later create none.
            Assert.Single(Directory.GetFiles(jobs));
            Directory.Delete(jobs, true);
            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerDesktop", "back");
            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerDesktop", "later");
            Assert.False(Directory.Exists(jobs));

            // Splitting on newlines can leave empty entries, so they are dropped before each line
            // is parsed as its own element.
            XElement[] events = Start.Read(root, "GeneratedFiles/Ceement.log").Split('\n').Where(line => line != "").Select(XElement.Parse).ToArray();
            Assert.Equal(new[] { "RegistrationNext", "RegistrationBack", "RegisterLater" }, events.Select(e => e.Name.LocalName));
            Assert.All(events, e => Assert.Equal("button", (string)e.Attribute("type")));
            // Only the fields given on the command line become attributes of the next event, under
            // request names, alongside type.
            Assert.Equal(new[] { "addr_nm", "pers_give_nm", "priv_postal_cd", "type" }, events[0].Attributes().Select(a => a.Name.LocalName).OrderBy(n => n));
        }
    }
}
