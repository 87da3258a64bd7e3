/*
 * Copies apps, init.d scripts, the boot animation and SD card files from one Android device to
 * another over adb. Every transfer goes through the local TempFiles folder under
 * AppSettings.Default.PullDirectory. A file is pulled from SourceDev there, then pushed or
 * installed to DestinationDev, then the local copy is deleted. Writes into /system are wrapped in
 * a read/write remount and a read-only remount. The constructor resolves SourceDev, but
 * setDestinationDev must be called before any method that touches DestinationDev, since it stays
 * null until then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RegawMOD.Android;

namespace DroidManager.SendUSB
{
    class SendManager
    {
        private Device sourcedev = null; 
        private Device destinationdev = null;
        /// <summary>
        /// Used only to look devices up by serial; commands themselves go through the static Adb
        /// helpers.
        /// </summary>
        private AndroidController adb = null;
        private String sourceserial = null;

        #region getter-setter
        public Device SourceDev
        {
            get { return sourcedev; }
            set { sourcedev = value; }
        }

        public Device DestinationDev
        {
            get { return destinationdev; }
            set { destinationdev = value; }
        }

        public String SourceSerial
        {
            get { return sourceserial; }
            set { sourceserial = value; }
        }
        #endregion

        /// <summary>
        /// Resolves the source device at once from the serial, so the serial must belong to a
        /// device already connected to this controller.
        /// </summary>
        public SendManager(String sourceSerial, AndroidController AdbInstance)
        {
            this.adb = AdbInstance;
            this.SourceSerial = sourceSerial;
            setSourceDevice();
        }

        /// <summary>
        /// Sets SourceDev
        /// </summary>
        public void setSourceDevice()
        {
            SourceDev = adb.GetConnectedDevice(SourceSerial);
        }

        /// <summary>
        /// Sets DestinationDev
        /// </summary>
        /// <param name="serial"></param>
        public void setDestinationDev(String serial)
        {
            DestinationDev = adb.GetConnectedDevice(serial);
        }
        /// <summary>
        /// Fixes the path names by escaping characters that break adb commands
        /// </summary>
        /// <param name="stringToFix"></param>
        /// <returns></returns>
        public String FinalString(String stringToFix)
        {
            // Each Replace runs over the output of the one before, so the space rule comes first
            // and the later rules never touch the backslashes it adds. For example, "My App
            // (1).apk" becomes "My\ App\ \(1\).apk". Single quotes are removed rather than
            // escaped.
            String FinalString = null;
            FinalString = stringToFix.Replace(" ", @"\ "); //this gets rid of whitespace that breaks adb stuff
            FinalString = FinalString.Replace("(", @"\(");
            FinalString = FinalString.Replace(")", @"\)");
            FinalString = FinalString.Replace("-", @"\-");
            FinalString = FinalString.Replace("[", @"\[");
            FinalString = FinalString.Replace("]", @"\]");
            FinalString = FinalString.Replace("&", @"\&");
            FinalString = FinalString.Replace("'", @"");
            return FinalString;
        }

        /// <summary>
        /// Remounts system rw/ro
        /// <param name="RemountFlag">0 for read/write; 1 for read only</param>
        /// </summary>
        private void RemountSystem(int RemountFlag) {
            AdbCommand adbCommand = null;

            // BusyBox on the destination decides whether its mount applet or the device's own
            // mount is used. Both are run under su.
            if (DestinationDev.BusyBox.IsInstalled)
            {
                // Any flag other than 0 or 1 matches no case and leaves adbCommand null before the
                // execute call.
                switch (RemountFlag) 
                {
                    case 0:
                        adbCommand = Adb.FormAdbCommand(DestinationDev, "shell su -c \"busybox mount -o rw,remount /system\"");
                        break;
                    case 1:
                        adbCommand = Adb.FormAdbCommand(DestinationDev, "shell su -c \"busybox mount -o ro,remount /system\"");
                        break;
                }
            }
            else
            {
                switch (RemountFlag)
                {
                    case 0:
                        adbCommand = Adb.FormAdbCommand(DestinationDev, "shell su -c \"mount -o rw,remount /system\"");
                        break;
                    case 1:
                        adbCommand = Adb.FormAdbCommand(DestinationDev, "shell su -c \"mount -o ro,remount /system\"");
                        break;
                }
            }
            Adb.ExecuteAdbCommandNoReturn(adbCommand);
        }

        /// <summary>
        /// Gives easy way to push file, remounts rw, then push, then remont ro, busybox compatible
        /// </summary>
        /// <param name="File">Source file</param>
        /// <param name="Destination">Destination dir</param>
        public void pushFile(String File, String Destination) 
        {
            // The push into a /system path needs the partition writable, so the remount comes
            // first, and the read-only remount runs after the push. This path is also taken for
            // pushes outside /system, such as the SD card copy in Sync.
            RemountSystem(0);
            AdbCommand adbCommand = Adb.FormAdbCommand(DestinationDev, String.Format("push \"{0}\" \"{1}\"", File, Destination));
            Adb.ExecuteAdbCommandNoReturn(adbCommand);
            RemountSystem(1);
        }
        /// <summary>
        /// Gives easy way to pull file to temporary data storage under DroidManager
        /// </summary>
        /// <param name="FileDir">Full file path on adb/usb device</param>
        /// <param name="FileTitle">Its title, will be shared on temporary location</param>
        public void PullFile(String FileDir, String FileTitle) 
        {
            // The folder is created on demand, so callers never need to prepare it. Every other
            // method rebuilds this same path to find the pulled file.
            String PullDir = Path.Combine(AppSettings.Default.PullDirectory, "TempFiles");
            // FileTitle is used as a format string. A title without a {0} placeholder passes
            // through unchanged, and one containing {0} gets ".apk" in its place.
            FileTitle = String.Format(FileTitle, ".apk");
            if (!Directory.Exists(PullDir))
            {
                Directory.CreateDirectory(PullDir);
            }
            // Pulls always read from SourceDev, whatever device the caller later pushes to.
            AdbCommand adbCommand = Adb.FormAdbCommand(SourceDev, String.Format("pull \"{0}\" \"{1}\"", FileDir, Path.Combine(PullDir, FileTitle)));
            Adb.ExecuteAdbCommandNoReturn(adbCommand);
        }

        /// <summary>
        /// Installs an apk from the adb/digital device
        /// </summary>
        /// <param name="ApkFile">Source apk</param>
        /// <param name="DestinationFlag">0 for internal destination; 1 for SD card</param>
        public void InstallApk(String ApkFile, int DestinationFlag) 
        {
            // The pull saves the file under its bare name, so the same name is rebuilt here to
            // find the local copy. The quotes keep spaces in the local path inside one install
            // argument.
            PullFile(ApkFile, Path.GetFileName(ApkFile));
            ApkFile = Path.GetFileName(ApkFile);
            String _APKFile = String.Format("\"{0}\"", Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", ApkFile));

            // A flag other than 0 or 1 installs nothing, but the temporary copy is still deleted
            // below.
            switch (DestinationFlag) 
            {
                case 0:
                    AdbCommand adbCommand = Adb.FormAdbCommand(DestinationDev, String.Format("install {0}", _APKFile));
                    Adb.ExecuteAdbCommandNoReturn(adbCommand);
                    break;
                case 1:
                    AdbCommand adbCommandADB = Adb.FormAdbCommand(DestinationDev, String.Format("install -s {0}", _APKFile));
                    Adb.ExecuteAdbCommandNoReturn(adbCommandADB);
                    break;
            }

            // Failures to delete the temporary copy are ignored, so a leftover file never stops
            // the transfer.
            try
            {
                File.Delete(Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", ApkFile));
            }
            catch (Exception){}
        }

        /// <summary>
        /// Sets a proper init.d script from source device to destination device
        /// </summary>
        /// <param name="SourceFile">Init.d script</param>
        /// <param name="FileTitle">Title</param>
        public void TransferInitScripts(String SourceFile, String FileTitle) 
        {
            // The local copy keeps the script's title, and the same title becomes its name under
            // /system/etc/init.d on the destination.
            PullFile(SourceFile, FileTitle);
            String pushTemporaryF = Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", FileTitle);
            pushFile(pushTemporaryF, String.Format("/system/etc/init.d/{0}", FileTitle));
            // Mode 755 makes the pushed script executable. It must run after the push, because
            // chmod acts on the file already on the destination.
            setPermissions("755", String.Format("/system/etc/init.d/{0}", FileTitle));

            try
            {
                File.Delete(pushTemporaryF);
            }
            catch (Exception){}
        }

        /// <summary>
        /// Change a file permission ex: 755 0755
        /// </summary>
        /// <param name="Permission">file permission</param>
        /// <param name="File">full file path</param>
        public void setPermissions(String Permission, String File) 
        {
            RemountSystem(0);
            // The path is wrapped in single quotes inside the double-quoted su command, so spaces
            // in it stay part of one argument.
            AdbCommand adbCommand = Adb.FormAdbCommand(DestinationDev, String.Format("shell su -c \"chmod {0} '{1}'\"", Permission, File));
            Adb.ExecuteAdbCommandNoReturn(adbCommand);
            RemountSystem(1);
        }

        /// <summary>
        /// Copies /system/media/bootanimation.zip from source to destination unconditionally, with
        /// mode 644, overwriting whatever the destination had.
        /// </summary>
        public void TransferBootAnimation() 
        {
            PullFile("/system/media/bootanimation.zip", "bootanimation.zip");
            pushFile(Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", "bootanimation.zip"), "/system/media/bootanimation.zip");
            setPermissions("644", "/system/media/bootanimation.zip");
            try
            {
                File.Delete(Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", "bootanimation.zip"));
            }
            catch (Exception){}
        }

        /// <summary>
        /// Lists the files under a directory of a device, with their full paths
        /// </summary>
        /// <param name="Dev">SourceDev or DestinationDev</param>
        /// <param name="Dir">Directory, ending with /</param>
        public List<String> getFiles(Device Dev, String Dir)
        {
            // Runs busybox find as root on the given device. The output is split on both CR and
            // LF, so Windows and Unix line endings give the same lines.
            AdbCommand adbCommand = Adb.FormAdbCommand(Dev, String.Format("shell su -c \"busybox find {0} -type f\"", Dir));
            List<String> Files = new List<String>();
            foreach (String line in Adb.ExecuteAdbCommand(adbCommand, true).Split('\r', '\n'))
            {
                // Keeping only lines that start with Dir drops the empty strings the split leaves
                // between CR and LF, and any other output text.
                if (line.StartsWith(Dir))
                {
                    Files.Add(line);
                }
            }
            return Files;
        }

        /// <summary>
        /// Copies the items chosen in the Sync Manager from source device to destination device
        /// </summary>
        /// <param name="Items">"Apps", "Init.d Scripts", "Sd Card Contents", "Boot Animation"</param>
        /// <param name="Overwrite">false leaves the files the destination already has as they are</param>
        public void Sync(List<String> Items, bool Overwrite)
        {
            // Every .apk under /data/app on the source is installed to internal storage, whatever
            // Overwrite says.
            if (Items.Contains("Apps"))
            {
                foreach (String Apk in getFiles(SourceDev, "/data/app/"))
                {
                    if (Apk.EndsWith(".apk"))
                    {
                        InstallApk(Apk, 0);
                    }
                }
            }
            if (Items.Contains("Init.d Scripts"))
            {
                // Both lists come from the same directory, so comparing full paths amounts to
                // comparing file names. With Overwrite false, a script the destination already has
                // is skipped.
                List<String> Existing = getFiles(DestinationDev, "/system/etc/init.d/");
                foreach (String Script in getFiles(SourceDev, "/system/etc/init.d/"))
                {
                    if (Overwrite || !Existing.Contains(Script))
                    {
                        TransferInitScripts(Script, Path.GetFileName(Script));
                    }
                }
            }
            if (Items.Contains("Boot Animation"))
            {
                TransferBootAnimation();
            }
            if (Items.Contains("Sd Card Contents"))
            {
                // The whole /sdcard/ tree is pulled into TempFiles/SdCard, then pushed back as one
                // directory.
                String SdCard = Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", "SdCard");
                PullFile("/sdcard/", "SdCard");
                if (!Overwrite)
                {
                    // With Overwrite false, each file the destination already has is deleted from
                    // the local copy before the push, so only new files are sent.
                    foreach (String Existing in getFiles(DestinationDev, "/sdcard/"))
                    {
                        // Substring(8) strips the eight characters of "/sdcard/". For example,
                        // "/sdcard/DCIM/a.jpg" gives "DCIM/a.jpg", which is then looked up under
                        // the local SdCard folder.
                        if (File.Exists(Path.Combine(SdCard, Existing.Substring(8))))
                        {
                            File.Delete(Path.Combine(SdCard, Existing.Substring(8)));
                        }
                    }
                }
                pushFile(SdCard, "/sdcard/");
                try
                {
                    // Deletes the local copy recursively; a failure here is ignored.
                    Directory.Delete(SdCard, true);
                }
                catch (Exception){}
            }
        }

        /// <summary>
        /// Reads the mode of a path on SourceDev and returns it as three octal digits for user,
        /// group and world. With isDir, ls -ld lists the directory itself rather than its contents.
        /// </summary>
        public List<int> getPermissions(String ObjectToGetPermission, bool isDir)
        {
            AdbCommand adbCommand;
            if (isDir)
            {
                adbCommand = Adb.FormAdbCommand(SourceDev, String.Format("shell ls -ld '{0}'", ObjectToGetPermission));
            }
            else
            {
                adbCommand = Adb.FormAdbCommand(SourceDev, String.Format("shell ls -l '{0}'", ObjectToGetPermission));
            }
            // Only characters 1 to 9 of the first ls line are read; character 0 is the file type.
            // Output shorter than ten characters makes the indexing below throw
            // IndexOutOfRangeException.
            String permission = Adb.ExecuteAdbCommand(adbCommand, false);
            int User = 0;
            int Group = 0;
            int World = 0;
            // Each triplet is summed as r=4, w=2, x=1. For example, "-rwxr-xr--" gives User 7,
            // Group 5 and World 4, so the method returns {7, 5, 4}.
            if (permission[1] == 'r')
            {
                User += 4;
            }
            if (permission[2] == 'w')
            {
                User += 2;
            }
            if (permission[3] == 'x')
            {
                User += 1;
            }
            if (permission[4] == 'r')
            {
                Group += 4;
            }
            if (permission[5] == 'w')
            {
                Group += 2;
            }
            if (permission[6] == 'x')
            {
                Group += 1;
            }
            if (permission[7] == 'r')
            {
                World += 4;
            }
            if (permission[8] == 'w')
            {
                World += 2;
            }
            if (permission[9] == 'x')
            {
                World += 1;
            }
            return new List<int>() { User, Group, World };
        }
    }
}
