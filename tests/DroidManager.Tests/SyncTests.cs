/*
 * Runs SendManager.Sync from the first phone to the second and checks the result as host files. Fs
 * turns a serial and a phone path into the folder where PhoneStandIn keeps that phone's files. The
 * constructor switches to two phones for every test.
 */
using System.Collections.Generic;
using System.IO;
using DroidManager.SendUSB;
using RegawMOD.Android;
using Xunit;

namespace DroidManager.Tests
{
    /// <summary>
    /// The Sync Manager's engine between two stand-in phones. It keeps what it pulls under
    /// AppSettings.PullDirectory, which is set here and put back.
    /// </summary>
    [Collection(PhoneCollection.Name)]
    public class SyncTests
    {
        private readonly PhoneStandIn phones;

        public SyncTests(PhoneStandIn phones)
        {
            this.phones = phones;
            phones.TwoPhones();
        }

        private string Fs(string serial, string path)
        {
            return Path.Combine(phones.Root, serial, "fs", path);
        }

        [Fact]
        public void AppsScriptsAndSdCardFilesGoFromOnePhoneToTheOther()
        {
            // The setting is saved before the try, so the finally restores it even when an
            // assertion fails.
            string old = AppSettings.Default.PullDirectory;
            try
            {
                AppSettings.Default.PullDirectory = Path.Combine(phones.Root, "my pc");
                Device first = AndroidController.Instance.GetConnectedDevice(PhoneStandIn.Serial);
                string apk = Path.Combine(phones.Root, "sync.apk");
                PhoneStandIn.Run(Path.Combine(phones.StubDir, "mkapk"), "com.example.sync Sync 1 1.0 \"" + apk + "\"");
                // The app is installed on the first phone only, so finding it on the second proves
                // Sync copied it.
                Adb.ExecuteAdbCommand(Adb.FormAdbCommand(first, "install", "\"" + apk + "\""));
                string one = PhoneStandIn.Serial, two = PhoneStandIn.SecondSerial;
                Directory.CreateDirectory(Fs(one, "mnt/sdcard/Music"));
                File.WriteAllText(Fs(one, "mnt/sdcard/Music/a song.txt"), "la la");
                File.WriteAllText(Fs(one, "mnt/sdcard/keep.txt"), "new");
                // keep.txt differs between the phones so Sync's last argument can be told apart:
                // false keeps the destination's copy and true replaces it.
                File.WriteAllText(Fs(two, "mnt/sdcard/keep.txt"), "old");
                File.WriteAllText(Fs(one, "system/etc/init.d/00-banner"), "#!/system/bin/sh\n");
                // Both script names, one with a space, must come out with mode 755 on the second
                // phone.
                File.WriteAllText(Fs(one, "system/etc/init.d/10 tweaks"), "#!/system/bin/sh\n");

                SendManager send = new SendManager(one, AndroidController.Instance);
                send.setDestinationDev(two);
                send.Sync(new List<string> { "Apps", "Init.d Scripts", "Sd Card Contents" }, false);

                Assert.Equal(File.ReadAllBytes(apk), File.ReadAllBytes(Fs(two, "data/app/com.example.sync-1.apk")));
                Assert.Equal("la la", File.ReadAllText(Fs(two, "mnt/sdcard/Music/a song.txt")));
                Assert.Equal("old", File.ReadAllText(Fs(two, "mnt/sdcard/keep.txt")));
                Assert.Equal("755", PhoneStandIn.Run("stat", "-c %a \"" + Fs(two, "system/etc/init.d/00-banner") + "\"").Trim());
                Assert.Equal("755", PhoneStandIn.Run("stat", "-c %a \"" + Fs(two, "system/etc/init.d/10 tweaks") + "\"").Trim());
                // After the scripts are copied, /system on the second phone must be mounted
                // read-only again.
                Assert.Contains("/system ext4 ro", File.ReadAllText(Fs(two, "proc/mounts")));
                // Whatever Sync pulls to the PC goes under TempFiles in the pull directory and
                // must be gone afterwards.
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(phones.Root, "my pc", "TempFiles")));

                send.Sync(new List<string> { "Sd Card Contents" }, true);
                Assert.Equal("new", File.ReadAllText(Fs(two, "mnt/sdcard/keep.txt")));
            }
            finally
            {
                AppSettings.Default.PullDirectory = old;
            }
        }

        [Fact]
        public void PermissionsAreReadForAFileWithASpaceInItsName()
        {
            SendManager send = new SendManager(PhoneStandIn.Serial, AndroidController.Instance);
            File.WriteAllText(Fs(PhoneStandIn.Serial, "mnt/sdcard/a note.txt"), "x");
            PhoneStandIn.Run("chmod", "640 \"" + Fs(PhoneStandIn.Serial, "mnt/sdcard/a note.txt") + "\"");

            // chmod 640 comes back as one digit each for owner, group and others. The file is
            // written under mnt/sdcard but read as /sdcard, with the space left in the path.
            Assert.Equal(new List<int> { 6, 4, 0 }, send.getPermissions("/sdcard/a note.txt", false));
        }
    }
}
