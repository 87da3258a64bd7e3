using System;
using System.Diagnostics;
using System.IO;
using RegawMOD.Android;
using Xunit;

// Device tests read AppSettings too (the pull folder), which the AppSettings collection changes:
// collections run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DroidManager.Tests
{
    /// <summary>
    /// Device tests share the phone stand-in (stubs/device): it puts stubs/device first on PATH and
    /// points DM_DEVICE_ROOT at a fresh temp folder. Environment variables are process-wide, so every
    /// device test class joins this collection and the tests run one at a time, apart from the other
    /// collections (they also change AppSettings).
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class PhoneCollection : ICollectionFixture<PhoneStandIn>
    {
        public const string Name = "Phone stand-in";
    }

    public sealed class PhoneStandIn : IDisposable
    {
        public const string Serial = "STANDIN0001";
        public const string SecondSerial = "STANDIN0002";

        public PhoneStandIn()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "device", "adb")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            StubDir = Path.Combine(dir, "stubs", "device");
            Root = Path.Combine(Path.GetTempPath(), "dm-phones-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PATH", StubDir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("DM_DEVICE_ROOT", Root);
            OnePhone();
        }

        public string StubDir { get; }

        public string Root { get; }

        public void OnePhone()
        {
            Environment.SetEnvironmentVariable("DM_DEVICES", Serial);
        }

        public void TwoPhones()
        {
            Environment.SetEnvironmentVariable("DM_DEVICES", Serial + " " + SecondSerial);
        }

        /// <summary>
        /// Runs a program and returns its standard output (with standard error after it).
        /// </summary>
        public static string Run(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            AndroidController.Instance.Dispose();
            Run("rm", "-rf \"" + Root + "\"");
        }
    }
}
