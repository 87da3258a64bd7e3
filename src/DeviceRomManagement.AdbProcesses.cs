/*
 * Runs adb for this window's device tasks and shows progress in its text blocks. Each process
 * helper starts ADB.adbPath with shell execution off, output redirected and adb's folder as
 * working directory, and appends that folder to the child's PATH when IsJustWindows is set.
 * ExecuteAll puts GlobalVariables.DeviceID and "shell " before its arguments and returns stdout as
 * lines. ExecuteADB returns stdout and stderr whole, and ExecutePush passes its arguments through
 * unchanged. The listing, uninstall, install and copy methods build on these. DeviceID is joined
 * straight to the verb, so any separator must be inside it. Worker-thread methods change controls
 * through Dispatcher.Invoke.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Dynamic;
using System.Security.Policy;
using System.Collections.Concurrent;
using DroidManager.Core.Classes.Base;
using DroidManager.Core;
using DroidManager.Custom_Rom_Studio;
namespace DroidManager
{
    /// <summary>
    /// Interaction logic for DeviceRomManagement.xaml
    /// </summary>
    public partial class DeviceRomManagement : Window
    {

        /// <summary>
        /// Set to "Done" by RemAll and RemoveApp when pm reports Success or the update-removal
        /// branch runs. When neither reply is found, the value is left as it was.
        /// </summary>
        string _remStatus;
        /// <summary>
        /// True only when the listing's ro.product.brand value is exactly "google", compared
        /// case-sensitively. browseDevice recomputes it for each listing that gets past the device
        /// check.
        /// </summary>
        bool isGoogle;
        /// <summary>
        /// Items that RemoveSomeAPKs walks in order. Each item's Tag text is the package argument
        /// handed to RemoveApp.
        /// </summary>
        List<ListBoxItem> APKsToDelete = new List<ListBoxItem>();
        /// <summary>
        /// A Button built in code rather than taken from the markup. InstallAPK turns IsEnabled
        /// back on through its dispatcher when it finishes.
        /// </summary>
        Button PresetAPPSToDelete = new Button();

        /// <summary>
        /// The adb the program runs, as a file name: GlobalVariables.AdbPath without the quotes it
        /// carries for cmd.exe.
        /// </summary>
        static class ADB
        {
            /// <summary>
            /// Read again on each use, so a change to GlobalVariables.AdbPath reaches the next
            /// process started. Trim removes quote characters only at the two ends.
            /// </summary>
            internal static string adbPath { get { return GlobalVariables.AdbPath.Trim('"'); } }
        }

        /// <summary>
        /// Uninstalls through ExecuteAll, so only the first stdout line is tested. On the
        /// internal-error reply it runs adb's own "uninstall -k", which keeps the app's data and
        /// cache, once, and does not try pm again as RemoveApp does. AppName.Remove(0, 8) drops
        /// eight leading characters, so "package:com.a" becomes "com.a". A name under eight
        /// characters throws ArgumentOutOfRangeException.
        /// </summary>
        internal void RemAll(string AppName)
        {
            // Invoke is synchronous: this thread waits until the UI thread has set the label at
            // Background priority, so the text shows before adb starts. The other Invoke calls in
            // this file wait the same way.
            blkProgress.Dispatcher.Invoke((Action)delegate()
            {
                blkProgress.Text = GlobalVariables.GetUIString("Label_UnInstalling") + " " + AppName;
            }, DispatcherPriority.Background);
            // ExecuteAll splits stdout into lines, so element 0 holds the first line of pm output. An
            // empty reply gives one empty element, and neither branch matches.
            string[] toUninstall = ExecuteAll("pm uninstall " + AppName);
            if (toUninstall[0].Contains("Failure [DELETE_FAILED_INTERNAL_ERROR]"))
            {
                blkProgress.Dispatcher.Invoke((Action)delegate()
                {
                    blkProgress.Text = GlobalVariables.GetUIString("Content_RemovingUpdates")+" "+AppName;
                }, DispatcherPriority.Background);
                // The reply to -k is not checked, so _remStatus becomes "Done" whether or not
                // updates were removed.
                ExecuteADB(GlobalVariables.DeviceID + "uninstall -k " + AppName.Remove(0, 8));
                _remStatus = "Done";
            }
            else if (toUninstall[0].Contains("Success"))
            {
                _remStatus = "Done";
            }
        }
        /// <summary>
        /// Same steps as RemAll, with the device prefix and "shell" written into the argument here.
        /// After the internal-error branch the method calls itself again only when "uninstall -k"
        /// removed updates.
        /// </summary>
        internal void RemoveApp(string AppName)
        {
            blkProgress.Dispatcher.Invoke((Action)delegate()
            {
                blkProgress.Text = GlobalVariables.GetUIString("Label_UnInstalling") + " " + AppName;
            }, DispatcherPriority.Background);
            // ExecuteADB hands back stdout whole. Unlike in RemAll, the Contains tests below
            // therefore look at every line of pm's reply, not just the first.
            string[] toUninstall = ExecuteADB(GlobalVariables.DeviceID + "shell pm uninstall " + AppName);
            if (toUninstall[0].Contains("Failure [DELETE_FAILED_INTERNAL_ERROR]"))
            {
                blkProgress.Dispatcher.Invoke((Action)delegate()
                {
                    blkProgress.Text = GlobalVariables.GetUIString("Content_RemovingUpdates") + " " + AppName;
                }, DispatcherPriority.Background);
                // Drops eight leading characters as RemAll does. The reply is kept because the
                // retry below depends on it.
                string[] removedUpdates = ExecuteADB(GlobalVariables.DeviceID+"uninstall -k " + AppName.Remove(0, 8));
                _remStatus = "Done";
                // The retry runs only after "uninstall -k" reported Success, so it ends once no
                // updates are left to remove, even when pm keeps returning the internal-error line.
                if (removedUpdates[0].Contains("Success"))
                    RemoveApp(AppName);
            }
            else if (toUninstall[0].Contains("Success"))
            {
                _remStatus = "Done";
            }
        }


        /// <summary>
        /// Writes a text file at location + "\" + fileName, replacing any file already there. After
        /// its header lines it holds ftp-style commands. These open IP, log in with user and pass
        /// written as given, switch to binary, change to GlobalVariables.DeviceTmpPath, turn
        /// prompting off, upload several file patterns with mput and quit. Each line ends in "
        /// #cg", and lines are separated by Environment.NewLine.
        /// </summary>
        private void WriteScript(string IP, string user, string pass, string fileName, string cmd, string location)
        {
            string FilePath = location + "\\" + fileName;
            StringBuilder sb = new StringBuilder();
            sb.Append("#!/sbin/sh").Append(Environment.NewLine);
            sb.Append("#TelreNix Developer,Example_User Manager (C) 20141").Append(Environment.NewLine);
            sb.Append("mkdir.ftp #cg").Append(Environment.NewLine);
            sb.Append("open " + IP + " #cg").Append(Environment.NewLine);
            sb.Append("user " + user + " " + pass + " #cg").Append(Environment.NewLine);
            sb.Append("bin #cg").Append(Environment.NewLine);
            sb.Append("cd " + GlobalVariables.DeviceTmpPath + " #cg").Append(Environment.NewLine);
            sb.Append("prompt #cg").Append(Environment.NewLine);
            sb.Append("mput /*.zip #cg").Append(Environment.NewLine);
            sb.Append("mput /*.apk #cg").Append(Environment.NewLine);
            sb.Append("mput /system/app/*.apk #cg").Append(Environment.NewLine);
            sb.Append("mput system/bin/*.sh #cg").Append(Environment.NewLine);
            sb.Append("mput /*.txt #cg").Append(Environment.NewLine);
            sb.Append("bye #cg");

            // Write the script
            System.IO.File.WriteAllText(FilePath, sb.ToString());
        }
        /// <summary>
        /// Pushes each *.apk directly inside packagePath to remoteLocation; subfolders are not
        /// searched. The pushes run one at a time because pushProgress waits for adb to exit. The
        /// local path is quoted but remoteLocation is not, so it must not contain spaces. A missing
        /// folder makes Directory.GetFiles throw DirectoryNotFoundException.
        /// </summary>
        public void PushApp(string packagePath, string remoteLocation)
        {
            string[] filesToPush = Directory.GetFiles(packagePath, "*.apk");
            foreach (string u in filesToPush)
            {
                // Used only for the file name shown in the status text.
                FileInfo f = new FileInfo(u);
                string processCommand = "push \"" + u + "\" " + remoteLocation ;
                pushProgress(GlobalVariables.DeviceID + processCommand, packagePath, f.Name, "Done");
            }
        }


        /// <summary>
        /// Runs one adb command with the file name shown in blkStatus and returns after adb exits.
        /// PrevStatus is a plain string parameter, so nothing can change it during the wait.
        /// Callers must pass "Done", as PushApp does, for the loop to be skipped.
        /// </summary>
        internal void pushProgress(string processCommand, string APKsDir, string fileName, string PrevStatus)
        {
            while (PrevStatus != "Done")
            {
                Thread.Sleep(2500);
            }
            blkStatus.Dispatcher.Invoke((Action)(() =>
            {
                blkStatus.Text = GlobalVariables.GetUIString("Content_PushingFile") + " " + fileName;
            }), DispatcherPriority.Background);
            Process ExecutableProcess;
            ExecutableProcess = new Process();
            ExecutableProcess.StartInfo.FileName = ADB.adbPath;
            ExecutableProcess.StartInfo.Arguments = processCommand;
            ExecutableProcess.StartInfo.UseShellExecute = false;
            ExecutableProcess.StartInfo.CreateNoWindow = true;
            ExecutableProcess.StartInfo.RedirectStandardOutput = true;
            // The working directory and, when IsJustWindows is set, the added PATH entry point at
            // adb's folder. The += edits the child's environment copy held by StartInfo, not this
            // process's.
            ExecutableProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(ADB.adbPath);
            if (GlobalVariables.IsJustWindows) ExecutableProcess.StartInfo.EnvironmentVariables["PATH"] += ";" + Path.GetDirectoryName(ADB.adbPath);
            ExecutableProcess.Start();
            // No OutputDataReceived handler is attached, so lines are read and dropped. Reading
            // still drains the pipe, so adb can't stall on a full buffer before WaitForExit
            // returns.
            ExecutableProcess.BeginOutputReadLine();
            ExecutableProcess.WaitForExit();
        }
        /// <summary>
        /// Lists loc on the device into lstDeviceApps and sets isGoogle. It takes an object to
        /// match WaitCallback, as InstallAPK's ThreadPool.QueueUserWorkItem call needs. With no
        /// active device it shows a message box and leaves the list untouched.
        /// </summary>
        internal void browseDevice(object loc)
        {
            if (GlobalVariables.ActiveDevices == 0)
            {
                blkStatus.Dispatcher.Invoke((Action)delegate()
                {
                    blkStatus.Text = GlobalVariables.GetUIString("MsgHead_NoDevice");
                }, DispatcherPriority.Background);
                MessageBox.Show(GlobalVariables.GetUIString("MsgHead_NoDevice"), GlobalVariables.GetUIString("MsgTitle_NoDevice"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            try
            {
                int itemsCount = 0;
                blkStatus.Dispatcher.Invoke((Action)(() =>
                {
                    // Appends to the current status instead of replacing it. Content_Ready
                    // replaces the whole text once a listing with results is done.
                    blkStatus.Text += " " + GlobalVariables.GetUIString("Label_BrowsingDevice");
                }), DispatcherPriority.Background);
                // Runs "ls -la" on loc through the device shell. Each output line is one element,
                // with empty elements between CR and LF.
                string[] Results = ListAll(loc.ToString());

                if (Results.Length >= 1)
                {
                    bool status = false;
                    string brand = string.Empty;
                    foreach (string line in Results)
                    {
                        // A line holding ro.product.brand is split on '=' with empty parts
                        // removed, so "ro.product.brand=google" gives "google". A later match
                        // overrides an earlier one. A line with nothing after '=' throws
                        // IndexOutOfRangeException, which the catch below logs.
                        if (line.Contains("ro.product.brand"))
                        {
                            String[] spearator = { "=" };
                            String[] strlist = line.Split(spearator, StringSplitOptions.RemoveEmptyEntries);
                            brand = strlist[1];
                        }
                    }
                    // Compared with ==, so "Google" makes isGoogle false.
                    if (brand == "google")
                        isGoogle = true;
                    else
                        isGoogle = false;
                    // Items are read and cleared through the dispatcher, as every add below is.
                    lstDeviceApps.Dispatcher.Invoke((Action)(() =>
                    {
                        if (lstDeviceApps.Items.Count > 0)
                            lstDeviceApps.Items.Clear();
                    }), DispatcherPriority.Background);
                    // Each non-empty line becomes one item. Remove(0, 8) drops eight leading
                    // characters, so "package:/data/app/a.apk" gives "/data/app/a.apk". A
                    // non-empty line under eight characters throws, and the catch ends the listing
                    // with the items added so far.
                    foreach (string item in Results)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            string AppName = item.Remove(0, 8);
                            // ToLower makes these folder prefix tests case-insensitive.
                            if (item.ToLower().Contains("package:/data/app/"))
                            {
                                lstDeviceApps.Dispatcher.Invoke((Action)delegate()
                                {
                                    // The stripped text already starts with the folder, so it is the
                                    // Tag as it is, as for every other entry.
                                    lstDeviceApps.Items.Add(new ListBoxItem() { Tag = AppName, Content = AppName });
                                }, DispatcherPriority.Background);
                            }
                            else if (item.ToLower().Contains("package:/data/app-private/"))
                            {
                                lstDeviceApps.Dispatcher.Invoke((Action)delegate()
                                {
                                    lstDeviceApps.Items.Add(new ListBoxItem() { Tag = AppName, Content = AppName });
                                }, DispatcherPriority.Background);
                            }
                            else if (item.ToLower().Contains("package:/system/app/"))
                            {
                                lstDeviceApps.Dispatcher.Invoke((Action)delegate()
                                {
                                    lstDeviceApps.Items.Add(new ListBoxItem() { Tag = AppName, Content = AppName });
                                }, DispatcherPriority.Background);
                            }
                            else
                            {
                                lstDeviceApps.Dispatcher.Invoke((Action)delegate()
                                {
                                    lstDeviceApps.Items.Add(new ListBoxItem() { Tag = AppName, Content = AppName });
                                }, DispatcherPriority.Background);
                            }
                            // Only non-empty lines are counted. Because Invoke waits, the closure
                            // reads itemsCount before the next increment, so the label shows
                            // "<label> 1", then "<label> 2", and so on.
                            itemsCount += 1;
                            blkItemsCount.Dispatcher.Invoke((Action)delegate()
                            {
                                blkItemsCount.Text = String.Join(" ",GlobalVariables.GetUIString("Label_ItemsCount"), itemsCount);
                            }, DispatcherPriority.Background);
                        }
                    }
                    blkStatus.Dispatcher.Invoke((Action)(() =>
                    {
                        blkStatus.Text = GlobalVariables.GetUIString("Content_Ready");
                    }), DispatcherPriority.Background);

                }
                else
                {
                    lstDeviceApps.Dispatcher.Invoke((Action)(() =>
                    {
                        lstDeviceApps.Items.Clear();
                    }), DispatcherPriority.Background);
                }

            }
            catch (Exception exd)
            {
                // Logs the message and stack trace. The list keeps whatever items were added
                // before the failure, and the status is not set back to ready.
                LogWriter.WriteError(exd.Message, "Error", new string[] { "Stack Trace: ", exd.StackTrace });
            }
            finally
            {
            }
        }
        /// <summary>
        /// Creates remoteLocation on the device with "mkdir -p", which also makes missing parent
        /// folders and does not fail on an existing one. It then waits for adb to exit. The adb
        /// console window may show here, since CreateNoWindow is false.
        /// </summary>
        internal void BackALL(string packagePath, string remoteLocation)
        {

            string processCommand = GlobalVariables.DeviceID + "shell mkdir -p " + remoteLocation;
            Process ExecutableProcess;
            ExecutableProcess = new Process();
            ExecutableProcess.StartInfo.FileName = ADB.adbPath;
            ExecutableProcess.StartInfo.Arguments = processCommand;
            ExecutableProcess.StartInfo.UseShellExecute = false;
            ExecutableProcess.StartInfo.CreateNoWindow = false;
            ExecutableProcess.StartInfo.RedirectStandardOutput = true;
            ExecutableProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(ADB.adbPath);
            if (GlobalVariables.IsJustWindows) ExecutableProcess.StartInfo.EnvironmentVariables["PATH"] += ";" + Path.GetDirectoryName(ADB.adbPath);
            ExecutableProcess.Start();
            ExecutableProcess.BeginOutputReadLine();
            ExecutableProcess.WaitForExit();
        }
        /// <summary>
        /// Lets the user pick a flash zip and starts java with the bundled signer.jar, passing the
        /// input path first and the output path second. It returns false when no file is chosen or
        /// the zip already has an updater-binary entry. It returns true once java has started,
        /// without waiting for signing to finish or checking its result.
        /// </summary>
        internal bool SignFlashZip()
        {
            bool status = false;
            Microsoft.Win32.OpenFileDialog AL = new Microsoft.Win32.OpenFileDialog();
            // The dialog is shown through the window's dispatcher, with the window as its owner.
            Dispatcher.Invoke((Action)delegate()
            {
                AL.Filter = "Android Flash Zip File(*.zip)|*.zip";
                AL.ShowDialog(this);
            }, DispatcherPriority.Background);
            // A cancelled dialog leaves FileName empty, so the method ends here.
            if (AL.FileName == null || AL.FileName.Trim().Length == 0)
                return false;
            string EditedFileName;
            // "signed" is searched in the file name only (its last match in the path, past the last
            // backslash), and the match is case-sensitive. A match at the start of the name falls
            // through to the ".zip" branch.
            int index = AL.FileName.LastIndexOf("signed");
            if (index > AL.FileName.LastIndexOf("\\") + 1)
            {
                // DotNetZip reads the chosen archive's directory. A file that is not a valid zip
                // throws here, and the exception leaves this method uncaught.
                Ionic.Zip.ZipFile signedZip = new Ionic.Zip.ZipFile(AL.FileName);
                // An entry at exactly META-INF/com/google/android/updater-binary, matched
                // case-sensitively with forward slashes, counts as already signed.
                Ionic.Zip.ZipEntry zipEntry = signedZip.Entries.FirstOrDefault(b => b.FileName == "META-INF/com/google/android/updater-binary");
                if(zipEntry!=null)
                {
                    MessageBox.Show("File ("+AL.FileName+") is already signed, operation will be terminated.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                else
                {
                    // The text is cut one character before "signed", which leaves the folder and
                    // the base name. For example, C:\r\a_signed.zip gives C:\r\a, and the output
                    // is C:\r\asigned.zip.
                    EditedFileName = AL.FileName.Remove(index - 1);
                }
            }
            else
            {
                // The extension is found in any case (".zip" or ".ZIP"). The cut keeps the folder
                // and the base name. For example, C:\r\a.zip gives C:\r\a, and the output is
                // C:\r\asigned.zip.
                index = AL.FileName.LastIndexOf(".zip", StringComparison.OrdinalIgnoreCase);
                // If the name lacks ".zip", index is -1 and Remove throws
                // ArgumentOutOfRangeException.
                EditedFileName = AL.FileName.Remove(index);
            }
              
            // "java" is found through PATH and runs with a 1024 MB maximum heap. The process is
            // started and left running, so the signed file appears later.
            Process.Start("java", "-Xmx1024m -jar" + " \"" + GlobalVariables.ProgramDirectory + "\\Tools\\signer.jar\" " +
                    "\"" + AL.FileName + "\"" + " \"" + EditedFileName + "signed" + ".zip" + "\"");
            status = true;
            return status;
        }
        /// <summary>
        /// Runs one adb command with no window and returns everything it printed: stderr text
        /// first, then stdout.
        /// </summary>
        internal string reportProgress(string processCommand, int lstCount)
        {
            string[] dev = new string[2];
            Process ExecutableProcess;
            ExecutableProcess = new Process();
            ExecutableProcess.StartInfo.FileName = ADB.adbPath;
            ExecutableProcess.StartInfo.Arguments = processCommand;
            ExecutableProcess.StartInfo.UseShellExecute = false;
            ExecutableProcess.StartInfo.CreateNoWindow =  true;
            ExecutableProcess.StartInfo.RedirectStandardError = true;
            ExecutableProcess.StartInfo.RedirectStandardOutput = true;
            ExecutableProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(ADB.adbPath);
            if (GlobalVariables.IsJustWindows) ExecutableProcess.StartInfo.EnvironmentVariables["PATH"] += ";" + Path.GetDirectoryName(ADB.adbPath);
            ExecutableProcess.Start();
            // Stdout is read to its end before the wait, so output larger than the pipe buffer
            // can't keep adb from exiting. The wait then busy-waits on a full core until it exits.
            string result2 = ExecutableProcess.StandardOutput.ReadToEnd();
            while (!ExecutableProcess.HasExited)
            {
            }

            string result1 = ExecutableProcess.StandardError.ReadToEnd();
            ExecutableProcess.Dispose();
            return result1 + result2;
        }

        /// <summary>
        /// Mirrors sourcePath's tree into targetPath: all folders first, then every file,
        /// overwriting files of the same name. Paths are mapped with Replace, which swaps each
        /// occurrence of sourcePath. With C:\a and D:\b, C:\a\x\f.txt goes to D:\b\x\f.txt. A
        /// missing sourcePath does nothing. If the source has files but no subfolders and
        /// targetPath does not exist, File.Copy throws DirectoryNotFoundException.
        /// </summary>
        private static void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            if (Directory.Exists(sourcePath))
            {
                //Now Create all of the directories
                foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
                }

                //Copy all the files & Replaces any files with the same name
                foreach (string newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
                {
                    System.IO.File.Copy(newPath, newPath.Replace(sourcePath, targetPath), true);
                }
            }

        }

        /// <summary>
        /// Copies each file in fromDir into toDir under its own name. The destination is toDir plus
        /// the text from the last backslash on, so toDir must not end in one: C:\in\a.txt with
        /// D:\out gives D:\out\a.txt. File.Copy does not overwrite, so an existing target throws
        /// IOException. A path with no backslash makes Remove throw.
        /// </summary>
        internal void CopyAllFiles(string[] fromDir, string toDir)
        {
            blkStatus.Dispatcher.Invoke((Action)delegate()
            {
                blkStatus.Text = GlobalVariables.GetUIString("Content_FilesCopiedTo") + " " + toDir;
            }, DispatcherPriority.Background);
            for (int i = 0; i < fromDir.Length; i++)
            {
                // Invoke waits, so the closure reads the current i. With three files the text
                // counts 1, 2, 3 "From" 3.
                blkStatus.Dispatcher.Invoke((Action)delegate()
                {
                    blkStatus.Text = String.Join(" ", GlobalVariables.GetUIString("Label_CopyingTo"), i + 1, "From ", fromDir.Count());
                }, DispatcherPriority.Background);
                System.IO.File.Copy(fromDir.ElementAt(i), toDir + fromDir.ElementAt(i).Remove(0, fromDir.ElementAt(i).LastIndexOf("\\")));
            }
        }
        /// <summary>
        /// Installs each selected APK with "pm install &lt;Tag&gt;" on the device shell, so each
        /// Tag must be a path pm can read there. Replies containing "failure" or "canceled" in any
        /// case go to a failure list shown in grdMessages. Other items are removed from
        /// lstBoxAvailableAPKs. With no failures, the device listing is refreshed on a pool thread.
        /// </summary>
        internal void InstallAPK(object sender)
        {
            List<string> ProcessFailed = new List<string>();
            // The selection is copied through the dispatcher before the loop, because each
            // installed item is removed from the list below, which shrinks SelectedItems.
            List<ListBoxItem> selected = (List<ListBoxItem>)lstBoxAvailableAPKs.Dispatcher.Invoke((Func<List<ListBoxItem>>)(() => lstBoxAvailableAPKs.SelectedItems.Cast<ListBoxItem>().ToList()));
            for (int i = 0; i < selected.Count; i++)
            {
                
                string currentItem = selected[i].Tag.ToString();
                blkProgress.Dispatcher.Invoke((Action)delegate()
                {
                    blkProgress.Text = String.Join(" ", GlobalVariables.GetUIString("Header_InstallingApp"), i, "From", APKsToInstall.Count);
                }, DispatcherPriority.Background);
                // Joins the reply lines with no separator, so the checks below see all of pm's
                // output as one string.
                string result = String.Join("", ExecuteAll("pm install " + currentItem));
                if (result.ToLower().Contains("failure") || result.ToLower().Contains("canceled"))
                {
                    ProcessFailed.Add(currentItem);
                }
                else
                {
                    lstBoxAvailableAPKs.Dispatcher.Invoke((Action)delegate()
                    {
                        // Removes by the copied reference, so earlier removals do not shift which
                        // item this is.
                        lstBoxAvailableAPKs.Items.Remove(selected[i]);
                    }, DispatcherPriority.Background);
                }
            }
            APKsToInstall.Clear();
            if (ProcessFailed.Count > 0)
                grdMessages.Dispatcher.Invoke((Action)(() => grdMessages.Children.Add(new Templates.ShowLists("Installation Failed", ProcessFailed))));
            else
            {
                // Refreshes the user app listing on a pool thread. After any failure, the list is
                // left as it was.
                ThreadPool.QueueUserWorkItem(browseDevice, Core.Classes.Tags_and_Vars.Constants.UserAppsLocation);
            }
            blkStatus.Dispatcher.Invoke((Action)delegate()
            {
                blkStatus.Text = GlobalVariables.GetUIString("Content_Ready");
            }, DispatcherPriority.Background);
            PresetAPPSToDelete.Dispatcher.Invoke((Action)(() => PresetAPPSToDelete.IsEnabled = true));
        }
        int APKsToDeleteCounter = 0;
        /// <summary>
        /// Removes each package in APKsToDelete in order and rebuilds lstDeviceApps after every
        /// removal. The refresh runs inside the Invoke, so the whole browseDevice call, adb listing
        /// included, runs on the UI thread.
        /// </summary>
        internal void RemoveSomeAPKs()
        {
            for (int i = 0; i < APKsToDelete.Count; i++)
            {
                RemoveApp(APKsToDelete[i].Tag.ToString());
                lstDeviceApps.Dispatcher.Invoke((Action)delegate()
                {
                    lstDeviceApps.Items.Clear();
                    browseDevice(Core.Classes.Tags_and_Vars.Constants.UserAppsLocation);
                }, DispatcherPriority.Background);
            }
        }
        /// <summary>
        /// Returns the full paths of the files directly in location. The paths are joined with
        /// commas and split again, so a path containing a comma comes back in pieces. An empty
        /// folder gives one empty string, because splitting "" yields a single element.
        /// </summary>
        public string[] getFiles(string location)
        {
            string[] Files = String.Join(",", Directory.GetFiles(location)).Split(',');
            if (Files.Length > 0)
            {
                return Files;
            }
            return null;
        }
        /// <summary>
        /// Shows in blkProgress the location being searched, then each of its immediate subfolders
        /// in turn. The object parameter matches WaitCallback. A missing folder makes
        /// Directory.GetDirectories throw.
        /// </summary>
        public void CopyDirsToDevice(object locationToCheckIn)
        {
            List<string> Dirs = Directory.GetDirectories(locationToCheckIn.ToString()).ToList();
            blkProgress.Dispatcher.Invoke((Action)delegate()
            {
                blkProgress.Text = GlobalVariables.GetUIString("Label_SearchingIn") + " "+ locationToCheckIn.ToString();
            }, DispatcherPriority.Background);
            for (int i = 0; i < Dirs.Count; i++)
            {
                if (i != Dirs.Count)
                {
                    blkProgress.Dispatcher.Invoke((Action)delegate()
                    {
                        blkProgress.Text = GlobalVariables.GetUIString("Label_SearchingIn") + " "+ Dirs[i];
                    }, DispatcherPriority.Background);
                }
            }
        }
        /// <summary>
        /// Runs adb with args exactly as given, with no device prefix added. It reads stdout before
        /// waiting for exit, so large output can't block, and stderr is never read. It sets
        /// FileDone to true whatever the result.
        /// </summary>
        public string ExecutePush(string args)
        {
            string[] result = new string[2];
            Process ExecutableProcess;
            ExecutableProcess = new Process();
            ExecutableProcess.StartInfo.FileName = ADB.adbPath;
            ExecutableProcess.StartInfo.Arguments = args;
            ExecutableProcess.StartInfo.UseShellExecute = false;
            ExecutableProcess.StartInfo.CreateNoWindow = false;
            ExecutableProcess.StartInfo.RedirectStandardError = true;
            ExecutableProcess.StartInfo.RedirectStandardOutput = true;
            ExecutableProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(ADB.adbPath);
            if (GlobalVariables.IsJustWindows) ExecutableProcess.StartInfo.EnvironmentVariables["PATH"] += ";" + Path.GetDirectoryName(ADB.adbPath);
            ExecutableProcess.Start();
            result[0] = ExecutableProcess.StandardOutput.ReadToEnd();
            ExecutableProcess.WaitForExit();
            FileDone = true;
            return result[0];
        }
        /// <summary>
        /// Returns { stdout, stderr } from adb. args must carry any device selector itself. It
        /// reads stdout before waiting, as ExecutePush does.
        /// </summary>
        public string[] ExecuteADB(string args)
        {
            string[] result = new string[2];
            Process ExecutableProcess;
            ExecutableProcess = new Process();
            ExecutableProcess.StartInfo.FileName = ADB.adbPath;
            ExecutableProcess.StartInfo.Arguments = args;
            ExecutableProcess.StartInfo.UseShellExecute = false;
            ExecutableProcess.StartInfo.CreateNoWindow = false;
            ExecutableProcess.StartInfo.RedirectStandardError = true;
            ExecutableProcess.StartInfo.RedirectStandardOutput = true;
            ExecutableProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(ADB.adbPath);
            if (GlobalVariables.IsJustWindows) ExecutableProcess.StartInfo.EnvironmentVariables["PATH"] += ";" + Path.GetDirectoryName(ADB.adbPath);
            ExecutableProcess.Start();
            result[0] = ExecutableProcess.StandardOutput.ReadToEnd();
            ExecutableProcess.WaitForExit();
            // Stderr is read only after exit. Both texts are returned as they are, line ends
            // included.
            result[1] = ExecutableProcess.StandardError.ReadToEnd();
            return result;
        }

        /// <summary>
        /// Runs each entry of lstFilesDropList through ExecutePush as a complete adb argument
        /// string, one after another, then empties the list. The status counts down what is left:
        /// with three entries it shows 3, 2, 1. Thread.Sleep(100) spaces the commands a tenth of a
        /// second apart.
        /// </summary>
        internal void CopyToDevice(object locationToCheckIn)
        {
            blkProgress.Dispatcher.Invoke((Action)delegate()
            {
                // The label strings are joined to the location with no spaces added, so they must
                // carry their own.
                blkProgress.Text = GlobalVariables.GetUIString("Label_CheckingLocation") + locationToCheckIn + GlobalVariables.GetUIString("Label_ForFiles");
            }, DispatcherPriority.Background);
            for (int i = 0; i < lstFilesDropList.Count; i++)
            {
                string item = (lstFilesDropList[i]);
                blkStatus.Dispatcher.Invoke((Action)delegate()
                {
                    blkStatus.Text = String.Join(" ", GlobalVariables.GetUIString("Label_CopyingFile"), item, GlobalVariables.GetUIString("Label_FilesLeft"), lstFilesDropList.Count - i);
                }, DispatcherPriority.Background);
                Thread.Sleep(100);
                ExecutePush(item);
            }
            lstFilesDropList.Clear();
            blkStatus.Dispatcher.Invoke((Action)delegate()
            {
                blkStatus.Text = GlobalVariables.GetUIString("Content_Ready");
            }, DispatcherPriority.Background);
        }
        bool FileDone = false;
        /// <summary>
        /// location goes to the device shell unquoted, so a path with spaces is split into several
        /// arguments.
        /// </summary>
        public string[] ListAll(string location)
        {
            return ExecuteAll("ls -la "+location);
        }

        /// <summary>
        /// Prefixes the device selector and "shell" to args. It returns stdout split on '\r' and
        /// '\n', so each line is one element (a line end gives empty ones), and stderr is dropped.
        /// </summary>
        public string[] ExecuteAll(string args)
        {
            string[] result = new string[2];
            Process ExecutableProcess;
            ExecutableProcess = new Process();
            ExecutableProcess.StartInfo.FileName = ADB.adbPath;
            ExecutableProcess.StartInfo.Arguments = GlobalVariables.DeviceID + "shell " + args;
            ExecutableProcess.StartInfo.UseShellExecute = false;
            ExecutableProcess.StartInfo.CreateNoWindow = false;
            ExecutableProcess.StartInfo.RedirectStandardError = true;
            ExecutableProcess.StartInfo.RedirectStandardOutput = true;
            ExecutableProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(ADB.adbPath);
            if (GlobalVariables.IsJustWindows) ExecutableProcess.StartInfo.EnvironmentVariables["PATH"] += ";" + Path.GetDirectoryName(ADB.adbPath);
            ExecutableProcess.Start();
            result[0] = ExecutableProcess.StandardOutput.ReadToEnd();
            ExecutableProcess.WaitForExit();
            result[1] = ExecutableProcess.StandardError.ReadToEnd();
            // With CRLF endings, "a\r\nb\r\n" splits into "a", "", "b", "", "". Callers skip the
            // empty elements, use only element 0, or join them.
            return result[0].Split('\r', '\n');
        }

    }
}
