/*
 * Tests the globals built on AppSettings: saving and reloading, the folders derived from
 * PullDirectory and the backup-folder check. It also covers LogWriter's error and log files, UI
 * strings looked up by culture, the init.d sample scripts, the Send To registry entry and
 * UsageMonitor's tracking switch. The class belongs to the AppSettings collection, so xUnit does
 * not run it alongside the other classes in that collection. Each test restores in finally
 * whatever it changed in AppSettings.Default.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DroidManager.Core;
using DroidManager.Core.Classes.Base;
using EQATEC.Analytics.Monitor;
using Microsoft.Win32;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace DroidManager.Tests
{
    /// <summary>
    /// Settings, the globals that hang off them, the UI string table and the usage monitor. Every
    /// test puts back what it changes in AppSettings.Default.
    /// </summary>
    [Collection("AppSettings")]
    public class GlobalsTests
    {
        static AppSettings Settings => AppSettings.Default;

        /// <summary>
        /// Unique path under the system temp folder that doesn't exist yet; tests create it only
        /// where they need it.
        /// </summary>
        static string NewTempDir() => Path.Combine(Path.GetTempPath(), "dm-test-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void SavedSettingsAreReadByTheNextStartAndReloadDropsUnsavedOnes()
        {
            string old = Settings.PullDirectory;
            string saved = NewTempDir();
            try
            {
                // Settings the save does not change come back as they were, defaults included.
                var expected = Settings.Properties.Cast<SettingsProperty>().ToDictionary(p => p.Name, p => Settings[p.Name]);
                Settings.PullDirectory = saved;
                expected["PullDirectory"] = saved;
                Settings.Save();
                // A new instance reads what Save stored, as the next start of the program would.
                AppSettings next = new AppSettings();
                foreach (var setting in expected)
                    Assert.Equal(setting.Value, next[setting.Key]);

                Settings.PullDirectory = "not saved";
                // Reload drops the unsaved value and reads the saved one again.
                Settings.Reload();
                Assert.Equal(saved, Settings.PullDirectory);
            }
            finally
            {
                Settings.PullDirectory = old;
                // Saved again so the stored value goes back to what it was.
                Settings.Save();
            }
        }

        [Fact]
        public void FoldersFollowPullDirectoryAndAreCreatedOnlyOnceItIsChosen()
        {
            string old = Settings.PullDirectory;
            string root = NewTempDir();
            try
            {
                // With -1 as PullDirectory, CreateDefaultDirs must create nothing, not even a
                // relative folder named -1.
                Settings.PullDirectory = "-1";
                GlobalVariables.CreateDefaultDirs();
                Assert.False(Directory.Exists(Path.GetFullPath("-1")));

                Settings.PullDirectory = root;
                // The folder paths are computed from PullDirectory on each read, so they follow a
                // change made at any time.
                Assert.Equal(Path.Combine(root, "Temp"), GlobalVariables.Folder_Temp);
                Assert.Equal(Path.Combine(root, "Logs"), GlobalVariables.Folder_LogAndError);
                GlobalVariables.CreateDefaultDirs();
                Assert.True(Directory.Exists(GlobalVariables.Folder_Temp));
                Assert.True(Directory.Exists(GlobalVariables.Folder_LogAndError));
                Assert.True(Directory.Exists(GlobalVariables.Folder_BuildPropFile));
            }
            finally
            {
                Settings.PullDirectory = old;
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }

        [Fact]
        public void BackupDirCountsOnlyWhenChosenAndPresent()
        {
            string old = Settings.DefaultAPPBackupDir;
            string dir = NewTempDir();
            try
            {
                Settings.DefaultAPPBackupDir = (string)Settings.Properties["DefaultAPPBackupDir"].DefaultValue;
                // False for the default value even before any folder is checked, then false for a
                // chosen folder that doesn't exist yet.
                Assert.False(GlobalVariables.CheckBackupDir());
                Settings.DefaultAPPBackupDir = dir;
                Assert.False(GlobalVariables.CheckBackupDir());
                Directory.CreateDirectory(dir);
                Assert.True(GlobalVariables.CheckBackupDir());
            }
            finally
            {
                Settings.DefaultAPPBackupDir = old;
                if (Directory.Exists(dir)) Directory.Delete(dir);
            }
        }

        [Fact]
        public void ErrorsAndLogsAreAppendedToTheLogFolderAndAFailedWriteIsDropped()
        {
            string old = Settings.PullDirectory;
            string root = NewTempDir();
            try
            {
                Settings.PullDirectory = root;
                // Passing null for the exception and the three-argument form are both accepted;
                // entries are appended in call order, as the regex over the whole file shows.
                Core.LogWriter.WriteError("disk full", "Pulling Files", "Stack Trace:", null);
                Core.LogWriter.WriteError("second", "Refreshing Device List");
                Core.LogWriter.WriteLog("system/app/", "3/10", "Current Entry: system/app/");
                string errors = File.ReadAllText(Path.Combine(GlobalVariables.Folder_LogAndError, "Error.txt"));
                Assert.Matches("(?s)disk full.*Pulling Files.*Stack Trace:.*second.*Refreshing Device List", errors);
                Assert.Contains("Current Entry: system/app/", File.ReadAllText(Path.Combine(GlobalVariables.Folder_LogAndError, "Log.txt")));

                // The log folder cannot be made under a file: nothing is written and nothing thrown.
                File.WriteAllText(Path.Combine(root, "file"), "");
                Settings.PullDirectory = Path.Combine(root, "file");
                // Passes as long as no exception escapes.
                Core.LogWriter.WriteError("lost", "Nowhere", "Stack Trace:");
            }
            finally
            {
                Settings.PullDirectory = old;
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }

        [Fact]
        public void UIStringsComeFromTheTableInTheChosenCulture()
        {
            CultureInfo old = LocalizeDictionary.Instance.Culture;
            try
            {
                LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("en");
                Assert.Equal("Settings saved.", GlobalVariables.GetUIString("Header_SettingsSaved"));
                // A language offered in Settings reads its own table, built beside the program.
                LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("de");
                Assert.Equal("Einstellungen gespeichert.", GlobalVariables.GetUIString("Header_SettingsSaved"));
                // An unknown key comes back unchanged, which the next test uses to detect keys
                // without text.
                Assert.Equal("No_Such_Key", GlobalVariables.GetUIString("No_Such_Key"));
            }
            finally
            {
                LocalizeDictionary.Instance.Culture = old;
            }
        }

        [Fact]
        public void EveryKeyTheProgramPassesHasText()
        {
            // Five levels up from the test output folder is expected to reach the repository's src
            // folder; every literal key passed to GetUIString is collected from its sources.
            string src = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src");
            var keys = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "GetUIString\\(\"([^\"]+)\"\\)").Cast<Match>())
                .Select(m => m.Groups[1].Value).Distinct().ToList();
            // Keeps the check below from passing on an empty list if the path or pattern matches
            // nothing.
            Assert.True(keys.Count > 100);
            Assert.DoesNotContain(keys, k => GlobalVariables.GetUIString(k) == k);
        }

        [Fact]
        public void InitdSamplesAreShellScriptsBuiltInAndBesideTheProgram()
        {
            string folder = Path.Combine(GlobalVariables.ProgramDirectory, "Initd_Scripts");
            // Every static byte[] resource counts as an init.d sample, and the count must match
            // the files beside the program.
            var samples = typeof(Properties.Resources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(byte[])).ToList();
            Assert.Equal(9, samples.Count);
            Assert.Equal(9, Directory.GetFiles(folder).Length);
            foreach (PropertyInfo sample in samples)
            {
                byte[] script = (byte[])sample.GetValue(null);
                Assert.StartsWith("#!/system/bin/sh\n", System.Text.Encoding.ASCII.GetString(script));
                // The shebang must end in a bare LF, and no CR may appear anywhere in the script.
                Assert.DoesNotContain((byte)'\r', script);
                // The resource's name minus its first character is the file name in Initd_Scripts.
                Assert.Equal(File.ReadAllBytes(Path.Combine(folder, sample.Name.Substring(1))), script);
            }
        }

        [Fact]
        public void SendToEntryRunsThisProgramWithTheFile()
        {
            // Mono keeps the user's registry in files (~/.mono/registry): an entry left there by an
            // earlier run is removed first.
            const string entry = @"Software\Classes\*\shell\Send To Android";
            // false makes the delete quiet when no entry is there.
            Registry.CurrentUser.DeleteSubKeyTree(entry, false);
            Registrey_Values.SendToContextMenuItem();
            using (RegistryKey command = Registry.CurrentUser.OpenSubKey(entry + @"\command"))
                Assert.Equal("\"" + typeof(AppSettings).Assembly.Location + "\" -s \"%1\"", command.GetValue(""));
            Registry.CurrentUser.DeleteSubKeyTree(entry);
        }

        /// <summary>
        /// Reads the private monitor field, which is null when no AnalyticsMonitor was created.
        /// </summary>
        static AnalyticsMonitor MonitorOf(UsageMonitor usage) =>
            (AnalyticsMonitor)typeof(UsageMonitor).GetField("monitor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(usage);

        [Fact]
        public void UsageMonitorReportsWhileTrackingIsOn()
        {
            bool old = Settings.EnableTracking;
            try
            {
                Settings.EnableTracking = true;
                using (UsageMonitor usage = new UsageMonitor())
                {
                    AnalyticsMonitor monitor = MonitorOf(usage);
                    usage.TrackFeature("Device.Search");
                    usage.CancelFeatureTracking("Device.Nandroid");
                    usage.StopFeatureTracking("Device.Search");
                    usage.TrackException(new IOException("disk full"));
                    // Switched off while running: feature events stop, exceptions are still reported.
                    Settings.EnableTracking = false;
                    usage.TrackFeature("Device.Fastboot");
                    usage.TrackException(new InvalidOperationException("late"));
                    // Events are recorded in call order with a kind prefix; the Fastboot feature
                    // tracked after switching off is absent.
                    Assert.Equal(new[] { "Feature: Device.Search", "FeatureCancel: Device.Nandroid", "FeatureStop: Device.Search",
                                         "Exception: disk full", "Exception: late" }, monitor.Events);
                    usage.StopMonitor();
                    Assert.False(monitor.IsStarted);
                }
            }
            finally
            {
                Settings.EnableTracking = old;
            }
        }

        [Fact]
        public void UsageMonitorCreatesNoMonitorWhileTrackingIsOff()
        {
            bool old = Settings.EnableTracking;
            try
            {
                Settings.EnableTracking = false;
                using (UsageMonitor usage = new UsageMonitor())
                {
                    // Turning tracking on after construction still creates no monitor, and the
                    // calls below must not throw while it is null.
                    Settings.EnableTracking = true;
                    usage.TrackFeature("Device.Search");
                    usage.TrackException(new IOException("disk full"));
                    usage.StopMonitor();
                    Assert.Null(MonitorOf(usage));
                }
            }
            finally
            {
                Settings.EnableTracking = old;
            }
        }
    }
}
