/*
 * Checks the background sending job. Repeated next runs keep a single queued job while no server
 * folder exists. Once a ping file and an executable are in place, the next run empties the queue,
 * copies the ping into RegData and launches the program. An existing confirmation file stops any
 * job from being created.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TotalCareSetup.Tests
{
    public class SendTests
    {
        [Fact]
        public void TheJobStaysQueuedWhileTheServerIsUnreachableThenFetchesAndRunsTheProgram()
        {
            string root = Start.NewRoot();
            string jobs = Path.Combine(root, "TotalCareSetup/GeneratedFiles/BitsJobs");

            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerDesktop", "next");
            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerDesktop", "next");
            // The second next run does not add a second job to the queue.
            Assert.Single(Directory.GetFiles(jobs));

            Directory.CreateDirectory(Path.Combine(root, "TotalCareSetup/RegistrationServer"));
            File.WriteAllText(Path.Combine(root, "TotalCareSetup/RegistrationServer/RegistrationPing.xml"), "<ping />");
            string program = Path.Combine(root, "TotalCareSetup/RegistrationPing.exe");
            // A shell script under the expected .exe name, made executable so the run can launch
            // it here; it leaves a file named ran beside itself as proof.
            File.WriteAllText(program, "#!/bin/sh\ntouch \"$(dirname \"$0\")/ran\"\n");
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerDesktop", "next");

            Assert.Empty(Directory.GetFiles(jobs));
            Assert.Equal("<ping />", Start.Read(root, "RegData/RegistrationPing.xml"));
            Assert.True(File.Exists(Path.Combine(root, "TotalCareSetup/ran")));
        }

        [Fact]
        public void NoJobStartsOnceTheRegistrationIsConfirmed()
        {
            string root = Start.NewRoot();
            Directory.CreateDirectory(Path.Combine(root, "TotalCareSetup/RegData"));
            // An empty file suffices, since only the presence of the confirmation is tested.
            File.WriteAllText(Path.Combine(root, "TotalCareSetup/RegData/RegConfirmation.xml"), "");

            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerDesktop", "next");

            Assert.False(Directory.Exists(Path.Combine(root, "TotalCareSetup/GeneratedFiles/BitsJobs")));
        }
    }
}
