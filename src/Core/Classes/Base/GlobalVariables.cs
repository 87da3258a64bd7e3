using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Resources;
using RegawMOD.Android;
using WPFLocalizeExtension.Engine;

namespace DroidManager.Core.Classes.Base
{
    /// <summary>
    /// Values shared by every window: the UI string table, the program's PC folders, adb, the
    /// update channels and the connected devices. Folders that hang off PullDirectory are worked out
    /// on each access, because PullDirectory changes while the program runs.
    /// </summary>
    public class GlobalVariables
    {
        public enum AppBackupType { AllApps, SelectedAppOnly, SelectedDataOnly, SelectedAppAndData }

        public enum AppRestoreType { AppOnly, DataOnly, AppAndData }

        /// <summary>
        /// Run by a message panel to play its owner's HideMessage storyboard.
        /// </summary>
        public delegate void HideAnimation();

        private static readonly ResourceManager UIStrings = new ResourceManager("DroidManager.Properties.UIStrings", typeof(GlobalVariables).Assembly);

        /// <summary>
        /// The UI text for key in the culture set through LocalizeDictionary.Instance.Culture. An
        /// unknown key comes back as itself.
        /// </summary>
        public static string GetUIString(string key)
        {
            return UIStrings.GetString(key, LocalizeDictionary.Instance.Culture) ?? key;
        }

        public static string Folder_UserDocuments
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DroidManager"); }
        }

        public static string Folder_Temp
        {
            get { return Path.Combine(AppSettings.Default.PullDirectory, "Temp"); }
        }

        public static string Folder_LogAndError
        {
            get { return Path.Combine(AppSettings.Default.PullDirectory, "Logs"); }
        }

        public static string Folder_BuildPropFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DroidManager", "Buildprop"); }
        }

        /// <summary>
        /// The program's folder, without a trailing separator.
        /// </summary>
        public static string ProgramDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>
        /// Creates the PC folders the program writes to. The ones under PullDirectory wait until a
        /// PullDirectory is chosen ("-1" means none yet).
        /// </summary>
        public static void CreateDefaultDirs()
        {
            Directory.CreateDirectory(Folder_UserDocuments);
            Directory.CreateDirectory(Folder_BuildPropFile);
            if (AppSettings.Default.PullDirectory != "-1")
            {
                Directory.CreateDirectory(Folder_Temp);
                Directory.CreateDirectory(Folder_LogAndError);
            }
        }

        /// <summary>
        /// True when a default app backup folder is chosen and exists.
        /// </summary>
        public static bool CheckBackupDir()
        {
            return AppSettings.Default.DefaultAPPBackupDir != "-1" && Directory.Exists(AppSettings.Default.DefaultAPPBackupDir);
        }

        public static bool IsJustWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// The adb beside the program (quoted, as it is typed into cmd.exe), else "adb" from PATH.
        /// </summary>
        public static string AdbPath
        {
            get
            {
                string local = Path.Combine(ProgramDirectory, IsJustWindows ? "adb.exe" : "adb");
                return File.Exists(local) ? "\"" + local + "\"" : "adb";
            }
        }

        public static int ActiveDevices
        {
            get { return ConnectedSerials().Count; }
        }

        /// <summary>
        /// "-s SERIAL " for the first connected device, put in front of adb arguments; empty when
        /// none is connected.
        /// </summary>
        public static string DeviceID
        {
            get
            {
                List<string> serials = ConnectedSerials();
                return serials.Count > 0 ? "-s " + serials[0] + " " : "";
            }
        }

        public static string DeviceTmpPath = "/sdcard/Droid_Manager/Temp";

        /// <summary>
        /// Serials of the connected devices, the list refreshed first.
        /// </summary>
        private static List<string> ConnectedSerials()
        {
            AndroidController.Instance.UpdateDeviceList();
            return AndroidController.Instance.ConnectedDevices;
        }

        public static string AssemblyVersion
        {
            get { return typeof(GlobalVariables).Assembly.GetName().Version.ToString(3); }
        }

        public static string StableChannel = "Stable";
        public static string BetaChannel = "Beta";

        /// <summary>
        /// The running build is the one installed from either channel.
        /// </summary>
        public static string Stable_Version
        {
            get { return AssemblyVersion; }
        }

        public static string Beta_Version
        {
            get { return AssemblyVersion; }
        }

        /// <summary>
        /// This build's date as "day:month", the form the update files use.
        /// </summary>
        public static string Stable_ReleaseDate
        {
            get
            {
                DateTime built = File.GetLastWriteTime(typeof(GlobalVariables).Assembly.Location);
                return built.Day + ":" + built.Month;
            }
        }

        public static string Beta_ReleaseDate
        {
            get { return Stable_ReleaseDate; }
        }

        /// <summary>
        /// Where the update descriptors are downloaded from: the appSettings "URLStable" and
        /// "URLBeta" of DroidManager.exe.config, else the addresses below.
        /// </summary>
        public static string URLStable
        {
            get { return ConfigurationManager.AppSettings["URLStable"] ?? "http://localhost/DroidManager/Update.txt"; }
        }

        public static string URLBeta
        {
            get { return ConfigurationManager.AppSettings["URLBeta"] ?? "http://localhost/DroidManager/Update-Beta.txt"; }
        }
    }
}
