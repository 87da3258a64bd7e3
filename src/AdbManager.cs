using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DroidManager.Core.Classes.Base;
using DroidManager.Core.Classes.Partition_Info;
using RegawMOD.Android;

namespace DroidManager
{
    /// <summary>
    /// The program's bridge to the phone. Every member works on the selected phone (a_Device)
    /// through the adb server that AndroidController keeps for the whole process; commands that
    /// change the phone run as root through su.
    /// </summary>
    public partial class AdbManager
    {
        /// <summary>
        /// The selected phone. Null until one is found or chosen; after a reboot a caller may set
        /// it to null, and the next command takes the first connected phone again.
        /// </summary>
        public Device a_Device;

        /// <summary>
        /// With startAdb the adb server is started (or joined) and the first connected phone is
        /// selected. Without it nothing is started: such an instance only inspects local APK files.
        /// </summary>
        public AdbManager(bool startAdb)
        {
            if (startAdb)
                a_Device = AndroidController.Instance.GetConnectedDevice();
        }

        private Device Phone
        {
            get
            {
                Device device = a_Device;
                if (device == null)
                    a_Device = device = AndroidController.Instance.GetConnectedDevice();
                return device;
            }
        }

        /// <summary>
        /// Runs adb with this argument line for the selected phone (or the given one) and returns
        /// what it printed (its error text when it wrote one), with "\n" line ends.
        /// </summary>
        private string Run(string arguments, Device device = null)
        {
            device = device ?? Phone;
            AdbCommand command = device == null ? Adb.FormAdbCommand(arguments) : Adb.FormAdbCommand(device, arguments);
            return Adb.ExecuteAdbCommand(command).Replace("\r", "");
        }

        /// <summary>
        /// Runs a command line in the phone's shell, as it would be typed at the phone's prompt.
        /// </summary>
        private string Shell(string command, Device device = null)
        {
            return Run("shell " + Arg(command), device);
        }

        /// <summary>
        /// Runs a command line in the phone's shell as root.
        /// </summary>
        private string Su(string command, Device device = null)
        {
            return Shell("su -c " + Quote(command), device);
        }

        /// <summary>
        /// One argument of adb's own command line.
        /// </summary>
        private static string Arg(string value)
        {
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// One word of the phone's sh, taken literally.
        /// </summary>
        private static string Quote(string value)
        {
            return "'" + value.Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// The program's work folder on the phone (BackUp, Temp, Screenshot, Logs).
        /// </summary>
        private const string WorkArea = "/sdcard/Droid_Manager/";

        #region Server, devices and selection
        public bool HasConnectedDevices
        {
            get { return AndroidController.Instance.HasConnectedDevices; }
        }

        public bool isAdbOn
        {
            get { return Adb.ServerRunning; }
        }

        /// <summary>
        /// Starts the adb server again (after KillAdbServer) and reads the device list.
        /// </summary>
        public void StartAndroid()
        {
            AndroidController.Instance.UpdateDeviceList();
        }

        public void KillAdbServer()
        {
            Adb.ExecuteAdbCommandNoReturn(Adb.FormAdbCommand("kill-server"));
        }

        /// <summary>
        /// Lets go of the adb server (it is killed) and the selected phone.
        /// </summary>
        public void DisposeAdbManager()
        {
            AndroidController.Instance.Dispose();
            a_Device = null;
        }

        /// <summary>
        /// Restarts adbd on the phone as root and waits until the phone is back.
        /// </summary>
        public void AdbRoot()
        {
            Run("root");
            Run("wait-for-device");
        }

        /// <summary>
        /// Blocks until a phone is connected.
        /// </summary>
        public void WaitForDevice()
        {
            AndroidController.Instance.WaitForDevice();
        }

        public void RefreshDeviceList()
        {
            AndroidController.Instance.UpdateDeviceList();
        }

        /// <summary>
        /// Serials of the connected phones as of the last refresh (a copy).
        /// </summary>
        public List<string> getConnectedDevices()
        {
            return AndroidController.Instance.ConnectedDevices;
        }

        public int getCount()
        {
            return AndroidController.Instance.ConnectedDevices.Count;
        }

        /// <summary>
        /// Selects the phone at this index of getConnectedDevices().
        /// </summary>
        public int SelectedDevice
        {
            set { a_Device = AndroidController.Instance.GetConnectedDevice(getConnectedDevices()[value]); }
        }

        /// <summary>
        /// The selected phone; its State is read afresh on each use.
        /// </summary>
        public Device AndroidDevice()
        {
            return Phone;
        }

        public Device setSourceDevice(string serial)
        {
            return AndroidController.Instance.GetConnectedDevice(serial);
        }

        /// <summary>
        /// The two phones of a sync: slot 0 the source, slot 1 the destination.
        /// </summary>
        private readonly Device[] syncDevices = new Device[2];

        /// <summary>
        /// Keeps the phone in its sync slot and returns its brand.
        /// </summary>
        public string getDeviceBrand(Device device, int slot)
        {
            syncDevices[slot] = device;
            return Shell("getprop ro.product.brand", device).Trim();
        }

        public string getAndroidVersion(int slot)
        {
            return Shell("getprop ro.build.version.release", syncDevices[slot]).Trim();
        }
        #endregion

        #region Device information
        public bool isRooted()
        {
            return Phone.HasRoot;
        }

        /// <summary>
        /// Asks the phone again, so an install made meanwhile is seen.
        /// </summary>
        public bool HasBusyBox()
        {
            return AndroidController.Instance.GetConnectedDevice(Phone.SerialNumber).BusyBox.IsInstalled;
        }

        /// <summary>
        /// 0 su version, 1 BusyBox version, 2 root (True/False).
        /// </summary>
        public List<string> getDeviceInfo()
        {
            return new List<string> { Phone.Su.Version, Phone.BusyBox.Version, Phone.HasRoot.ToString() };
        }

        /// <summary>
        /// 0 device name, 1 Android version, 2 manufacturer, 3 build ID.
        /// </summary>
        public List<string> getDeviceInformation()
        {
            string[] keys = { "ro.product.model", "ro.build.version.release", "ro.product.manufacturer", "ro.build.id" };
            return keys.Select(key => Shell("getprop " + key).Trim()).ToList();
        }

        /// <summary>
        /// 0 level, 1 scale, 2 technology, 3 health, 4 voltage (mV), from dumpsys battery.
        /// </summary>
        public List<string> getBatteryInformation()
        {
            var battery = new Dictionary<string, string>();
            foreach (string[] pair in Shell("dumpsys battery").Split('\n').Select(l => l.Split(new[] { ':' }, 2)).Where(p => p.Length == 2))
                battery[pair[0].Trim()] = pair[1].Trim();
            string[] health = { "", "Unknown", "Good", "Overheat", "Dead", "Over voltage", "Unspecified failure", "Cold" };
            return new List<string> { battery["level"], battery["scale"], battery["technology"],
                health[int.Parse(battery["health"])], battery["voltage"] };
        }

        /// <summary>
        /// One row per mounted partition, from busybox df.
        /// </summary>
        public ListofPartitoins getAvailablePartitions()
        {
            var partitions = new List<PartitionInfo>();
            foreach (string line in Shell("busybox df -Ph").Split('\n').Skip(1))
            {
                string[] c = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (c.Length >= 6)
                    partitions.Add(new PartitionInfo { fileSystem = c[0], size = c[1], used = c[2], free = c[3], percentage = c[4],
                        mountPoint = string.Join(" ", c.Skip(5)) });
            }
            return new ListofPartitoins { PartitionList = partitions };
        }

        public string getUpTime()
        {
            return Shell("uptime").Trim();
        }
        #endregion

        #region Files on the device
        /// <summary>
        /// The entries of a device folder: ".." first (not for "/"), then bare names, folders ending
        /// in "/". Hidden entries (always with showHidden) and the order follow ShowHiddenFiles and
        /// SortBySize. For a folder that can't be listed only ls's error lines ("ls: ...") come back.
        /// </summary>
        public List<string> getDirectoryMap(string devicePath, bool showHidden = false)
        {
            string options = (showHidden || AppSettings.Default.ShowHiddenFiles ? " -A" : "") + (AppSettings.Default.SortBySize ? " -S" : "");
            List<string> lines = Su("busybox ls -1 -p -L" + options + " " + Quote(devicePath))
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            List<string> entries = lines.Where(line => !line.StartsWith("ls:")).ToList();
            if (entries.Count == 0 && lines.Count > 0)
                return lines;
            if (devicePath != "/")
                entries.Insert(0, "..");
            return entries;
        }

        /// <summary>
        /// Full device paths of the items under deviceDir whose name matches the pattern (a
        /// shell wildcard such as *.apk).
        /// </summary>
        public List<string> Search(string deviceDir, string pattern)
        {
            return Su("busybox find " + Quote(deviceDir) + " -name " + Quote(pattern) + " 2>/dev/null")
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Copies a PC file to a device folder (ending in "/") or to a full device path.
        /// </summary>
        public void pushFiles(string localPath, string devicePath)
        {
            Run("push " + Arg(localPath) + " " + Arg(devicePath));
        }

        /// <summary>
        /// Copies a device file or folder (its contents) to PullDirectory\localName, or to
        /// Folder_Temp\localName; then opens the pull folder when OpenPullDirectory is set.
        /// </summary>
        public void pullFiles(string devicePath, string localName, bool toTempFolder)
        {
            PullToSpecificDir(devicePath, toTempFolder ? GlobalVariables.Folder_Temp : AppSettings.Default.PullDirectory, localName);
            if (AppSettings.Default.OpenPullDirectory)
            {
                try
                {
                    Process.Start(AppSettings.Default.PullDirectory);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Copies a device file or folder to localDir\localName. The name may start with "\"
        /// (still under localDir) or be a full path of its own.
        /// </summary>
        public void PullToSpecificDir(string devicePath, string localDir, string localName)
        {
            string target = Path.Combine(localDir, localName.TrimStart('\\').Replace('\\', Path.DirectorySeparatorChar));
            Run("pull " + Arg(devicePath) + " " + Arg(target));
        }

        /// <summary>
        /// Removes a file or folder ("*" matches as in the shell) and returns rm's output.
        /// </summary>
        public string DeleteItem(string devicePath)
        {
            return Su("busybox rm -rf " + Quote(devicePath).Replace("*", "'*'"));
        }

        public void CreateFolder(string folderName, string parentDir)
        {
            Su("busybox mkdir -p " + Quote(parentDir + folderName));
        }

        public void CreateFile(string fileName, string parentDir)
        {
            Su("busybox touch " + Quote(parentDir + fileName));
        }

        /// <summary>
        /// The program's folders on the phone: BackUp, Temp, Screenshot and Logs.
        /// </summary>
        public void CreateDefaultDirs()
        {
            Su("busybox mkdir -p " + string.Join(" ", new[] { "BackUp", "Temp", "Screenshot", "Logs" }.Select(dir => WorkArea + dir)));
        }

        /// <summary>
        /// Moves an item into a device folder; /system is writable meanwhile.
        /// </summary>
        public void MoveFile(string sourcePath, string destinationDir)
        {
            RemountSystemRW();
            Su("busybox mv " + Quote(sourcePath) + " " + Quote(destinationDir));
            RemountSystemRO();
        }

        /// <summary>
        /// Renames an item; the new name is a full path or a bare name in the item's own folder.
        /// /system is writable meanwhile.
        /// </summary>
        public void RenameItem(string oldPath, string newPathOrName)
        {
            if (!newPathOrName.Contains("/"))
                newPathOrName = oldPath.Substring(0, oldPath.TrimEnd('/').LastIndexOf('/') + 1) + newPathOrName;
            RemountSystemRW();
            Su("busybox mv " + Quote(oldPath) + " " + Quote(newPathOrName));
            RemountSystemRO();
        }

        /// <summary>
        /// 0 owner, 1 group, 2 others (0-7 each), 3 the special digit (setuid 4, setgid 2, sticky 1).
        /// </summary>
        public List<int> getPermissions(string devicePath, bool isDirectory)
        {
            string mode = Su("busybox ls " + (isDirectory ? "-ld " : "-l ") + Quote(devicePath));
            List<int> permissions = new List<int> { 0, 0, 0, 0 };
            for (int i = 0; i < 9 && i + 1 < mode.Length; i++)
            {
                char c = mode[i + 1];
                if (c != '-' && c != 'S' && c != 'T')
                    permissions[i / 3] += 4 >> (i % 3);
                if (i % 3 == 2 && "sStT".IndexOf(c) >= 0)
                    permissions[3] += 4 >> (i / 3);
            }
            return permissions;
        }

        /// <summary>
        /// chmod with the mode in AppSettings.Default.Permissions.
        /// </summary>
        public void setPermissions(Device device, string devicePath)
        {
            Su("busybox chmod " + AppSettings.Default.Permissions + " " + Quote(devicePath), device);
        }

        /// <summary>
        /// chmod with the octal digits given as a number (755, 6755); returns "" or the error.
        /// </summary>
        public string setPermissionsByDigit(Device device, string devicePath, int mode)
        {
            return Su("busybox chmod " + mode + " " + Quote(devicePath), device).Trim();
        }

        public string getOwner(string devicePath)
        {
            return Su("busybox ls -ld " + Quote(devicePath)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[2];
        }

        public void setOwner(string devicePath, string owner)
        {
            Su("busybox chown -R " + Quote(owner + ":" + owner) + " " + Quote(devicePath));
        }

        /// <summary>
        /// The MD5 sum of a device file; "" for a folder.
        /// </summary>
        public string getMD5Sum(string itemName, string itemDir)
        {
            return Regex.Match(Su("busybox md5sum " + Quote(itemDir + itemName)), "^[0-9a-f]{32}").Value;
        }

        /// <summary>
        /// The size as du shows it (e.g. "4.0K"), or du's error text.
        /// </summary>
        public string getItemSize(string itemDir, string itemName)
        {
            return Su("busybox du -sh " + Quote(itemDir + itemName)).Trim().Split('\t')[0];
        }

        /// <summary>
        /// Writes a hex dump of the file to /sdcard/Droid_Manager/Temp/hexDump.
        /// </summary>
        public void getHexDump(string itemDir, string itemName)
        {
            Su("busybox hexdump -C " + Quote(itemDir + itemName) + " > " + WorkArea + "Temp/hexDump");
        }

        /// <summary>
        /// Pulls the file into the temp folder, opens it in Notepad and, once Notepad is closed,
        /// pushes it back.
        /// </summary>
        public void EditFile(string itemDir, string itemName)
        {
            string localFile = Path.Combine(GlobalVariables.Folder_Temp, itemName);
            PullToSpecificDir(itemDir + itemName, GlobalVariables.Folder_Temp, itemName);
            using (Process editor = Process.Start(new ProcessStartInfo("notepad", Arg(localFile)) { UseShellExecute = false }))
                editor.WaitForExit();
            RemountSystemRW();
            pushFiles(localFile, itemDir + itemName);
            RemountSystemRO();
        }

        /// <summary>
        /// Pulls the file into the temp folder and opens it in Notepad++.
        /// </summary>
        public void ViewFile(string itemDir, string itemName)
        {
            PullToSpecificDir(itemDir + itemName, GlobalVariables.Folder_Temp, itemName);
            Process.Start("notepad++", Arg(Path.Combine(GlobalVariables.Folder_Temp, itemName)));
        }

        /// <summary>
        /// Joins the parts, escaping the characters that break adb shell commands.
        /// </summary>
        public string FinalString(params string[] parts)
        {
            return string.Concat(parts.Select(part => part.Replace(" ", @"\ ").Replace("(", @"\(").Replace(")", @"\)").Replace("-", @"\-")
                .Replace("[", @"\[").Replace("]", @"\]").Replace("&", @"\&").Replace("'", "")));
        }

        public void RemountSystemRW()
        {
            Su((Phone.BusyBox.IsInstalled ? "busybox " : "") + "mount -o rw,remount /system");
        }

        public void RemountSystemRO()
        {
            Su((Phone.BusyBox.IsInstalled ? "busybox " : "") + "mount -o ro,remount /system");
        }

        /// <summary>
        /// Runs adb with these arguments (no "adb", no "-s") for the selected phone; returns its output.
        /// </summary>
        public string CustomAdbCommand(string adbArguments)
        {
            return Run(adbArguments);
        }

        public void CustomAdbCommandNoReturn(string adbArguments)
        {
            Run(adbArguments);
        }
        #endregion

        #region Tar archives on the device
        /// <summary>
        /// Starts tarring the items (full device paths in one folder, kept in the archive by their
        /// names there) into tarDir + tarName: mode 0 a .tar, 1 a .tar.gz. Returns the running adb process.
        /// </summary>
        public Process CreateTarFile(string tarDir, string tarName, List<string> items, int mode)
        {
            string extension = mode == 1 ? ".tar.gz" : ".tar";
            if (!tarName.EndsWith(extension))
                tarName += extension;
            string folder = items[0].Substring(0, items[0].TrimEnd('/').LastIndexOf('/') + 1);
            string command = "cd " + Quote(folder) + " && " + Tar(tarName) + "cf " + Quote(tarDir + tarName) + " "
                + string.Join(" ", items.Select(item => Quote(item.Substring(folder.Length))));
            string arguments = "-s " + Phone.SerialNumber + " shell " + Arg("su -c " + Quote(command));
            return Process.Start(new ProcessStartInfo(GlobalVariables.AdbPath.Trim('"'), arguments) { UseShellExecute = false, CreateNoWindow = true });
        }

        /// <summary>
        /// busybox tar with -z for a gzipped archive, ready for the operation letters.
        /// </summary>
        private static string Tar(string tarName)
        {
            return "busybox tar -" + (tarName.EndsWith("gz") ? "z" : "");
        }

        /// <summary>
        /// The entries one level below innerPath ("" is the archive's root; folders end in "/"),
        /// after ".." when innerPath is not the root.
        /// </summary>
        public List<string> getTarContent(string tarDir, string tarName, string innerPath)
        {
            List<string> entries = new List<string>();
            if (innerPath.Length > 0)
                entries.Add("..");
            foreach (string entry in Su(Tar(tarName) + "tf " + Quote(tarDir + tarName)).Split('\n'))
            {
                if (!entry.StartsWith(innerPath) || entry.Length == innerPath.Length)
                    continue;
                string rest = entry.Substring(innerPath.Length);
                string name = rest.Contains("/") ? rest.Substring(0, rest.IndexOf('/') + 1) : rest;
                if (!entries.Contains(name))
                    entries.Add(name);
            }
            return entries;
        }

        /// <summary>
        /// Extracts the archive into destinationDir; "" means a folder beside the archive named
        /// after it without its last extension.
        /// </summary>
        public void ExtractTarFile(string tarDir, string tarName, string destinationDir)
        {
            Untar(tarDir, tarName, destinationDir, "");
        }

        /// <summary>
        /// Extracts one entry (innerDir + entryName) the way ExtractionChoise says: 0 to the PC
        /// only (through the device's Temp folder), 1 beside the archive only, 2 beside the archive
        /// and to the PC. The PC folder is TarExtractDir, or PullDirectory while none is chosen.
        /// </summary>
        public void ExtractSingleFile(string tarDir, string tarName, string innerDir, string entryName, System.Windows.Controls.TextBox progress)
        {
            int choice = AppSettings.Default.ExtractionChoise;
            string entry = innerDir + entryName;
            progress.Dispatcher.BeginInvoke(new Action(() => { progress.Text = GlobalVariables.GetUIString("Content_ExractingFile") + " " + entry; }));
            string destination = Untar(tarDir, tarName, choice == 0 ? WorkArea + "Temp" : "", entry);
            if (choice != 1)
                PullToSpecificDir(destination + "/" + entry, AppSettings.Default.TarExtractDir.Length > 0 ? AppSettings.Default.TarExtractDir : AppSettings.Default.PullDirectory, entryName);
            if (choice == 0)
            {
                DeleteItem(destination);
                CreateFolder("Temp", WorkArea);
            }
            progress.Dispatcher.BeginInvoke(new Action(() => { progress.Text += Environment.NewLine + GlobalVariables.GetUIString("Header_Done"); }));
        }

        /// <summary>
        /// Extracts the whole archive, or only entry, into destination (see ExtractTarFile) and
        /// returns the folder used.
        /// </summary>
        private string Untar(string tarDir, string tarName, string destination, string entry)
        {
            if (destination.Length == 0)
                destination = tarDir + tarName.Substring(0, tarName.LastIndexOf('.'));
            Su("busybox mkdir -p " + Quote(destination) + " && " + Tar(tarName) + "xf " + Quote(tarDir + tarName) + " -C " + Quote(destination)
                + (entry.Length > 0 ? " " + Quote(entry) : ""));
            return destination;
        }
        #endregion

        #region Logs and screen
        private static string Stamp
        {
            get { return DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"); }
        }

        /// <summary>
        /// Saves the phone's log into /sdcard/Droid_Manager/Logs/.
        /// </summary>
        public void ExtractLogCat()
        {
            Su("logcat -d > " + WorkArea + "Logs/LogCat_" + Stamp + ".txt");
        }

        /// <summary>
        /// Saves the kernel log into /sdcard/Droid_Manager/Logs/.
        /// </summary>
        public void ExtractKernelLog()
        {
            Su("dmesg > " + WorkArea + "Logs/KernelLog_" + Stamp + ".txt");
        }

        /// <summary>
        /// Saves the screen as /sdcard/Droid_Manager/Screenshot/Screenshot&lt;n&gt;.png and returns n.
        /// </summary>
        public int SnapScreenshot()
        {
            int number = new Random().Next(1000000);
            Su("screencap -p " + WorkArea + "Screenshot/Screenshot" + number + ".png");
            return number;
        }

        /// <summary>
        /// Copies a screenshot to PullDirectory\Screenshots\localName.
        /// </summary>
        public void pullScreenshot(string devicePath, string localName)
        {
            string folder = Path.Combine(AppSettings.Default.PullDirectory, "Screenshots");
            Directory.CreateDirectory(folder);
            PullToSpecificDir(devicePath, folder, localName);
        }

        /// <summary>
        /// Records the screen for timeLimit seconds into /sdcard/Droid_Manager/Screenshot/ and then
        /// copies the video to PullDirectory\Screenshots; returns when both are done.
        /// </summary>
        public void RecordScreenAsync(string size, string timeLimit, bool rotate, string outputName, string bitRateMbps)
        {
            if (!outputName.EndsWith(".mp4"))
                outputName += ".mp4";
            string video = WorkArea + "Screenshot/" + outputName;
            Su("screenrecord" + (size.Length > 0 ? " --size " + Quote(size) : "") + " --time-limit " + Quote(timeLimit.Trim())
                + " --bit-rate " + Quote(bitRateMbps + "000000") + (rotate ? " --rotate" : "") + " " + Quote(video));
            pullScreenshot(video, outputName);
        }
        #endregion

        #region Reboot
        public void RebootDevice()
        {
            Run("reboot");
        }

        public void SystemToRecovery()
        {
            Run("reboot recovery");
        }

        public void SystemToFastboot()
        {
            Run("reboot bootloader");
        }
        #endregion
    }
}
