/*
 * Runs xUnit tests of AdbManager against a phone that PhoneStandIn builds as a folder tree with
 * scripted adb, fastboot and tool binaries. Because xUnit builds a new class instance for each
 * test, OnePhone runs and a new AdbManager is made before every test. The helpers let tests
 * inspect the phone's files directly (OnPhone), run adb on that phone (Adb), build APKs with mkapk
 * (Apk) and create unique folders (NewDir). Tests in this collection share the PhoneStandIn
 * fixture and run one at a time, so a test that changes phone state or AppSettings.Default puts it
 * back, often in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RegawMOD.Android;
using Xunit;

namespace DroidManager.Tests
{
    /// <summary>
    /// AdbManager's apps, backups, nandroid, root tools and fastboot against the phone stand-in.
    /// </summary>
    [Collection(PhoneCollection.Name)]
    public class AdbManagerAppTests
    {
        private readonly PhoneStandIn phones;
        private readonly AdbManager adb;

        public AdbManagerAppTests(PhoneStandIn phones)
        {
            this.phones = phones;
            phones.OnePhone();
            adb = new AdbManager(true);
        }

        /// <summary>
        /// A path of the phone's file system on this machine.
        /// </summary>
        private string OnPhone(string devicePath)
        {
            // The leading "/" is trimmed because Path.Combine drops everything before a rooted
            // part; "/system/app/Clock.apk" becomes Root/Serial/fs/system/app/Clock.apk.
            return Path.Combine(phones.Root, PhoneStandIn.Serial, "fs", devicePath.TrimStart('/'));
        }

        private string Adb(string arguments)
        {
            // The "-s Serial" prefix sends every command to this phone, whatever else is
            // connected.
            return PhoneStandIn.Run(Path.Combine(phones.StubDir, "adb"), "-s " + PhoneStandIn.Serial + " " + arguments);
        }

        private string Apk(string package, string label)
        {
            string apk = Path.Combine(phones.Root, label + ".apk");
            // mkapk takes the package, the quoted label, "5", the version name "2.1", the output
            // path and the permission list; the first test checks the values read back.
            PhoneStandIn.Run(Path.Combine(phones.StubDir, "mkapk"), package + " \"" + label + "\" 5 2.1 \"" + apk + "\" android.permission.INTERNET");
            return apk;
        }

        private string NewDir()
        {
            // The "N" format is 32 hex digits without dashes, so each folder name is unique and
            // contains no separators.
            string dir = Path.Combine(phones.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private bool SystemIsReadOnly()
        {
            // Checks that some /system mount line carries " ro,"; tests that write to /system call
            // it afterwards to prove that AdbManager remounted /system read-only.
            return File.ReadAllLines(OnPhone("/proc/mounts")).Any(l => l.Contains(" /system ") && l.Contains(" ro,"));
        }

        [Fact]
        public void LocalApkIsReadWithoutAPhone()
        {
            string apk = Apk("org.example.reader", "Reader");
            // AdbManager(false) is given no phone, so every value here comes from reading the APK
            // on the PC.
            var local = new AdbManager(false);
            Assert.Equal("org.example.reader", local.getPackageTitle(apk));
            // getPackageName joins the label and the version name with a space: "Reader" + " " +
            // "2.1".
            Assert.Equal("Reader 2.1", local.getPackageName(apk));
            Assert.Equal("Reader", local.getAppName(apk));
            Assert.Equal("Minimum SDK: 8\nTarget SDK: 17", local.getSDKVersions(apk));
            Assert.Equal(new[] { "android.permission.INTERNET" }, local.getPackagePermissions(apk));
            // An empty path gives a message containing "Failed" instead of an exception.
            Assert.Contains("Failed", local.getPackageTitle(""));
        }

        [Fact]
        public void UserAppIsInstalledShownRunningAndUninstalledWhileSystemAppsStay()
        {
            string apk = Apk("org.example.notes", "Notes");
            adb.InstallAPK(apk);
            Assert.Contains("package:org.example.notes", Adb("shell pm list packages -3"));
            Assert.DoesNotContain("No process", adb.getAppUsageInfo("org.example.notes"));
            adb.UninstallApp("org.example.notes");
            Assert.DoesNotContain("org.example.notes", Adb("shell pm list packages"));
            Assert.Contains("No process", adb.getAppUsageInfo("org.example.notes"));

            // "Settings" is listed as a system package, and the next line asserts it is still
            // listed after UninstallApp.
            adb.UninstallApp("Settings");
            Assert.Contains("package:Settings", Adb("shell pm list packages -s"));
        }

        [Fact]
        public void SystemInstallPutsTheApkInSystemAppAndExternalInstallOnTheCard()
        {
            string apk = Apk("org.example.clock", "Clock");
            // A target folder and file name put the APK under /system/app, and pm lists it as a
            // system package, which the next lines check.
            adb.InstallAPK(apk, "/system/app/", 0, "Clock.apk");
            Assert.True(File.Exists(OnPhone("/system/app/Clock.apk")));
            Assert.Contains("package:Clock", Adb("shell pm list packages -s"));
            Assert.True(SystemIsReadOnly());

            string card = Apk("org.example.maps", "Maps");
            adb.InstallExternal(card);
            Assert.StartsWith("package:/mnt/asec/", Adb("shell pm path org.example.maps"));
        }

        [Fact]
        public void AppApkAndDataAreBackedUpToThePcAndRestored()
        {
            string apk = Apk("org.example.diary", "Diary");
            adb.InstallAPK(apk);
            Directory.CreateDirectory(OnPhone("/data/data/org.example.diary/files"));
            File.WriteAllText(OnPhone("/data/data/org.example.diary/files/entries"), "day one");
            string backup = NewDir();

            // The APK is pulled to the PC as "1.apk", and its package name is then read from that
            // copy, the same way a backup would be read.
            adb.BackUpAPKFiles("/data/app/org.example.diary-1.apk", "1.apk", backup);
            string title = adb.getPackageTitle(Path.Combine(backup, "1.apk"));
            Assert.Equal("org.example.diary", title);
            adb.CreateBackUp(title);
            adb.pullDataFiles(title + ".tgz", Path.Combine(backup, title + ".tgz"));
            // The archive is already on the PC, so clearing the phone's BackUp folder must leave
            // it empty.
            adb.ClearBackUpCache();
            Assert.Empty(Directory.GetFiles(OnPhone("/mnt/sdcard/Droid_Manager/BackUp")));

            adb.UninstallApp(title);
            Assert.False(Directory.Exists(OnPhone("/data/data/org.example.diary")));
            adb.InstallAPK(Path.Combine(backup, "1.apk"));
            // The archive has to be back in the phone's BackUp folder before RestoreBackUp, which
            // is given only its file name.
            Adb("push \"" + Path.Combine(backup, title + ".tgz") + "\" /mnt/sdcard/Droid_Manager/BackUp/" + title + ".tgz");
            // Empty output means success; the missing archive checked below gives output instead.
            Assert.Equal("", adb.RestoreBackUp(title + ".tgz").Trim());
            Assert.Equal("day one", File.ReadAllText(OnPhone("/data/data/org.example.diary/files/entries")));
            Assert.Contains("package:org.example.diary", Adb("shell pm list packages -3"));
            Assert.NotEqual("", adb.RestoreBackUp("missing.tgz").Trim());
        }

        [Fact]
        public void RootTweakBackupIsOneArchiveOfInitdBootAnimationAndChosenLinesAndRestores()
        {
            File.WriteAllText(OnPhone("/system/etc/init.d/90tweak"), "echo tweak\n");
            string chosenZip = Path.Combine(NewDir(), "my boot.zip");
            File.WriteAllText(chosenZip, "animation from the PC");
            adb.backupInitdScripts(new List<string> { "/system/etc/init.d/90tweak" });
            adb.backupBootAnimation(chosenZip);
            adb.backupBuildProp(new List<string> { "ro.build.id=JDQ39", "dalvik.vm.heapsize=128m" }, "3.tmp");
            adb.mergeBackUpFiles("RootTweaks_1.tgz", "3.tmp");
            // The three parts are deleted, so the restores below can only get them from the merged
            // archive.
            Adb("shell rm /mnt/sdcard/Droid_Manager/BackUp/InitdScripts.tgz /mnt/sdcard/Droid_Manager/BackUp/bootanimation.tgz /mnt/sdcard/Droid_Manager/BackUp/3.tmp");

            string local = NewDir();
            Adb("pull /mnt/sdcard/Droid_Manager/BackUp/RootTweaks_1.tgz \"" + local + "\"");
            string listed = PhoneStandIn.Run("tar", "-tzf \"" + Path.Combine(local, "RootTweaks_1.tgz") + "\"");
            // The entries are compared by file name alone, in ordinal order: a digit sorts before
            // upper case, and upper case before lower case, which gives "3.tmp",
            // "InitdScripts.tgz", "bootanimation.tgz".
            Assert.Equal(new[] { "3.tmp", "InitdScripts.tgz", "bootanimation.tgz" },
                listed.Split('\n').Where(l => l.Length > 0).Select(l => l.Substring(l.LastIndexOf('/') + 1)).OrderBy(n => n, StringComparer.Ordinal));

            File.Delete(OnPhone("/system/etc/init.d/90tweak"));
            // Restoring the merged archive puts its three parts back into the BackUp folder; each
            // part is then restored on its own.
            Assert.Equal("", adb.RestoreBackUp("RootTweaks_1.tgz").Trim());
            // The chosen lines are written one per line, each ending in "\n".
            Assert.Equal("ro.build.id=JDQ39\ndalvik.vm.heapsize=128m\n", File.ReadAllText(OnPhone("/mnt/sdcard/Droid_Manager/BackUp/3.tmp")));
            Assert.Equal("", adb.RestoreBackUp("InitdScripts.tgz").Trim());
            Assert.Equal("echo tweak\n", File.ReadAllText(OnPhone("/system/etc/init.d/90tweak")));
            Assert.Equal("", adb.RestoreBackUp("bootanimation.tgz").Trim());
            Assert.Equal("animation from the PC", File.ReadAllText(OnPhone("/system/media/bootanimation.zip")));
            Assert.True(SystemIsReadOnly());
        }

        [Fact]
        public void PhoneItemIsBackedUpAsTgzAndAsAFolderOnThePc()
        {
            Directory.CreateDirectory(OnPhone("/sdcard/My Music"));
            File.WriteAllText(OnPhone("/sdcard/My Music/song.mp3"), "la");
            // AppSettings.Default is one shared object, so PullDirectory is put back in finally
            // even if an assert fails.
            string old = AppSettings.Default.PullDirectory;
            try
            {
                AppSettings.Default.PullDirectory = NewDir();
                // The space is shell-escaped in the path given here, while the archive is named
                // after the plain folder name, "My Music.tgz".
                adb.BackupSelectedItem("/sdcard/My\\ Music/");
                string tgz = Path.Combine(AppSettings.Default.PullDirectory, "My Music.tgz");
                Assert.Contains("sdcard/My Music/song.mp3", PhoneStandIn.Run("tar", "-tzf \"" + tgz + "\""));
            }
            finally
            {
                AppSettings.Default.PullDirectory = old;
            }

            string folder = NewDir();
            // BackUpToPc copies the folder's contents straight into the target, so song.mp3 sits
            // at its top level.
            adb.BackUpToPc("/sdcard/My Music/", folder);
            Assert.Equal("la", File.ReadAllText(Path.Combine(folder, "song.mp3")));
        }

        [Fact]
        public void OnAndroidToolsInstallAndNandroidBackupsAreListedAndDeleted()
        {
            Assert.False(adb.isOnAndroidInstalled());
            adb.InstallonAndroid();
            Assert.True(adb.isOnAndroidInstalled());
            Assert.Contains("1.0-standin", adb.onAndroidVersion());
            Assert.False(adb.isMkyaffs2ImgInstalled());
            adb.InstallMkYaffs2Img();
            Assert.True(adb.isMkyaffs2ImgInstalled());
            Assert.False(adb.isDedupeInstalled());
            adb.InstallDedupe();
            Assert.True(adb.isDedupeInstalled());
            Assert.True(SystemIsReadOnly());

            // "-c first" names the backup; the listing returns it as "backup folder:name".
            adb.CreateCustomNANDROIDBackup("shell su -c \"onandroid -nd -c first\"");
            Assert.Equal(new[] { "/sdcard/clockworkmod/backup:first" }, adb.getAvailableCWMBackups());
            // With "-w -md -cd" the backup goes into the TWRP folder for this serial and is listed
            // among the TWRP backups, not the CWM ones.
            adb.CreateCustomNANDROIDBackup("shell su -c \"onandroid -nd -w -md -cd -c second\"");
            Assert.Equal(new[] { "/sdcard/TWRP/BACKUPS/" + PhoneStandIn.Serial + "/:second" }, adb.getAvailableTWRPBackups());
            adb.BackUpData();
            // BackUpData adds a second CWM backup beside "first".
            Assert.Equal(2, adb.getAvailableCWMBackups().Count);

            // Deleted as the backup list joins them: CWM path + "/" + name, TWRP path + name.
            Adb("shell su -c \"rm -rf /sdcard/clockworkmod/backup/first /sdcard/TWRP/BACKUPS/" + PhoneStandIn.Serial + "/second\"");
            Assert.DoesNotContain("/sdcard/clockworkmod/backup:first", adb.getAvailableCWMBackups());
            Assert.Empty(adb.getAvailableTWRPBackups());
        }

        [Fact]
        public void BusyBoxInstalledBeforeANandroidBackupIsSeenOnTheSelectedPhone()
        {
            // The nandroid backup reads the selected phone's BusyBox version, offers an install
            // when it is too old or missing, and reads it again on the next click.
            string busybox = OnPhone("/system/xbin/busybox");
            File.Move(busybox, busybox + ".off");
            try
            {
                // Reading Version while the binary is moved aside gives an empty string, not an
                // exception.
                Assert.Equal("", adb.a_Device.BusyBox.Version);
            }
            finally
            {
                // The binary is moved back in finally so that a failed assert does not leave the
                // shared phone without it.
                File.Move(busybox + ".off", busybox);
            }
            adb.InstallBusyBox();
            // The version is read again through a_Device after the install, which is the fresh
            // read that the comment above describes.
            Assert.Matches(@"^\d+\.\d+", adb.a_Device.BusyBox.Version);
        }

        [Fact]
        public void ImageIsFlashedAndErasedInFastbootState()
        {
            string image = Path.Combine(NewDir(), "recovery.img");
            File.WriteAllText(image, "recovery image");
            // adb is used here to move the phone into the bootloader; the flash and erase calls
            // below work through fastboot.
            Adb("reboot bootloader");
            try
            {
                Assert.Equal(DeviceState.FASTBOOT, adb.a_Device.State);
                Assert.Contains("writing 'recovery'", adb.FlashIMGFile(image, "recovery"));
                Assert.Equal("recovery image", File.ReadAllText(OnPhone("/dev/block/by-name/recovery")));
                Assert.Contains("FAILED", adb.FlashIMGFile(image, "nosuch"));
                Assert.Contains("erasing 'recovery'", adb.ErasePartition("recovery"));
                Assert.False(File.Exists(OnPhone("/dev/block/by-name/recovery")));
                // The argument is appended to the fastboot command as it is given, so it starts
                // with a space.
                Assert.Contains("product: standin", adb.CustomFastbootCommand(" getvar product"));
            }
            finally
            {
                // Rebooting in finally returns the phone to ONLINE for later tests even if an
                // assert fails.
                adb.CustomFastbootCommand("reboot");
            }
            Assert.Equal(DeviceState.ONLINE, adb.a_Device.State);
        }

        [Fact]
        public void RootToolsAreInstalledAndReported()
        {
            // With tar removed, the check below shows that InstallBusyBox links it to busybox.
            File.Delete(OnPhone("/system/xbin/tar"));
            adb.InstallBusyBox();
            Assert.Equal("/system/xbin/busybox", Adb("shell readlink /system/xbin/tar").Trim());
            Assert.True(AndroidController.Instance.GetConnectedDevice(PhoneStandIn.Serial).BusyBox.IsInstalled);

            // The su copy reports "0.9-old", so the version check can show that InstallSUBinaries
            // replaces the binary.
            File.WriteAllText(OnPhone("/system/xbin/su"), File.ReadAllText(Path.Combine(phones.StubDir, "tools", "su")).Replace("1.0-standin", "0.9-old"));
            Assert.Equal("0.9-old", AndroidController.Instance.GetConnectedDevice(PhoneStandIn.Serial).Su.Version);
            adb.InstallSUBinaries();
            // A new device object is fetched after the install so the version and root state are
            // read again.
            Device device = AndroidController.Instance.GetConnectedDevice(PhoneStandIn.Serial);
            Assert.Equal("1.0-standin", device.Su.Version);
            Assert.True(device.HasRoot);

            adb.InstallSuperUserApk("");
            Assert.Contains("package:Superuser", Adb("shell pm list packages -3"));
            Assert.True(SystemIsReadOnly());
        }

        [Fact]
        public void KernelModulesLoadFromThePhoneAndThePcAndAreListed()
        {
            Directory.CreateDirectory(OnPhone("/sdcard/modules"));
            File.WriteAllText(OnPhone("/sdcard/modules/tun.ko"), "module");
            string local = NewDir();
            File.WriteAllText(Path.Combine(local, "cifs.ko"), "module");
            // The last argument picks where the module comes from: 1 is a folder on the phone, 0 a
            // folder on the PC.
            adb.InstallKernelModule("tun.ko", "/sdcard/modules/", 1);
            adb.InstallKernelModule("cifs.ko", local, 0);
            // Modules are listed without ".ko", in the order they were loaded.
            Assert.Equal(new[] { "tun", "cifs" }, adb.getRunningModules());
        }

        /// <summary>
        /// The init.d tab: "Check support" puts Binaries\99test into init.d and reboots, then looks
        /// for /data/Test.log; "Add support" runs Binaries\term-init.sh as root from the card.
        /// </summary>
        [Fact]
        public void InitdSupportIsAddedAndTheTestScriptRunsAtTheNextBoot()
        {
            string binaries = Path.Combine(DroidManager.Core.Classes.Base.GlobalVariables.ProgramDirectory, "Binaries");
            Action checkSupport = () =>
            {
                adb.RemountSystemRW();
                adb.pushFiles(Path.Combine(binaries, "99test"), "/system/etc/init.d/99test");
                adb.RemountSystemRO();
                adb.RebootDevice();
                // Clearing a_Device before WaitForDevice makes the manager take the phone again
                // after the reboot.
                adb.a_Device = null;
                adb.WaitForDevice();
            };
            checkSupport();
            // Before support is added, the test script has not run at boot, so Test.log is absent.
            Assert.DoesNotContain("Test.log", adb.getDirectoryMap("/data/"));

            adb.pushFiles(Path.Combine(binaries, "term-init.sh"), "/sdcard/term-init.sh");
            adb.CustomAdbCommand("shell su -c \"/system/bin/sh /sdcard/term-init.sh\"");
            checkSupport();
            Assert.Contains("Test.log", adb.getDirectoryMap("/data/"));
            // The file is removed after the check so the shared phone does not keep it for the
            // tests that follow.
            File.Delete(OnPhone("/system/etc/install-recovery.sh"));
        }
    }
}
