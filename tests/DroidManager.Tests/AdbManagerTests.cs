/*
 * Runs AdbManager end to end against the PhoneStandIn fixture, one fact for each group of
 * device-window operations, from connection mode and listing through transfers, permissions, tar
 * archives and reboots. The constructor resets the fixture to one phone and snapshots the settings
 * named in SettingNames. It then points PullDirectory at a fresh folder and only after that builds
 * the AdbManager, so every pull in a test lands in that folder. Dispose writes the snapshot back.
 * LocalFile puts test text on the PC side for pushing, and PhoneFile reads a phone file's text
 * back through a pull.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DroidManager.Core.Classes.Base;
using RegawMOD.Android;
using Xunit;

namespace DroidManager.Tests
{
    /// <summary>
    /// AdbManager against the phone stand-in, one test per job of the device window. Each test
    /// pulls into a fresh PullDirectory and puts back the settings it changes.
    /// </summary>
    [Collection(PhoneCollection.Name)]
    public class AdbManagerTests : IDisposable
    {
        /// <summary>
        /// Only these settings are snapshotted and restored; a test that changes any other setting
        /// must add it here, or the change carries into later tests through the shared
        /// AppSettings.Default.
        /// </summary>
        static readonly string[] SettingNames = { "PullDirectory", "OpenPullDirectory", "ShowHiddenFiles", "SortBySize", "Permissions" };
        static AppSettings Settings => AppSettings.Default;

        readonly PhoneStandIn phones;
        /// <summary>
        /// Values taken before this test changed anything, keyed by setting name.
        /// </summary>
        readonly Dictionary<string, object> saved;
        /// <summary>
        /// Per-test folder under the fixture root, named with a hyphenless GUID so pulled files of
        /// different tests never collide; it is not deleted afterwards.
        /// </summary>
        readonly string pull;
        readonly AdbManager adb;

        public AdbManagerTests(PhoneStandIn phones)
        {
            this.phones = phones;
            // A test may switch the shared fixture to two phones, so each test starts by going
            // back to one.
            phones.OnePhone();
            // Taken before the assignments below, so Dispose restores the values the test found
            // rather than its own.
            saved = SettingNames.ToDictionary(name => name, name => Settings[name]);
            pull = Path.Combine(phones.Root, "pc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pull);
            Settings.PullDirectory = pull;
            Settings.OpenPullDirectory = false;
            // Built last, after the pull settings are in place.
            adb = new AdbManager(true);
        }

        public void Dispose()
        {
            // Every snapshotted value is written back, including ones the test never touched.
            foreach (var setting in saved)
                Settings[setting.Key] = setting.Value;
        }

        /// <summary>
        /// Writes directly under the fixture root and returns the full path; the same name twice
        /// overwrites the earlier file.
        /// </summary>
        string LocalFile(string name, string text)
        {
            string path = Path.Combine(phones.Root, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Pulls under the fixed name check.tmp, reads it and deletes it, so repeated calls don't
        /// trip over each other's copies.
        /// </summary>
        string PhoneFile(string path)
        {
            adb.PullToSpecificDir(path, pull, "check.tmp");
            string text = File.ReadAllText(Path.Combine(pull, "check.tmp"));
            File.Delete(Path.Combine(pull, "check.tmp"));
            return text;
        }

        [Fact]
        public void ConnectionModeSwitchesThePhoneToWiFiAndBackToUsb()
        {
            // The commands the start window's connection-mode box sends (A5).
            string address = adb.CustomAdbCommand("shell getprop dhcp.wlan0.ipaddress").Trim();
            // adb is switched to TCP on the usual port 5555 and connected to the address read from
            // dhcp.wlan0.ipaddress, so the new entry is that address followed by :5555.
            adb.CustomAdbCommandNoReturn("tcpip 5555");
            adb.CustomAdbCommandNoReturn("connect " + address + ":5555");
            // Refreshed before each check so getConnectedDevices reflects the mode change.
            adb.RefreshDeviceList();
            Assert.Contains(address + ":5555", adb.getConnectedDevices());
            // Back to USB: the network entry must go and the USB serial must remain.
            adb.CustomAdbCommandNoReturn("usb");
            adb.RefreshDeviceList();
            Assert.DoesNotContain(address + ":5555", adb.getConnectedDevices());
            Assert.Contains(PhoneStandIn.Serial, adb.getConnectedDevices());
        }

        [Fact]
        public void PhonesAreListedSelectedAndCheckedForRootAfterAServerRestart()
        {
            phones.TwoPhones();
            adb.WaitForDevice();
            adb.RefreshDeviceList();
            // Compared in order, first serial then second; SelectedDevice indexes into this order.
            Assert.Equal(new[] { PhoneStandIn.Serial, PhoneStandIn.SecondSerial }, adb.getConnectedDevices());
            Assert.Equal(2, adb.getCount());
            adb.SelectedDevice = 1;
            Assert.Equal(PhoneStandIn.SecondSerial, adb.AndroidDevice().SerialNumber);
            // Read by position: [0] the exact version text, [1] a dotted number, [2] the text
            // True, which matches isRooted.
            List<string> info = adb.getDeviceInfo();
            Assert.Equal("1.0-standin", info[0]);
            Assert.Matches(@"^\d+\.\d+", info[1]);
            Assert.Equal("True", info[2]);
            Assert.True(adb.isRooted());
            Assert.Equal("standin", adb.getDeviceBrand(adb.setSourceDevice(PhoneStandIn.Serial), 0));
            Assert.Equal("4.2.2", adb.getAndroidVersion(0));

            // A phone without BusyBox is seen as such, though its BusyBox was read before.
            string busybox = Path.Combine(phones.Root, PhoneStandIn.SecondSerial, "fs", "system", "xbin", "busybox");
            // Hiding the binary in the selected second phone's tree shows HasBusyBox asks the
            // phone on every call; the finally restores it even if the assertion fails.
            File.Move(busybox, busybox + ".off");
            try
            {
                Assert.False(adb.HasBusyBox());
            }
            finally
            {
                File.Move(busybox + ".off", busybox);
            }
            Assert.True(adb.HasBusyBox());

            phones.OnePhone();
            // The server is killed after going back to one phone; the fixture's pid file at its
            // root must be gone.
            adb.KillAdbServer();
            Assert.False(File.Exists(Path.Combine(phones.Root, "adb-server.pid")));
            adb.StartAndroid();
            Assert.True(adb.isAdbOn);
            Assert.True(adb.HasConnectedDevices);
            // Selection returns to 0 because index 1 no longer exists.
            adb.SelectedDevice = 0;
            Assert.Equal(PhoneStandIn.Serial, adb.AndroidDevice().SerialNumber);
        }

        [Fact]
        public void DeviceInformationBatteryAndPartitionsAreReadByPosition()
        {
            // Arrays are compared in order, so these readers must keep every field in this
            // position.
            Assert.Equal(new[] { "Standin Phone", "4.2.2", "Standin", "JDQ39" }, adb.getDeviceInformation());
            Assert.Equal(new[] { "85", "100", "Li-ion", "Good", "4012" }, adb.getBatteryInformation());
            // Single fails if /system is listed twice or not at all.
            var system = adb.getAvailablePartitions().PartitionList.Single(p => p.mountPoint == "/system");
            Assert.Equal("/dev/block/mtdblock3", system.fileSystem);
            Assert.Matches(@"^\d+%$", system.percentage);
            Assert.Contains(" up ", adb.getUpTime());
        }

        [Fact]
        public void BrowsingFollowsTheHiddenAndSortSettings()
        {
            // A hidden file, a subfolder, a 1-byte and a 20000-byte file let name order and size
            // order be told apart.
            adb.CreateFolder("browse", "/sdcard/");
            adb.CreateFolder("sub", "/sdcard/browse/");
            adb.CreateFile(".hidden", "/sdcard/browse/");
            adb.pushFiles(LocalFile("a.txt", "a"), "/sdcard/browse/");
            adb.pushFiles(LocalFile("z.bin", new string('z', 20000)), "/sdcard/browse/");

            Settings.ShowHiddenFiles = false;
            Settings.SortBySize = false;
            // Name order mixes folders, marked by a trailing slash, with files after the leading
            // ..; the path gives the same listing with or without its trailing slash.
            Assert.Equal(new[] { "..", "a.txt", "sub/", "z.bin" }, adb.getDirectoryMap("/sdcard/browse"));
            Settings.ShowHiddenFiles = true;
            Assert.Equal(new[] { "..", ".hidden", "a.txt", "sub/", "z.bin" }, adb.getDirectoryMap("/sdcard/browse/"));
            Settings.SortBySize = true;
            // Size order puts the 20000-byte z.bin right after .., ahead of the 1-byte a.txt.
            Assert.Equal("z.bin", adb.getDirectoryMap("/sdcard/browse/")[1]);

            // Linked folders are folders too; the root has no parent entry, an empty folder only
            // that; a missing one gives ls's error line alone.
            Assert.Equal("sdcard/", adb.getDirectoryMap("/").Single(entry => entry.StartsWith("sd") || entry == ".."));
            Assert.Equal(new[] { ".." }, adb.getDirectoryMap("/sdcard/browse/sub/"));
            // A missing folder yields a one-item list holding ls's own error line rather than an
            // exception.
            string missing = Assert.Single(adb.getDirectoryMap("/sdcard/nothing/"));
            Assert.StartsWith("ls:", missing);
            Assert.Contains("No such file", missing);
        }

        [Fact]
        public void PushedFilesArePulledWhereTheCallersReadThem()
        {
            // The Send To window: the storage root, then a push to a full path.
            string storage = adb.CustomAdbCommand("shell su -c \"echo $EXTERNAL_STORAGE\"").Trim() + "/xfer/";
            // The storage root reads as /mnt/sdcard while the pulls below use /sdcard, so both
            // forms must reach the same file; the name contains a space, which push and pull must
            // handle.
            Assert.Equal("/mnt/sdcard/xfer/", storage);
            adb.pushFiles(LocalFile("a b.txt", "round trip"), storage + "a b.txt");

            adb.pullFiles("/sdcard/xfer/a b.txt", "a b.txt", false);
            Assert.Equal("round trip", File.ReadAllText(Path.Combine(pull, "a b.txt")));
            // A name starting with a backslash is placed under PullDirectory, with the TempFiles
            // and 11 folders created on the way.
            adb.pullFiles("/sdcard/xfer/a b.txt", "\\TempFiles\\11\\x.txt", false);
            Assert.Equal("round trip", File.ReadAllText(Path.Combine(pull, "TempFiles", "11", "x.txt")));
            string elsewhere = Path.Combine(phones.Root, "elsewhere", "y.txt");
            // A rooted local path is used as given, outside PullDirectory.
            adb.pullFiles("/sdcard/xfer/a b.txt", elsewhere, false);
            Assert.Equal("round trip", File.ReadAllText(elsewhere));
            // true sends the copy to GlobalVariables.Folder_Temp instead of PullDirectory.
            adb.pullFiles("/sdcard/xfer/a b.txt", "t.txt", true);
            Assert.Equal("round trip", File.ReadAllText(Path.Combine(GlobalVariables.Folder_Temp, "t.txt")));
            // A phone folder is pulled whole into a local folder of the given name.
            adb.pullFiles("/sdcard/xfer/", "xfer", false);
            Assert.Equal("round trip", File.ReadAllText(Path.Combine(pull, "xfer", "a b.txt")));

            // A missing phone file produces no local file and throws nothing.
            adb.pullFiles("/sdcard/xfer/none.txt", "none.txt", false);
            Assert.False(File.Exists(Path.Combine(pull, "none.txt")));
        }

        [Fact]
        public void ItemsAreCreatedMovedRenamedAndDeletedAlsoOnSystem()
        {
            adb.CreateFolder("ops", "/sdcard/");
            adb.CreateFolder("dest", "/sdcard/ops/");
            adb.CreateFile("f.txt", "/sdcard/ops/");
            // MoveFile takes a destination folder; RenameItem accepts either a bare new name or a
            // full path in the same folder.
            adb.MoveFile("/sdcard/ops/f.txt", "/sdcard/ops/dest/");
            adb.RenameItem("/sdcard/ops/dest/f.txt", "g.txt");
            adb.RenameItem("/sdcard/ops/dest/g.txt", "/sdcard/ops/dest/h.txt");
            Assert.Equal(new[] { "..", "dest/" }, adb.getDirectoryMap("/sdcard/ops/"));
            Assert.Equal(new[] { "..", "h.txt" }, adb.getDirectoryMap("/sdcard/ops/dest/"));
            // Success returns empty output; a failure returns rm's error text, which the /system
            // checks below rely on.
            Assert.Equal("", adb.DeleteItem("/sdcard/ops/dest/*"));
            Assert.Equal(new[] { ".." }, adb.getDirectoryMap("/sdcard/ops/dest/"));
            adb.DeleteItem("/sdcard/ops/");
            Assert.DoesNotContain("ops/", adb.getDirectoryMap("/sdcard/"));

            // /system stays read-only around the callers' remounts; move and rename remount it themselves.
            adb.RemountSystemRW();
            adb.pushFiles(LocalFile("x.conf", "conf"), "/system/etc/x.conf");
            adb.RemountSystemRO();
            // Pushed only between the RW and RO remounts; the failing delete afterwards proves
            // /system is read-only again.
            Assert.Contains("rm:", adb.DeleteItem("/system/etc/x.conf"));
            // Rename and move still succeed on the read-only mount, and the next failing delete
            // shows they leave it read-only.
            adb.RenameItem("/system/etc/x.conf", "x.conf.old");
            adb.MoveFile("/system/etc/x.conf.old", "/system/app/");
            Assert.Contains("x.conf.old", adb.getDirectoryMap("/system/app/"));
            Assert.Contains("rm:", adb.DeleteItem("/system/app/x.conf.old"));
            // Cleanup needs its own read-write window, closed again so later tests see /system
            // read-only.
            adb.RemountSystemRW();
            adb.DeleteItem("/system/app/x.conf.old");
            adb.RemountSystemRO();
        }

        [Fact]
        public void PermissionsOwnerSizeAndMd5AreReadBack()
        {
            string text = "checksum me\n";
            adb.CreateFolder("perm", "/sdcard/");
            adb.pushFiles(LocalFile("sum.txt", text), "/sdcard/perm/");
            Settings.Permissions = "755";
            // setPermissions applies the mode held in Settings.Permissions, which is why that
            // setting is assigned first.
            adb.setPermissions(adb.AndroidDevice(), "/sdcard/perm/sum.txt");
            // Four digits come back, owner, group, other, then the special digit, so 755 reads as
            // 7,5,5,0.
            Assert.Equal(new[] { 7, 5, 5, 0 }, adb.getPermissions("/sdcard/perm/sum.txt", false));
            // A four-digit mode puts the special digit first: 3751 reads back as 7,5,1,3. Success
            // returns empty text, and a missing target returns chmod's error.
            Assert.Equal("", adb.setPermissionsByDigit(adb.AndroidDevice(), "/sdcard/perm/", 3751));
            Assert.Equal(new[] { 7, 5, 1, 3 }, adb.getPermissions("/sdcard/perm/", true));
            Assert.Contains("chmod", adb.setPermissionsByDigit(adb.AndroidDevice(), "/sdcard/perm/none", 644));

            // Expected value is the MD5 of the text's ASCII bytes, as lowercase hex without
            // dashes.
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            Assert.Equal(md5, adb.getMD5Sum("sum.txt", "/sdcard/perm/"));
            // A folder has no checksum and gives empty text.
            Assert.Equal("", adb.getMD5Sum("perm/", "/sdcard/"));
            // Size is du's human-readable form, such as 4K or 4.0K; a missing item returns du's
            // error text.
            Assert.Matches(@"^\d+(\.\d)?K$", adb.getItemSize("/sdcard/perm/", "sum.txt"));
            Assert.Contains("du", adb.getItemSize("/sdcard/perm/", "none"));

            // One call creates nested folders; the owner is set and read back as the numeric id
            // 10055.
            adb.CreateFolder("org.example.app/cache", "/data/data/");
            adb.setOwner("/data/data/org.example.app", "10055");
            Assert.Equal("10055", adb.getOwner("/data/data/org.example.app"));
        }

        [Fact]
        public void FilesAreEditedViewedAndHexDumped()
        {
            string editors = Path.Combine(phones.Root, "editors");
            Directory.CreateDirectory(editors);
            // Scripts named notepad and notepad++ are made executable and put first on PATH. The
            // first rewrites old to new in place, and the second copies the file to a .viewed
            // file, so the test can see what EditFile and ViewFile hand over.
            File.WriteAllText(Path.Combine(editors, "notepad"), "#!/bin/sh\nsed -i s/old/new/ \"$1\"\n");
            File.WriteAllText(Path.Combine(editors, "notepad++"), "#!/bin/sh\ncp \"$1\" \"$1.viewed\"\n");
            PhoneStandIn.Run("chmod", "+x \"" + editors + "/notepad\" \"" + editors + "/notepad++\"");
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", editors + Path.PathSeparator + path);
            try
            {
                adb.CreateFolder("edit", "/sdcard/");
                adb.pushFiles(LocalFile("e.txt", "old text"), "/sdcard/edit/");
                adb.EditFile("/sdcard/edit/", "e.txt");
                // The local edit must have reached the phone file.
                Assert.Equal("new text", PhoneFile("/sdcard/edit/e.txt"));

                adb.ViewFile("/sdcard/edit/", "e.txt");
                string viewed = Path.Combine(GlobalVariables.Folder_Temp, "e.txt.viewed");
                // The viewer may still be running when ViewFile returns, so the copy is awaited
                // for up to 100 polls of 50 ms, about five seconds.
                for (int i = 0; i < 100 && !File.Exists(viewed); i++)
                    Thread.Sleep(50);
                Assert.Equal("new text", File.ReadAllText(viewed));
            }
            finally
            {
                // Restored in finally so a failed assertion doesn't leave the scripts first on
                // PATH.
                Environment.SetEnvironmentVariable("PATH", path);
            }

            // The hex dump is written into the phone's Droid_Manager/Temp folder, made by
            // CreateDefaultDirs; the folder is pulled whole and the file named hexDump is checked
            // for the text column.
            adb.CreateDefaultDirs();
            adb.getHexDump("/sdcard/edit/", "e.txt");
            adb.pullFiles("/sdcard/Droid_Manager/Temp/", "hexDump", false);
            Assert.Contains("|new text|", File.ReadAllText(Path.Combine(pull, "hexDump", "hexDump")));
        }

        [Fact]
        public void LogsScreenshotsAndRecordingsAreSaved()
        {
            adb.CreateDefaultDirs();
            adb.ExtractLogCat();
            adb.ExtractKernelLog();
            // Log files carry timestamped prefixes, so the last LogCat_ and KernelLog_ entries of
            // the listing are the ones read.
            List<string> logs = adb.getDirectoryMap("/sdcard/Droid_Manager/Logs/");
            Assert.Contains("Boot completed", PhoneFile("/sdcard/Droid_Manager/Logs/" + logs.Last(l => l.StartsWith("LogCat_"))));
            Assert.Contains("Booting Linux", PhoneFile("/sdcard/Droid_Manager/Logs/" + logs.Last(l => l.StartsWith("KernelLog_"))));

            // The returned number is part of the file name, so 3 gives Screenshot3.png; the pulled
            // copy lands in a Screenshots subfolder of PullDirectory.
            int n = adb.SnapScreenshot();
            adb.pullScreenshot("/sdcard/Droid_Manager/Screenshot/Screenshot" + n + ".png", "shot.png");
            byte[] png = File.ReadAllBytes(Path.Combine(pull, "Screenshots", "shot.png"));
            // The first four bytes must be the PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));

            // The recording is saved into the same Screenshots folder as clip.mp4.
            adb.RecordScreenAsync("", "1", true, "clip", "4");
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(pull, "Screenshots", "clip.mp4")));
        }

        [Fact]
        public void SearchFindsAPushedFileByPattern()
        {
            adb.CreateFolder("hay/deep", "/sdcard/");
            adb.pushFiles(LocalFile("needle.txt", "n"), "/sdcard/hay/deep/");
            // Search descends into subfolders and returns full phone paths.
            Assert.Equal(new[] { "/sdcard/hay/deep/needle.txt" }, adb.Search("/sdcard/hay/", "*.txt"));
            Assert.Contains("/mnt/sdcard/hay/deep/needle.txt", adb.Search("/", "needle.txt"));
            // A missing folder gives an empty list, not an error line.
            Assert.Empty(adb.Search("/sdcard/nothing/", "*"));
        }

        [Fact]
        public void TarMadeOnThePhoneIsListedAndExtracted()
        {
            adb.CreateFolder("tar/docs", "/sdcard/");
            adb.pushFiles(LocalFile("a.txt", "inner"), "/sdcard/tar/docs/");
            adb.pushFiles(LocalFile("b.txt", "top"), "/sdcard/tar/");
            // The device window's selected items (full paths) go into an archive in another folder.
            using (Process tar = adb.CreateTarFile("/sdcard/", "pack", new List<string> { "/sdcard/tar/docs/", "/sdcard/tar/b.txt" }, 1))
                tar.WaitForExit();
            adb.MoveFile("/sdcard/pack.tar.gz", "/sdcard/tar/");
            using (Process tar = adb.CreateTarFile("/sdcard/tar/", "plain", new List<string> { "/sdcard/tar/b.txt" }, 0))
                tar.WaitForExit();
            // Entries are stored by item name, docs/ and b.txt, not by the full paths passed in.
            Assert.Equal(new[] { "docs/", "b.txt" }, adb.getTarContent("/sdcard/tar/", "pack.tar.gz", ""));
            // A folder argument lists inside the archive, with .. first as in getDirectoryMap.
            Assert.Equal(new[] { "..", "a.txt" }, adb.getTarContent("/sdcard/tar/", "pack.tar.gz", "docs/"));
            Assert.Equal(new[] { "b.txt" }, adb.getTarContent("/sdcard/tar/", "plain.tar", ""));
            Assert.DoesNotContain("du", adb.getItemSize("/sdcard/tar/", "pack.tar.gz"));

            // An empty target extracts beside the archive into a folder named without .gz, here
            // pack.tar.
            adb.ExtractTarFile("/sdcard/tar/", "pack.tar.gz", "");
            Assert.Equal("inner", PhoneFile("/sdcard/tar/pack.tar/docs/a.txt"));

            // Extraction to the PC goes through the phone's Temp folder (MessageBoxTemplate, choice 0).
            adb.ExtractTarFile("/sdcard/tar/", "pack.tar.gz", "/sdcard/Droid_Manager/Temp");
            foreach (string item in adb.getTarContent("/sdcard/tar/", "pack.tar.gz", ""))
                adb.PullToSpecificDir("/sdcard/Droid_Manager/Temp/" + item, Path.Combine(pull, "tar"), item);
            Assert.Equal("inner", File.ReadAllText(Path.Combine(pull, "tar", "docs", "a.txt")));
            Assert.Equal("top", File.ReadAllText(Path.Combine(pull, "tar", "b.txt")));
        }

        [Fact]
        public void RebootsReachRecoveryAndTheBootloader()
        {
            adb.SystemToRecovery();
            // Each reboot call must leave the device in the new state by the time it returns.
            Assert.Equal(DeviceState.RECOVERY, adb.AndroidDevice().State);
            adb.RebootDevice();
            Assert.Equal(DeviceState.ONLINE, adb.AndroidDevice().State);
            adb.SystemToFastboot();
            Assert.Equal(DeviceState.FASTBOOT, adb.AndroidDevice().State);
            // Leaving the bootloader uses RegawMOD's Fastboot directly, with a reboot command
            // formed for the selected device.
            Fastboot.ExecuteFastbootCommand(Fastboot.FormFastbootCommand(adb.AndroidDevice(), "reboot"));
            Assert.Equal(DeviceState.ONLINE, adb.AndroidDevice().State);
        }
    }
}
