/*
 * Tests backups kept in the phone's Droid_Manager/BackUp folder. One is made by CreateBackUp from
 * an app's data folder, then restored, pulled to the PC and deleted; the other is a local zip that
 * is pushed and unpacked over the phone's file tree. The constructor resets PhoneStandIn to one
 * phone, and files are read and changed directly in its per-serial fs folder to see the phone's
 * side.
 */
using System.IO;
using System.Linq;
using Ionic.Zip;
using Xunit;

namespace DroidManager.Tests
{
    /// <summary>
    /// The backups kept on the phone, as the RestoreBackUp window and the ViewBackUp control handle
    /// them. ViewBackUp copies to AppSettings.PullDirectory, which is set here and put back.
    /// </summary>
    [Collection(PhoneCollection.Name)]
    public class PhoneBackUpTests
    {
        private const string BackUpDir = "/sdcard/Droid_Manager/BackUp";
        private readonly PhoneStandIn phones;

        public PhoneBackUpTests(PhoneStandIn phones)
        {
            this.phones = phones;
            phones.OnePhone();
        }

        [Fact]
        public void BackupOnThePhoneIsRestoredCopiedToThePcAndDeleted()
        {
            string oldPull = AppSettings.Default.PullDirectory;
            bool oldOpen = AppSettings.Default.OpenPullDirectory;
            try
            {
                // Pulls go to a pc folder under the fixture root, set before the AdbManager is
                // made.
                AppSettings.Default.PullDirectory = Path.Combine(phones.Root, "pc");
                AppSettings.Default.OpenPullDirectory = false;
                Directory.CreateDirectory(AppSettings.Default.PullDirectory);
                AdbManager adb = new AdbManager(true);
                string data = Path.Combine(phones.Root, PhoneStandIn.Serial, "fs", "data", "data", "com.example.keep");
                Directory.CreateDirectory(data);
                File.WriteAllText(Path.Combine(data, "notes.txt"), "kept");
                adb.CreateBackUp("com.example.keep");
                // The backup is found as the single listing entry containing the package name.
                string backUp = adb.getDirectoryMap(BackUpDir).Single(n => n.Contains("com.example.keep"));
                // Changed after the backup so the restore is visible.
                File.WriteAllText(Path.Combine(data, "notes.txt"), "changed");

                // RestoreBackUp window / ViewBackUp: restore, then copy to the PC, then delete.
                Assert.Equal("", adb.RestoreBackUp(backUp).Trim());
                Assert.Equal("kept", File.ReadAllText(Path.Combine(data, "notes.txt")));
                // Pulled by its /mnt/sdcard path and saved under its own name in PullDirectory.
                adb.pullFiles("/mnt/sdcard/Droid_Manager/BackUp/" + backUp, backUp, false);
                Assert.True(File.Exists(Path.Combine(AppSettings.Default.PullDirectory, backUp)));
                adb.DeleteItem(BackUpDir + "/" + backUp);
                Assert.DoesNotContain(backUp, adb.getDirectoryMap(BackUpDir));
                // Restoring the deleted backup now returns error text.
                Assert.NotEqual("", adb.RestoreBackUp(backUp).Trim());
            }
            finally
            {
                AppSettings.Default.PullDirectory = oldPull;
                AppSettings.Default.OpenPullDirectory = oldOpen;
            }
        }

        [Fact]
        public void LocalZipBackupIsRestoredOverThePhone()
        {
            // ViewBackUp's Restore Local BackUp: a theme/mod backup zip is pushed and unpacked.
            string zip = Path.Combine(phones.Root, "theme backup.zip");
            using (var backup = new ZipFile())
            {
                backup.AddEntry("system/media/audio/ui/Lock.ogg", "original sound");
                // The updater-script under META-INF travels in the zip but must not be unpacked
                // onto the phone.
                backup.AddEntry("META-INF/com/google/android/updater-script", "ui_print(\"restore\");");
                backup.Save(zip);
            }
            AdbManager adb = new AdbManager(true);
            adb.pushFiles(zip, "/mnt/sdcard/Droid_Manager/BackUp/");
            Assert.Equal("", adb.RestoreBackUp("theme backup.zip").Trim());
            string fs = Path.Combine(phones.Root, PhoneStandIn.Serial, "fs");
            Assert.Equal("original sound", File.ReadAllText(Path.Combine(fs, "system", "media", "audio", "ui", "Lock.ogg")));
            Assert.False(Directory.Exists(Path.Combine(fs, "META-INF")));
            // /proc/mounts must show /system read-only again after the restore.
            Assert.Contains("/system ext4 ro,", File.ReadAllText(Path.Combine(fs, "proc", "mounts")));
        }
    }
}
