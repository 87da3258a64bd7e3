using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DroidManager.Core.Classes.Base;
using Ionic.Zip;
using RegawMOD.Android;

namespace DroidManager
{
    /// <summary>
    /// Apps, app and root-tweak backups, nandroid, root tools and fastboot.
    /// </summary>
    public partial class AdbManager
    {
        /// <summary>
        /// The phone's staging folder for backups: archives are made and unpacked here.
        /// </summary>
        private const string BackUpFolder = "/mnt/sdcard/Droid_Manager/BackUp/";

        /// <summary>
        /// The outcome of the last restore, kept for a caller to read after its window closes.
        /// </summary>
        public string DummyRestoreResult { get; set; }

        #region Apps

        /// <summary>
        /// installFlag 1 installs for the user (adb install); 0 puts the APK into installDir (the
        /// system app folder) as apkName, mode 644.
        /// </summary>
        public void InstallAPK(string localApk, string installDir = "", int installFlag = 1, string apkName = "")
        {
            if (installFlag == 0)
                PushIntoSystem(localApk, installDir + apkName, "644", "");
            else
                Run("install " + Arg(localApk));
        }

        /// <summary>
        /// Installs the APK on the SD card.
        /// </summary>
        public void InstallExternal(string localApk)
        {
            Run("install -s " + Arg(localApk));
        }

        public void UninstallApp(string packageName)
        {
            Run("uninstall " + packageName);
        }

        /// <summary>
        /// The package id (as in /data/data/&lt;id&gt;); text starting "Failed" when the APK can't be read.
        /// </summary>
        public string getPackageTitle(string localApk)
        {
            try
            {
                return Badging(localApk).Package.Name;
            }
            catch (Exception ex)
            {
                return "Failed to read " + localApk + ": " + ex.Message;
            }
        }

        /// <summary>
        /// The app's label and version, e.g. "Settings 4.2.2": the name its backup folder and
        /// renamed APK files get.
        /// </summary>
        public string getPackageName(string localApk)
        {
            AAPT.Badging badging = Badging(localApk);
            return badging.Application.Label + " " + badging.Package.VersionName;
        }

        /// <summary>
        /// The app's label.
        /// </summary>
        public string getAppName(string localApk)
        {
            return Badging(localApk).Application.Label;
        }

        public string getSDKVersions(string localApk)
        {
            AAPT.Badging badging = Badging(localApk);
            return "Minimum SDK: " + badging.SdkVersion + "\nTarget SDK: " + badging.TargetSdkVersion;
        }

        public List<string> getPackagePermissions(string localApk)
        {
            return Badging(localApk).Permissions;
        }

        /// <summary>
        /// Unzips the APK's icon into outputDir\&lt;app name&gt; Icon\ (keeping its path inside the APK).
        /// </summary>
        public void getAPKIcon(string apkFileName, string apkDir, string outputDir)
        {
            string apk = Path.Combine(apkDir, apkFileName);
            AAPT.Badging badging = Badging(apk);
            if (string.IsNullOrEmpty(badging.Application.Icon))
                return;
            using (ZipFile zip = ZipFile.Read(apk))
            {
                ZipEntry icon = zip[badging.Application.Icon];
                if (icon != null)
                    icon.Extract(Path.Combine(outputDir, badging.Application.Label + " Icon"), ExtractExistingFileAction.OverwriteSilently);
            }
        }

        private static AAPT.Badging Badging(string localApk)
        {
            return new AAPT().DumpBadging(new FileInfo(localApk));
        }

        /// <summary>
        /// The app's memory use; "No process found for: ..." when it does not run.
        /// </summary>
        public string getAppUsageInfo(string packageName)
        {
            return Shell("dumpsys meminfo " + packageName);
        }

        /// <summary>
        /// source 1: the module is moduleDir + moduleName on the phone; 0: it is in the PC folder
        /// moduleDir and is pushed to the phone first.
        /// </summary>
        public void InstallKernelModule(string moduleName, string moduleDir, int source)
        {
            string module = moduleDir + moduleName;
            if (source == 0)
            {
                module = WorkArea + "Temp/" + moduleName;
                Run("push " + Arg(Path.Combine(moduleDir, moduleName)) + " " + Arg(module));
            }
            Su("busybox insmod " + Quote(module));
        }

        /// <summary>
        /// The names of the loaded kernel modules.
        /// </summary>
        public List<string> getRunningModules()
        {
            return Shell("cat /proc/modules").Split('\n').Where(l => l.Trim().Length > 0).Select(l => l.Split(' ')[0]).ToList();
        }

        #endregion

        #region App backup and restore

        /// <summary>
        /// Copies an APK from the phone to localDir\localFileName.
        /// </summary>
        public void BackUpAPKFiles(string deviceApkPath, string localFileName, string localDir)
        {
            Run("pull " + Arg(deviceApkPath) + " " + Arg(Path.Combine(localDir, localFileName)));
        }

        /// <summary>
        /// Packs the app's data folder into &lt;package&gt;.tgz in the staging folder.
        /// </summary>
        public void CreateBackUp(string packageName)
        {
            Su("mkdir -p " + BackUpFolder + " && tar -czf " + Quote(BackUpFolder + packageName + ".tgz") + " " + Quote("/data/data/" + packageName));
        }

        /// <summary>
        /// Copies an archive of the staging folder to the PC.
        /// </summary>
        public void pullDataFiles(string archiveName, string localPath)
        {
            Run("pull " + Arg(BackUpFolder + archiveName) + " " + Arg(localPath));
        }

        public void ClearBackUpCache()
        {
            Su("rm -rf " + BackUpFolder + "*");
        }

        /// <summary>
        /// Unpacks an archive of the staging folder over the phone's root (its entries hold their
        /// absolute paths), with /system writable meanwhile: a .tgz, or a .zip such as the theme/mod
        /// backup, whose META-INF (the recovery's script) is left out. Empty when it went well, else
        /// the error.
        /// </summary>
        public string RestoreBackUp(string archiveName)
        {
            string archive = Quote(BackUpFolder + archiveName);
            return Su("mount -o remount,rw /system; " + (archiveName.EndsWith(".zip") ? "unzip -oq " + archive + " -x 'META-INF/*' -d /"
                : "tar -xzf " + archive + " -C /") + "; mount -o remount,ro /system");
        }

        #endregion

        #region Root-tweak and item backups

        /// <summary>
        /// The init.d scripts (full phone paths) go into InitdScripts.tgz in the staging folder.
        /// </summary>
        public void backupInitdScripts(List<string> scriptPaths)
        {
            Su("mkdir -p " + BackUpFolder + " && tar -czf " + BackUpFolder + "InitdScripts.tgz " + string.Join(" ", scriptPaths.Select(Quote)));
        }

        /// <summary>
        /// The boot animation - the phone's own or a zip chosen on the PC - goes into
        /// bootanimation.tgz in the staging folder as system/media/bootanimation.zip, so restoring
        /// it puts it in place.
        /// </summary>
        public void backupBootAnimation(string bootAnimation)
        {
            string root = File.Exists(bootAnimation) ? BackUpFolder + "boot/" : "/";
            if (root != "/")
            {
                Su("mkdir -p " + root + "system/media");
                Run("push " + Arg(bootAnimation) + " " + Arg(root + "system/media/bootanimation.zip"));
            }
            Su("mkdir -p " + BackUpFolder + " && tar -czf " + BackUpFolder + "bootanimation.tgz -C " + root + " system/media/bootanimation.zip"
                + (root == "/" ? "" : " && rm -r " + root));
        }

        /// <summary>
        /// The chosen build.prop lines go into the staging folder as partName.
        /// </summary>
        public void backupBuildProp(List<string> lines, string partName)
        {
            string part = Path.GetTempFileName();
            File.WriteAllText(part, string.Join("\n", lines) + "\n");
            Run("push " + Arg(part) + " " + Arg(BackUpFolder + partName));
            File.Delete(part);
        }

        /// <summary>
        /// Packs the parts made (boot animation, init.d scripts and the build.prop part) into one
        /// archive in the staging folder; unpacking it puts them back there.
        /// </summary>
        public void mergeBackUpFiles(string archiveName, string buildPartName)
        {
            Su("tar -czf " + BackUpFolder + archiveName + " $(ls " + string.Join(" ",
                new[] { "bootanimation.tgz", "InitdScripts.tgz", buildPartName }.Select(p => BackUpFolder + p)) + " 2>/dev/null)");
        }

        /// <summary>
        /// Packs a phone item (its path already escaped for the shell) into &lt;name&gt;.tgz and copies
        /// that to the pull folder.
        /// </summary>
        public void BackupSelectedItem(string devicePath)
        {
            string name = devicePath.TrimEnd('/');
            name = name.Substring(name.LastIndexOf('/') + 1).Replace("\\", "");
            Su("mkdir -p " + BackUpFolder + " && tar -czf " + Quote(BackUpFolder + name + ".tgz") + " " + devicePath);
            Run("pull " + Arg(BackUpFolder + name + ".tgz") + " " + Arg(Path.Combine(AppSettings.Default.PullDirectory, name + ".tgz")));
        }

        /// <summary>
        /// Copies a phone folder into the PC folder localDir.
        /// </summary>
        public void BackUpToPc(string devicePath, string localDir)
        {
            Run("pull " + Arg(devicePath) + " " + Arg(localDir));
        }

        #endregion

        #region Nandroid

        public bool isOnAndroidInstalled()
        {
            return IsOnPhone("/system/bin/onandroid");
        }

        public string onAndroidVersion()
        {
            return Su("onandroid -v").Trim();
        }

        public void InstallonAndroid()
        {
            InstallonAndroid(BundledTool("onandroid"));
        }

        public void InstallonAndroid(string localScript)
        {
            PushIntoSystem(localScript, "/system/bin/onandroid", "755", "");
        }

        public bool isMkyaffs2ImgInstalled()
        {
            return IsOnPhone("/system/bin/mkyaffs2image");
        }

        public void InstallMkYaffs2Img()
        {
            PushIntoSystem(BundledTool("mkyaffs2image"), "/system/bin/mkyaffs2image", "755", "");
        }

        public bool isDedupeInstalled()
        {
            return IsOnPhone("/system/bin/dedupe");
        }

        public void InstallDedupe()
        {
            PushIntoSystem(BundledTool("dedupe"), "/system/bin/dedupe", "755", "");
        }

        /// <summary>
        /// A nandroid backup with onandroid's defaults; returns when it is done.
        /// </summary>
        public void BackUpData()
        {
            Su("onandroid");
        }

        /// <summary>
        /// Runs an onandroid command line given as adb arguments ("shell su -c \"onandroid ...\"").
        /// </summary>
        public void CreateCustomNANDROIDBackup(string adbCommand)
        {
            Run(adbCommand);
        }

        /// <summary>
        /// "path:name" for each CWM backup (the path without a trailing "/").
        /// </summary>
        public List<string> getAvailableCWMBackups()
        {
            return BackupFolders("clockworkmod/backup/*/", "");
        }

        /// <summary>
        /// "path:name" for each TWRP backup (the path ends with "/").
        /// </summary>
        public List<string> getAvailableTWRPBackups()
        {
            return BackupFolders("TWRP/BACKUPS/*/*/", "/");
        }

        /// <summary>
        /// "path:name" for each folder matching pattern on the internal and the external card.
        /// </summary>
        private List<string> BackupFolders(string pattern, string pathEnd)
        {
            string found = Su("for d in /sdcard/" + pattern + " /storage/sdcard1/" + pattern + "; do [ -d \"$d\" ] && echo \"$d\"; done");
            var backups = new List<string>();
            foreach (string line in found.Split('\n').Select(l => l.Trim().TrimEnd('/')).Where(l => l.Length > 0))
                backups.Add(line.Substring(0, line.LastIndexOf('/')) + pathEnd + ":" + line.Substring(line.LastIndexOf('/') + 1));
            return backups;
        }

        #endregion

        #region Root tools

        public void InstallBusyBox()
        {
            InstallBusyBox(BundledTool("busybox"));
        }

        /// <summary>
        /// Puts the binary in /system/xbin and links its applets there; the selected phone is read
        /// again, so its BusyBox shows the one installed.
        /// </summary>
        public void InstallBusyBox(string localBinary)
        {
            PushIntoSystem(localBinary, "/system/xbin/busybox", "755", "busybox --install -s /system/xbin");
            a_Device = AndroidController.Instance.GetConnectedDevice(Phone.SerialNumber);
        }

        /// <summary>
        /// Installs (or updates) the Superuser app; "" installs the one beside the program.
        /// </summary>
        public void InstallSuperUserApk(string localApk)
        {
            Run("install -r " + Arg(localApk.Length == 0 ? BundledTool("Superuser.apk") : localApk));
        }

        public void InstallSUBinaries()
        {
            InstallSUBinaries(BundledTool("su"));
        }

        public void InstallSUBinaries(string localBinary)
        {
            PushIntoSystem(localBinary, "/system/xbin/su", "6755", "");
        }

        /// <summary>
        /// A tool the program pushes to phones: Binaries\name beside the program.
        /// </summary>
        private static string BundledTool(string name)
        {
            return Path.Combine(GlobalVariables.ProgramDirectory, "Binaries", name);
        }

        /// <summary>
        /// Puts a local file at devicePath under /system with mode, then runs then (if any): the file
        /// is pushed to /data/local/tmp and copied into place as root, /system writable meanwhile.
        /// </summary>
        private void PushIntoSystem(string localFile, string devicePath, string mode, string then)
        {
            string staged = "/data/local/tmp/" + devicePath.Substring(devicePath.LastIndexOf('/') + 1);
            Run("push " + Arg(localFile) + " " + Arg(staged));
            Su("mount -o remount,rw /system; cp -f " + Quote(staged) + " " + Quote(devicePath) + "; chmod " + mode + " " + Quote(devicePath)
                + "; rm " + Quote(staged) + (then.Length > 0 ? "; " + then : "") + "; mount -o remount,ro /system");
        }

        private bool IsOnPhone(string devicePath)
        {
            return Shell("ls " + devicePath).Trim() == devicePath;
        }

        #endregion

        #region Fastboot

        public string FlashIMGFile(string localImage, string partition)
        {
            return Fastboot.ExecuteFastbootCommand(Fastboot.FormFastbootCommand(Phone, "flash", partition, Arg(localImage)));
        }

        public string ErasePartition(string partition)
        {
            return Fastboot.ExecuteFastbootCommand(Fastboot.FormFastbootCommand(Phone, "erase", partition));
        }

        /// <summary>
        /// Runs fastboot with the given arguments (without the word "fastboot").
        /// </summary>
        public string CustomFastbootCommand(string fastbootArguments)
        {
            return Fastboot.ExecuteFastbootCommand(Fastboot.FormFastbootCommand(Phone, fastbootArguments.Trim()));
        }

        #endregion
    }
}
