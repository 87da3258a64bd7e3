/*
 * Exercises the RegawMOD.Android wrapper against the phones that the shared PhoneStandIn fixture
 * sets up: device listing and root tools, adb shell, push and pull, fastboot flashing, aapt
 * badging and update-zip signing. Every test reaches its phone through AndroidController.Instance
 * by PhoneStandIn.Serial, so the fixture's phone count is shared state. The constructor resets
 * that count to one phone before each test, and a test that changes it must set it back before
 * looking a device up.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Ionic.Zip;
using RegawMOD.Android;
using Xunit;

namespace DroidManager.Tests
{
    /// <summary>
    /// All phone tests sit in one xUnit collection, so they share a single PhoneStandIn and never
    /// run in parallel while switching the same phone set.
    /// </summary>
    [Collection(PhoneCollection.Name)]
    public class RegawModAndroidTests
    {
        private readonly PhoneStandIn phones;

        public RegawModAndroidTests(PhoneStandIn phones)
        {
            this.phones = phones;
            // xUnit builds a new instance for each test, so every test starts with exactly one
            // phone whatever the previous test left.
            phones.OnePhone();
        }

        private static Device Phone()
        {
            // Returns null when the serial is not connected, as the first test checks for the
            // second phone.
            return AndroidController.Instance.GetConnectedDevice(PhoneStandIn.Serial);
        }

        [Fact]
        public void ConnectedPhonesAreListedWithTheirStateAndRootTools()
        {
            phones.TwoPhones();
            AndroidController.Instance.UpdateDeviceList();
            Assert.Equal(new[] { PhoneStandIn.Serial, PhoneStandIn.SecondSerial }, AndroidController.Instance.ConnectedDevices);
            phones.OnePhone();
            Device device = Phone();
            Assert.Equal(PhoneStandIn.Serial, device.SerialNumber);
            Assert.Equal(DeviceState.ONLINE, device.State);
            Assert.True(device.HasRoot);
            Assert.True(device.BusyBox.IsInstalled);
            Assert.Matches(@"^\d+\.\d+", device.BusyBox.Version);
            Assert.NotEmpty(device.Su.Version);
            Assert.Null(AndroidController.Instance.GetConnectedDevice(PhoneStandIn.SecondSerial));
            Assert.True(Adb.ServerRunning);
        }

        [Fact]
        public void ShellOutputComesBackAndErrorsForAnUnknownSerial()
        {
            // The quotes keep getprop and its argument as one command string for su -c, and Trim
            // drops any line break around the model name.
            string output = Adb.ExecuteAdbCommand(Adb.FormAdbCommand(Phone(), "shell", "su -c \"getprop ro.product.model\""));
            Assert.Equal("Standin Phone", output.Trim());
            // With an unknown serial, ExecuteAdbCommand returns adb's error text instead of
            // throwing, so the test looks for that text in the output.
            AdbCommand unknown = Adb.FormAdbCommand("-s NOSUCHPHONE shell ls");
            Assert.Contains("device not found", Adb.ExecuteAdbCommand(unknown));
        }

        [Fact]
        public void PushedFileIsPulledBackIdentical()
        {
            string dir = Path.Combine(phones.Root, "local");
            Directory.CreateDirectory(dir);
            byte[] data = new byte[20000];
            new Random(4).NextBytes(data);
            File.WriteAllBytes(Path.Combine(dir, "a b.bin"), data);
            Device device = Phone();
            // The host path holds a space and is quoted, and the remote target ends in a slash so
            // the file keeps its name on the phone.
            Adb.ExecuteAdbCommandNoReturn(Adb.FormAdbCommand(device, "push", "\"" + Path.Combine(dir, "a b.bin") + "\"", "/sdcard/Droid_Manager/"));
            Adb.ExecuteAdbCommandNoReturn(Adb.FormAdbCommand(device, "pull", "\"/sdcard/Droid_Manager/a b.bin\"", "\"" + Path.Combine(dir, "back.bin") + "\""));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "back.bin")));
            string missing = Adb.ExecuteAdbCommand(Adb.FormAdbCommand(device, "pull", "/sdcard/none.bin", dir));
            Assert.Contains("does not exist", missing);
        }

        [Fact]
        public void RebootToBootloaderGivesFastbootStateAndFlashStoresTheImage()
        {
            Device device = Phone();
            Adb.ExecuteAdbCommandNoReturn(Adb.FormAdbCommand(device, "reboot", "bootloader"));
            // The same Device object now reports FASTBOOT while its serial stays in
            // ConnectedDevices.
            Assert.Equal(DeviceState.FASTBOOT, device.State);
            Assert.Contains(PhoneStandIn.Serial, AndroidController.Instance.ConnectedDevices);

            string image = Path.Combine(phones.Root, "boot.img");
            byte[] data = new byte[4096];
            new Random(7).NextBytes(data);
            File.WriteAllBytes(image, data);
            string flashed = Fastboot.ExecuteFastbootCommand(Fastboot.FormFastbootCommand(device, "flash", "boot", image));
            Assert.Contains("writing 'boot'", flashed);
            Fastboot.ExecuteFastbootCommand(Fastboot.FormFastbootCommand(device, "reboot"));
            Assert.Equal(DeviceState.ONLINE, device.State);

            // BitConverter writes upper-case hex pairs joined by hyphens. Removing the hyphens and
            // lowering the case gives the form md5sum prints at the start of its line, hence
            // StartsWith.
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "").ToLowerInvariant();
            string onPhone = Adb.ExecuteAdbCommand(Adb.FormAdbCommand(device, "shell", "md5sum", "/dev/block/by-name/boot"));
            Assert.StartsWith(md5, onPhone);
        }

        [Fact]
        public void AaptReadsTheBadgingOfARealApk()
        {
            string apk = Path.Combine(phones.Root, "tiny.apk");
            // mkapk gets package, label, version code, version name, output path and then
            // permissions. SdkVersion and TargetSdkVersion are not among these arguments.
            PhoneStandIn.Run(Path.Combine(phones.StubDir, "mkapk"),
                "org.example.tiny \"Tiny App\" 12 1.2.3 \"" + apk + "\" android.permission.INTERNET android.permission.CAMERA");
            AAPT.Badging badge = new AAPT().DumpBadging(new FileInfo(apk));
            Assert.Equal("Tiny App", badge.Application.Label);
            Assert.Equal("org.example.tiny", badge.Package.Name);
            Assert.Equal("12", badge.Package.VersionCode);
            Assert.Equal("1.2.3", badge.Package.VersionName);
            Assert.Equal("8", badge.SdkVersion);
            Assert.Equal("17", badge.TargetSdkVersion);
            Assert.Equal(new[] { "android.permission.INTERNET", "android.permission.CAMERA" }, badge.Permissions);
            // A file that is not an APK, here the adb stub, makes DumpBadging throw
            // InvalidDataException.
            Assert.Throws<InvalidDataException>(() => new AAPT().DumpBadging(new FileInfo(Path.Combine(phones.StubDir, "adb"))));
        }

        [Fact]
        public void SignedUpdateZipVerifiesWithJarsigner()
        {
            string zip = Path.Combine(Directory.CreateDirectory(phones.Root).FullName, "update.zip");
            using (var z = new ZipFile())
            {
                z.AddEntry("META-INF/com/google/android/updater-script", "ui_print(\"hi\");\n");
                z.AddEntry("system/build.prop", "ro.build.id=TEST\n");
                z.Save(zip);
            }
            // SignUpdateZip takes only the input path and writes update_signed.zip beside it,
            // which is where jarsigner looks.
            string signed = Path.Combine(phones.Root, "update_signed.zip");
            Assert.True(Signer.SignUpdateZip(zip));
            Assert.Contains("jar verified", PhoneStandIn.Run("jarsigner", "-verify \"" + signed + "\""));
            // A ROM signed by another key (CERT.*), edited and signed again: its old signature files go.
            using (var z = ZipFile.Read(signed))
            {
                // Renaming the entries that the first signing produced makes them look like
                // another key's signature files.
                z["META-INF/UPDATEZI.SF"].FileName = "META-INF/CERT.SF";
                z["META-INF/UPDATEZI.RSA"].FileName = "META-INF/CERT.RSA";
                z.UpdateEntry("system/build.prop", "ro.build.id=EDITED\n");
                z.Save(zip);
            }
            Assert.True(Signer.SignUpdateZip(zip));
            Assert.Contains("jar verified", PhoneStandIn.Run("jarsigner", "-verify \"" + signed + "\""));
            // A missing input gives false rather than an exception.
            Assert.False(Signer.SignUpdateZip(Path.Combine(phones.Root, "missing.zip")));
        }
    }
}
