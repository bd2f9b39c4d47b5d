using System;
using System.Diagnostics;
using System.IO;
using TotalCareSetup.Common.Utility;
using Xunit;

namespace TotalCareSetup.Tests
{
    // Runs the start in its own process, with its own folders (ProgramData) and registry folder under root.
    internal static class Start
    {
        public static string NewRoot()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tcs-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        public static void Run(string root, string lang, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TotalCareSetup.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Join("\" \"", args) + "\"");
            info.UseShellExecute = false;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["LANG"] = lang;
            info.EnvironmentVariables["ProgramData"] = root;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
            // No collection during a run: a file that the program leaves open stays locked, as it may on Windows.
            info.EnvironmentVariables["MONO_GC_PARAMS"] = "nursery-size=256m";
            using (Process start = Process.Start(info))
            {
                start.WaitForExit();
                Assert.Equal(0, start.ExitCode);
            }
        }

        // A file of the folder TotalCareSetup under root.
        public static string Read(string root, string file)
        {
            return File.ReadAllText(Path.Combine(root, "TotalCareSetup", file));
        }

        // An encrypted file of the generated-files folder, decrypted.
        public static string Decrypt(string root, string file)
        {
            return new CTripleDES(Program.TripleDesCipherEncoderKey, Program.TripleDesCipherEncoderIV).Decrypt(Read(root, "GeneratedFiles/" + file));
        }
    }
}
