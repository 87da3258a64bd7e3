/*
 * Loads device details and the starting directory tree into the ROM management window. It builds a
 * flashable backup zip of the device files that a chosen theme or mod zip would overwrite, and it
 * drives app backup, restore, partition backup and wipe operations. Slow work runs on thread-pool
 * threads, which queue their control changes to the UI thread through the Dispatcher. grdMessages
 * hosts one popup control at a time: most workers reset the saved isInitDone setting, queue the
 * control and the ShowMessage storyboard, poll the setting every 500 ms until it turns true, then
 * queue HideMessage. The itemColl and WipeFlag fields carry a click's choice to controls that are
 * built later on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading;
using System.Threading.Tasks;
using DroidManager.Core;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for DeviceRomManagement.xaml
    /// </summary>
    public partial class DeviceRomManagement : Window
    {
        #region StartUp Initialization

        /// <summary>
        /// Fills the serial, SU version and uptime text and the onAndroid status text. getUpTime
        /// and isOnAndroidInstalled run on the calling thread, which during startup is a
        /// Parallel.Invoke worker. The device reads inside the queued actions run on the UI thread.
        /// </summary>
        private void loadDeviceInfo()
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The string is built when this action runs on the UI thread.
                        // SerialNumber, the SU version and the UpTime field are read at that time,
                        // not when the action is queued.
                        DeviceSerial = adb.AndroidDevice().SerialNumber;
                        this.txtDeviceInfo.Text = string.Join(" ", GlobalVariables.GetUIString("Label_SerialNumber"), DeviceSerial, "\n",
                            GlobalVariables.GetUIString("Label_SUVersion"), adb.AndroidDevice().Su.Version + "\n", GlobalVariables.GetUIString("Label_UpTime"), UpTime);
                    })
                );

                UpTime = adb.getUpTime();

                // Only the text and colour differ between the two branches. Both branches load the
                // alert-on-finish checkbox from settings, so it is set whichever way the check
                // goes.
                if (adb.isOnAndroidInstalled())
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkIsOnAndroidInstalled.Text = string.Join(" ", GlobalVariables.GetUIString("Header_OnAndroidIsInstalled"), adb.onAndroidVersion());
                            blkIsOnAndroidInstalled.Foreground = Brushes.Green;
                            blkIsOnAndroidInstalled.FontWeight = FontWeights.Bold;
                            chkAlertonComplete.IsChecked = AppSettings.Default.AlertonNandroidFinish;
                        })
                    );
                }
                else
                {
                    blkIsOnAndroidInstalled.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkIsOnAndroidInstalled.Text = GlobalVariables.GetUIString("Header_OnAndroidNOTInstalled");
                            blkIsOnAndroidInstalled.Foreground = Brushes.Red;
                            blkIsOnAndroidInstalled.FontWeight = FontWeights.Bold;
                            chkAlertonComplete.IsChecked = AppSettings.Default.AlertonNandroidFinish;
                        })
                    );
                }
            }
            catch (Exception e)
            {
                // Failures are only tracked and no message is shown. Exceptions thrown inside the
                // queued actions are raised on the UI thread and do not reach this catch.
                monitor.TrackException(e);
            }
        }

        /// <summary>
        /// Chooses the starting folder and queues the tree navigation and the address text. It then
        /// builds the parent-folder list, asks the device to create its default folders, and loads
        /// device info and window data side by side.
        /// </summary>
        private void loadDeviceData()
        {
            try
            {
                // StartUpFlag 0 uses the saved DefaultDirectory and any other value uses
                // StartupDirectory. For a DefaultDirectory of "/" the parent list is not built.
                // The startup branch always calls AddParentDirs, which for "/" adds only "/".
                if (StartUpFlag == 0) // default startup directory
                {
                    // Navigation and the address text are queued to the UI thread, while
                    // AddParentDirs runs here at once. ParentDirs can therefore be filled before
                    // the tree is shown.
                    treeDirectoryMap.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            startNavigation(treeDirectoryMap, "", AppSettings.Default.DefaultDirectory);
                        })
                    );

                    blkCurrentAddress.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkCurrentAddress.Text = AppSettings.Default.DefaultDirectory;
                        })
                    );

                    if (AppSettings.Default.DefaultDirectory != "/")
                    {
                        AddParentDirs(0);
                    }
                }
                else // application startup directory
                {
                    treeDirectoryMap.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            startNavigation(treeDirectoryMap, "", StartupDirectory);
                        })
                    );

                    blkCurrentAddress.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkCurrentAddress.Text = StartupDirectory;
                        })
                    );
                    AddParentDirs(1);
                }

                // Runs before Parallel.Invoke, so the default device folders are requested before
                // the info and data loaders start.
                adb.CreateDefaultDirs();

                // Parallel.Invoke may run the two loaders on different threads and returns only
                // when both have returned. Each loader catches its own exceptions and only queues
                // its UI work, so this call can return before any of that work has run.
                Parallel.Invoke(new Action[]{()=>{loadDeviceInfo();},()=>{loadDMData();}});
            }
            catch (Exception er)
            {
                // Catches failures from AddParentDirs, CreateDefaultDirs and the rest of the work
                // done on this thread. Exceptions in the queued navigation actions do not reach
                // here.
                MessageBox.Show(er.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(er);
            }
        }

        private void loadDMData()
        {
            try
            {
                // reset the flag, so AddMessages use it for checking init operation.
                AppSettings.Default.isInitDone = false;
                // The reset is persisted at once with Save. Each popup worker in this window
                // begins with the same reset-and-save pair.
                AppSettings.Default.Save();

                // Everything in this action touches controls, so it all runs on the UI thread: the
                // checkbox, the build property keys for lstBuilds, the local file list and the
                // help text. Exceptions thrown here bypass the catch below.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ribChkShowHidden.IsChecked = AppSettings.Default.ShowHiddenFiles;
                        //Load BuildProp
                        buildpropManager = new BuildpropManager();
                        buildpropManager.getKeys(lstBuilds);

                        //get Local files
                        getLocalFiles();

                        // This help text is a fixed English string and is not taken from
                        // GetUIString like the other labels.
                        blkBackUpInfo.Text = "How To Use:\n-- Choose the theme or mod you want to apply\n-- Droid Manager will read the files included in the zip file you chose\n-- Droid Manager will pull effected files from the device and create a backup zip file that can be flashed via CWM\n-- Advantages:\n-- In-case of a bootloop after applying a new theme / mod, you can use the backup zip created by Droid Manager to get out of the bootloop by flashing the backup file via CWM.";
                    })
                );
            }
            catch (Exception erre)
            {
                monitor.TrackException(erre);
            }
        }

        /// <summary>
        /// Reads battery details from a connected device and queues each value into its own label.
        /// With no connected device, nothing is read or queued.
        /// </summary>
        private void getBatteryInfo()
        {
            if (adb.HasConnectedDevices)
            {
                // This is to ensure system actually sees the connected device and considered online/offline
                adb.RefreshDeviceList();
                // The list is read by position: 0 level, 1 scale, 2 technology, 3 health, 4
                // voltage. It needs at least five entries. The indexing happens inside the queued
                // actions, so a shorter list throws on the UI thread, and this method has no
                // catch.
                List<string> DeviceInformation = adb.getBatteryInformation();

                blkBatteryLevel.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // For a level entry of "87" the label reads "87 %", because Join puts a
                        // space between the value and the sign.
                        blkBatteryLevel.Text = string.Join(" ", DeviceInformation[0], "%");
                    })
                );
                blkBatteryScale.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        blkBatteryScale.Text = DeviceInformation[1];
                    })
                );
                blkBatteryTechnology.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        blkBatteryTechnology.Text = DeviceInformation[2];
                    })
                );
                blkBatteryVoltage.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        blkBatteryVoltage.Text = DeviceInformation[4];
                    })
                );
                blkBatteryHealth.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        blkBatteryHealth.Text = DeviceInformation[3];
                    })
                );
            }
        }
        /// <summary>
        /// Adds the string representation of the parent directories to the ParentDirs list.
        /// </summary>
        /// <param name="obj">Input parameter -- int 0 = DefaultDirectory, 1 = StartupDirectory </param>
        private void AddParentDirs(object obj)
        {
            // The argument is compared through ToString, so a boxed 0 or the string "0" selects
            // DefaultDirectory and any other value selects StartupDirectory. Both paths need a "/"
            // in the directory: with none, LastIndexOf gives -1 and Substring throws.
            if (obj.ToString().Equals("0"))
            {
                // The trailing "/" is dropped first. Each loop pass then drops one more segment
                // while a "/" remains past index 0. For "/a/b/c/" the list gains "/a/b/" and "/a/"
                // here, and "/" is added after the loop.
                string ParentPath = AppSettings.Default.DefaultDirectory.Substring(0, AppSettings.Default.DefaultDirectory.LastIndexOf("/"));
                // A path without a trailing "/" loses its last segment in the first cut. For
                // "/a/b", ParentPath starts as "/a", the loop adds nothing, and the list ends up
                // holding only "/".
                while (ParentPath.LastIndexOf("/") > 0)
                {
                    ParentPath = ParentPath.Substring(0, ParentPath.LastIndexOf("/"));
                    ParentDirs.Add(ParentPath + "/");
                }
            }
            else
            {
                // Same trimming as above, applied to StartupDirectory. For "/sdcard/Music/",
                // ParentPath starts as "/sdcard/Music", one pass adds "/sdcard/", and "/" is added
                // after the loop.
                string ParentPath = StartupDirectory.Substring(0, StartupDirectory.LastIndexOf("/"));
                while (ParentPath.LastIndexOf("/") > 0)
                {
                    ParentPath = ParentPath.Substring(0, ParentPath.LastIndexOf("/"));
                    ParentDirs.Add(ParentPath + "/");
                }
            }
            // "/" is added last and then the list is reversed, so it runs from the root downward.
            // For "/a/b/c/" it becomes "/", "/a/", "/a/b/".
            ParentDirs.Add("/");
            // Reorder ParentDirs acsending order.
            ParentDirs.Reverse(); 
        }

        /// <summary>
        /// Builds a new FileBrowsing over lstLocalFiles on each call, replacing the previous
        /// fileBrowsing, and has it list its root. It is called from a UI-thread action during
        /// startup.
        /// </summary>
        private void getLocalFiles()
        {
            fileBrowsing = new FileBrowsing(lstLocalFiles);
            fileBrowsing.getRoot();
        }

        /// <summary>
        /// Strips every ".zip" from a non-blank title, because FlashMode appends ".zip" itself.
        /// "theme.zip" becomes "theme" and "a.zip.zip" becomes "a". A whitespace-only title is
        /// passed unchanged, and FlashMode then uses a timestamp name.
        /// </summary>
        private void btnChooseMod_Click(object sender, RoutedEventArgs e)
        {
            if (!txtBackUpTitle.Text.Trim().Length.Equals(0))
            {
                if (txtBackUpTitle.Text.Contains(".zip"))
                {
                    txtBackUpTitle.Text = txtBackUpTitle.Text.Replace(".zip", "");
                }
            }
            // The title travels as the work item's state. FlashMode runs on a pool thread, so the
            // click returns at once.
            ThreadPool.QueueUserWorkItem(new WaitCallback(FlashMode), txtBackUpTitle.Text);
        }

        /// <summary>
        /// Builds a flashable backup of the device files that a chosen zip would replace. It
        /// extracts the zip, pulls each matching device path, packs the pulled folders together
        /// with the zip's META-INF into the backup zip, and then deletes the temporary folders.
        /// Progress lines are appended to blkThemeStatus through the dispatcher.
        /// </summary>
        private void FlashMode(object obj)
        {
            // OpenPullDirectory is switched off for the run and switched back on at the end only
            // if it was on before. The restore sits after the catch, so it also runs after a
            // caught failure.
            bool restoreOpenPullDirectory = false;
            if (AppSettings.Default.OpenPullDirectory)
            {
                AppSettings.Default.OpenPullDirectory = false;
                restoreOpenPullDirectory = true;
            }

            try
            {
                string FinalPath, folderPath, newPath, backupName = obj.ToString();

                // Let the user browse for the zip file
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.Filter = "Zip Files|*.zip";
                openFileDialog1.Multiselect = false;
                // The dialog's result is ignored. On cancel FileNames is empty and the count check
                // below skips all device work, though the BackUp folder may already have been
                // created. The dialog is shown on the UI thread; this pool thread waits for it.
                this.Dispatcher.Invoke(new Action(() => openFileDialog1.ShowDialog()));

                //Create backup file
                string localFile;
                List<string> filesToPull = new List<string>();
                // Directory.CreateDirectory also creates PullDirectory itself if it does not exist
                // yet.
                if (!Directory.Exists(Path.Combine(AppSettings.Default.PullDirectory, "BackUp")))
                {
                    Directory.CreateDirectory(Path.Combine(AppSettings.Default.PullDirectory, "BackUp"));
                }

                // A blank or whitespace title gives a name made from the current short date and
                // long time. "/" and ":" are turned into "-" and the two parts are joined by "--",
                // so the name follows the culture's date and time formats. Otherwise the title
                // plus ".zip" is used. Both names land in PullDirectory\BackUp.
                if (backupName.Trim().Length.Equals(0))
                {
                    backupName = Path.Combine(AppSettings.Default.PullDirectory, "BackUp", string.Join(".", string.Join("--", DateTime.Now.ToShortDateString().Replace("/", "-"), DateTime.Now.ToLongTimeString().Replace(":", "-")), "zip"));
                }
                else
                {
                    backupName = Path.Combine(AppSettings.Default.PullDirectory, "BackUp", string.Join("", backupName, ".zip"));
                }

                List<string> folderContents = new List<string>();

                // Multiselect is off, so at most one name is present and only the first is used.
                List<string> selectedZip = openFileDialog1.FileNames.ToList();
                if (selectedZip.Count > 0)
                {
                    // System is remounted read-write before any pull, and is remounted read-only
                    // near the end of this block.
                    adb.RemountSystemRW();

                    blkThemeStatus.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkThemeStatus.Text += string.Join(" ", "\n--", GlobalVariables.GetUIString("Header_BackupProcessingFile"));
                        })
                    );

                    FileInfo _selectedZipInfo = new FileInfo(selectedZip[0]);
                    Ionic.Zip.ZipFile selectedZipfile = new Ionic.Zip.ZipFile(selectedZip[0]);

                    // The backup ZipFile is only an in-memory object until backup.Save writes it
                    // to backupName.
                    Ionic.Zip.ZipFile backup = new Ionic.Zip.ZipFile(backupName);

                    // Extraction goes to PullDirectory\TempFiles\<zip file name>, for example a
                    // folder named TempFiles\theme.zip.
                    FinalPath = Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", _selectedZipInfo.Name);

                    blkThemeStatus.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkThemeStatus.Text += string.Join(" ", "\n--", GlobalVariables.GetUIString("Header_BackupExtractingFiles"), FinalPath);
                        })
                    );

                    // An earlier extraction of the same zip is removed first. If that delete
                    // fails, the error is only tracked and extraction goes on into the existing
                    // folder.
                    if (Directory.Exists(FinalPath))
                    {
                        try
                        {
                            Directory.Delete(FinalPath, true);
                        }
                        catch (Exception er)
                        {
                            monitor.TrackException(er);
                        }
                    }
                    
                    // extractRoot ends with a separator, so the prefix test cannot match a sibling
                    // folder whose name only starts with the same text, such as "theme.zip2".
                    string extractRoot = Path.GetFullPath(FinalPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // Every entry is checked before anything is extracted. Its target is resolved
                    // to a full path, and an entry such as "../x" that resolves outside
                    // extractRoot ends the run with an IOException, which the outer catch shows.
                    foreach (Ionic.Zip.ZipEntry zipEntry in selectedZipfile)
                    {
                        string entryTarget = Path.GetFullPath(Path.Combine(FinalPath, zipEntry.FileName.Replace('/', Path.DirectorySeparatorChar)));
                        if (!entryTarget.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new IOException(string.Join(" ", "Invalid entry path in zip file:", zipEntry.FileName));
                        }
                    }

                    // ExtractAll is reached only when every entry passed the check, so a rejected
                    // zip leaves nothing newly extracted.
                    selectedZipfile.ExtractAll(FinalPath);

                    // Each top-level folder of the extraction, such as system, is listed
                    // recursively. Files under META-INF are not pulled from the device.
                    foreach (string _folder in Directory.EnumerateDirectories(FinalPath))
                    {
                        folderContents = System.IO.Directory.EnumerateFiles(Path.Combine(FinalPath, _folder), "*.*", SearchOption.AllDirectories).ToList<string>();

                        if (!new DirectoryInfo(_folder).Name.Equals("META-INF"))
                        {
                            blkThemeStatus.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    blkThemeStatus.Text += string.Join(" ", "\n--", GlobalVariables.GetUIString("Header_BackupProcessingAndPullingTo"), _folder);
                                })
                            );

                            foreach (string _file in folderContents)
                            {
                                // Removing the FinalPath prefix leaves the path inside the zip.
                                // For example, "...\TempFiles\theme.zip\system\app\X.apk" becomes
                                // "\system\app\X.apk".
                                filesToPull.Add(_file.Replace(FinalPath, ""));
                            }

                            foreach (string _file in filesToPull)
                            {
                                // Turning "\" into "/" gives the device path "/system/app/X.apk".
                                // Its folder part becomes TempFiles\11\system\app, which is
                                // created under PullDirectory. "X.apk" is the local file name
                                // given to pullFiles along with "\TempFiles\11\system\app\X.apk".
                                folderPath = _file.Replace("\\", "/");
                                newPath = Path.Combine("TempFiles", "11") + folderPath.Substring(0, folderPath.LastIndexOf("/")).Replace("/", "\\");
                                if (!Directory.Exists(AppSettings.Default.PullDirectory + "\\" + newPath))
                                {
                                    Directory.CreateDirectory(AppSettings.Default.PullDirectory + "\\" + newPath);
                                }

                                localFile = folderPath.Substring(folderPath.LastIndexOf("/") + 1);

                                //all, 1 at a time.
                                adb.pullFiles(folderPath, "\\" + newPath + "\\" + localFile, false);
                            }
                        }
                    }

                    blkThemeStatus.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkThemeStatus.Text += string.Join(" ", "\n--", GlobalVariables.GetUIString("Header_BackupCreatingBackupAt"), backupName);
                        })
                    );

                    // Each top-level folder pulled into TempFiles\11, except META-INF, goes into
                    // the backup under its own name. The device paths therefore keep their layout
                    // at the zip root.
                    foreach (string _folder in Directory.EnumerateDirectories(Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", "11"), "*", SearchOption.TopDirectoryOnly))
                    {
                        var folderName = new DirectoryInfo(_folder);
                        //dont include META-INF -- for now
                        if (!folderName.Name.Equals("META-INF"))
                        {
                            backup.AddDirectory(Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", "11", folderName.Name), folderName.Name);
                        }
                    }

                    // META-INF is taken from the selected zip's extraction, not from the device,
                    // so the backup carries the same installer folder. Save then writes the
                    // archive.
                    backup.AddDirectory(Path.Combine(AppSettings.Default.PullDirectory, "TempFiles", _selectedZipInfo.Name, "META-INF"), "META-INF");
                    backup.Save();

                    blkThemeStatus.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkThemeStatus.Text += string.Join("", "\n", GlobalVariables.GetUIString("Header_CleainingUp"));
                        })
                    );
                    // Deletes every folder under TempFiles, including the extraction and
                    // TempFiles\11. A folder that cannot be deleted is tracked and the remaining
                    // folders are still deleted.
                    foreach (string _directory in Directory.GetDirectories(AppSettings.Default.PullDirectory + "\\TempFiles"))
                    {
                        try
                        {
                            Directory.Delete(_directory, true);
                        }
                        catch (Exception err)
                        {
                            monitor.TrackException(err);
                        }
                    }

                    adb.RemountSystemRO();

                    blkThemeStatus.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkThemeStatus.Text += string.Join(" ", "\n--", GlobalVariables.GetUIString("Header_Done"), "\n----------------------------------------------------------");
                        })
                    );
                }
            }
            catch (Exception er)
            {
                // Any failure in the run, including a rejected zip entry, is shown and tracked.
                // MessageBox.Show is called here from the pool thread.
                MessageBox.Show(er.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(er);
            }

            // set OpenPullDirectory back to True
            if (restoreOpenPullDirectory)
            {
                AppSettings.Default.OpenPullDirectory = true;
            }
        }

        private void btnViewExamples_Click(object sender, RoutedEventArgs e)
        {
            // Each add path in this window removes the child at index 0 first, so grdMessages
            // keeps a single popup whenever it starts with at most one.
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            ScriptSamples scriptExamples = new ScriptSamples(adb);
            scriptExamples.Width = 543;
            scriptExamples.Height = 270;
            grdMessages.Children.Add(scriptExamples);

            // The control is added on this UI thread before doScripts is queued, so the popup
            // already exists when its storyboard is queued.
            ThreadPool.QueueUserWorkItem(new WaitCallback(doScripts));
        }

        /// <summary>
        /// Shows the popup and polls isInitDone every 500 ms until it turns true, then hides the
        /// popup and removes grdMessages' first child. The polling blocks this pool thread for as
        /// long as the popup stays open.
        /// </summary>
        private void doScripts(object Obj)
        {
            // reset the flag, so AddMessages use it for checking init operation.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
                })
            );

            // isInitDone is read here and set elsewhere. The loop has no timeout, so the thread
            // waits for as long as the flag stays false.
            while (!AppSettings.Default.isInitDone)
            {
                // wait for isInit to turn to true.
                Thread.Sleep(500);
            }

            Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);

                })
            );

            // This worker, unlike the other waiting workers, also removes the popup and resets the
            // flag when it finishes.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    grdMessages.Children.RemoveAt(0);
                })
            );
            
            // Always reset the flag back to false.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
        }

        #endregion

        #region App Backup + Restore

        /// <summary>
        /// The three backup buttons are enabled exactly when the list has a selection.
        /// SelectedIndex is -1 when nothing is selected.
        /// </summary>
        private void lstDeviceApps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstDeviceApps.SelectedIndex == -1)
            {
                ribBtnBackUpAllData.IsEnabled = ribBtnBackUpSelectedApk.IsEnabled = ribBtnBackUpSelectedFile.IsEnabled= false;
            }
            else
            {
                ribBtnBackUpAllData.IsEnabled = ribBtnBackUpSelectedApk.IsEnabled = ribBtnBackUpSelectedFile.IsEnabled = true;
            }
        }

        private void btnBackUpAllAPK_Click(object sender, RoutedEventArgs e)
        {
            // itemColl is a shared field read by AddAPKBackupControl on the UI thread. A second click
            // before that runs replaces it.
            itemColl = lstDeviceApps.Items;
            // Passes the whole Items collection with AllApps. The other backup buttons pass
            // SelectedItems.
            ThreadPool.QueueUserWorkItem(new WaitCallback(startBackUp), GlobalVariables.AppBackupType.AllApps);
        }

        /// <summary>
        /// Queues the APKBackup control before the ShowMessage storyboard. Both use the same
        /// dispatcher priority, so they run in that order and the control is in place when the
        /// animation starts. The thread then polls isInitDone and queues HideMessage once the flag
        /// turns true.
        /// </summary>
        private void startBackUp(object obj)
        {
            // The cast needs the state to be a boxed AppBackupType, which each caller here passes.
            GlobalVariables.AppBackupType _backupType = (GlobalVariables.AppBackupType)obj;
            // reset the flag, so AddMessages use it for checking init operation.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AddAPKBackupControl(_backupType);
                })
            );
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
                })
            );

            while (!AppSettings.Default.isInitDone)
            {
                // wait for isInit to turn to true.
                Thread.Sleep(500);
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);

                })
            );
        }

        /// <summary>
        /// adds the controls to the grid control of APKBackup.xaml
        /// </summary>
        /// <param name="_backupType"></param>
        private void AddAPKBackupControl(GlobalVariables.AppBackupType _backupType)
        {
            // remove the item first
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            // itemColl is read now, on the UI thread, so the control gets whichever collection the
            // latest backup click stored.
            APKBackup apkBackup = new APKBackup(adb, itemColl, _backupType);
            apkBackup.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            apkBackup.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            apkBackup.Width = 481;
            apkBackup.Height = 136;
            grdMessages.Children.Add(apkBackup);
        }

        private void ExitWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Focusing this tab selects ribbon page 2. The other two tab handlers select pages 1 and
        /// 3.
        /// </summary>
        private void TabItem_GotFocus(object sender, RoutedEventArgs e)
        {
            //Partition tab
            ribbon1.SelectedIndex = 2;
        }

        private void tabItem1_GotFocus(object sender, RoutedEventArgs e)
        {
            // execution scripts
            ribbon1.SelectedIndex = 1;
        }

        private void TabItem_GotFocus_1(object sender, RoutedEventArgs e)
        {
            ribbon1.SelectedIndex = 3;
        }

        private void btnBackUpSelectedApk_Click(object sender, RoutedEventArgs e)
        {
            itemColl = lstDeviceApps.SelectedItems;
            ThreadPool.QueueUserWorkItem(new WaitCallback(startBackUp), GlobalVariables.AppBackupType.SelectedAppOnly);
        }

        private void btnOpenBackUpDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Path.Combine with one argument returns that argument unchanged. Process.Start on
                // a folder path opens the folder through the shell. Any failure, such as a missing
                // folder, is only tracked.
                Process.Start(Path.Combine(AppSettings.Default.DefaultAPPBackupDir));
            }
            catch (Exception ert)
            {
                monitor.TrackException(ert);
            }
        }

        private void btnBackUpAllData_Click(object sender, RoutedEventArgs e)
        {
            itemColl = lstDeviceApps.SelectedItems;
            ThreadPool.QueueUserWorkItem(new WaitCallback(startBackUp), GlobalVariables.AppBackupType.SelectedDataOnly);
        }

        private void btnBackUpSelectedFile_Click(object sender, RoutedEventArgs e)
        {
            itemColl = lstDeviceApps.SelectedItems;
            ThreadPool.QueueUserWorkItem(new WaitCallback(startBackUp), GlobalVariables.AppBackupType.SelectedAppAndData);
        }

        private void AddRestoreAppDataControl()
        {
            // remove the item first
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            RestoreAppData restoreAppData = new RestoreAppData(adb);
            restoreAppData.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            restoreAppData.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            grdMessages.Children.Add(restoreAppData);
        }

        /// <summary>
        /// Queues the RestoreAppData control and the ShowMessage storyboard, then waits on
        /// isInitDone and queues HideMessage. The control is queued before the flag is reset.
        /// </summary>
        private void RestoreProcess(object obj)
        {

            Dispatcher.BeginInvoke(new Action(() =>
                {
                    AddRestoreAppDataControl();
                })
            );


            // reset the flag, so AddMessages use it for checking init operation.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
                })
            );

            while (!AppSettings.Default.isInitDone)
            {
                // wait for isInit to turn to true.
                Thread.Sleep(500);
            }

            Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);

                })
            );
        }

        /// <summary>
        /// Lists /sdcard/Droid_Manager/BackUp on the device. A first line containing "ls:" is
        /// treated as the folder being missing, and the two folders are then created parent first.
        /// </summary>
        private void btnRestoreOptions_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //check if folders exists
                List<string> DirMap = adb.getDirectoryMap("/sdcard/Droid_Manager/BackUp");
                // determine if folder exists.
                if (DirMap.Count > 0)
                {
                    if (DirMap[0].Contains("ls:"))
                    {
                        // add the Drioid_Manager folder
                        adb.CreateFolder("Droid_Manager", "/sdcard/");

                        // add the backup folder
                        adb.CreateFolder("BackUp", "/sdcard/Droid_Manager/");
                    }
                }

            }
            catch (Exception click)
            {
                monitor.TrackException(click);
                // When listing or creating fails, the user is told the folders are missing.
                MessageBox.Show(GlobalVariables.GetUIString("Error_MissingFoldersOnDevice"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Queued whether or not the folder check above succeeded.
            ThreadPool.QueueUserWorkItem(new WaitCallback(RestoreProcess));

        }

        private void ribBtnViewBackUps_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ViewBackUps));
        }

        /// <summary>
        /// Shows the backups kept on the phone in ViewBackUp until its Done button sets isInitDone
        /// </summary>
        private void ViewBackUps(object obj)
        {
            // The listing is fetched on this pool thread before the popup is queued, so ViewBackUp
            // is built with a finished list.
            List<string> BackUps = adb.getDirectoryMap("/sdcard/Droid_Manager/BackUp");
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (grdMessages.Children.Count > 0)
                    {
                        grdMessages.Children.RemoveAt(0);
                    }
                    grdMessages.Children.Add(new ViewBackUp(BackUps, adb));
                    this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
                })
            );

            while (!AppSettings.Default.isInitDone)
            {
                Thread.Sleep(500);
            }

            Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);
                })
            );
        }

        /// <summary>
        /// Runs on the UI thread. The device listing is fetched before the modal RestoreBackUp
        /// window opens, and ShowDialog blocks until that window closes. Clearing
        /// DummyRestoreResult first keeps a value from an earlier run from being shown again.
        /// </summary>
        private void ribBtnRestoreBackUp_Click(object sender, RoutedEventArgs e)
        {
            adb.DummyRestoreResult = null;
            RestoreBackUp restoreBackUp = new RestoreBackUp(adb.getDirectoryMap("/sdcard/Droid_Manager/BackUp"), adb);
            restoreBackUp.Owner = this;
            restoreBackUp.ShowDialog();
            // The window leaves the outcome of a restore in DummyRestoreResult
            if (adb.DummyRestoreResult != null)
            {
                MessageBox.Show(adb.DummyRestoreResult, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void btnMountReadWrite_Click(object sender, RoutedEventArgs e)
        {
            adb.RemountSystemRW();
        }

        private void btnMountReadOnly_Click(object sender, RoutedEventArgs e)
        {
            adb.RemountSystemRO();
        }

        private void btnWipeDalvik_Click(object sender, RoutedEventArgs e)
        {
            // WipeFlag is a shared field read by AddWipeMessage on the UI thread. It has to be set
            // before the work is queued, because WipeMessage takes the flag value in effect when
            // that control is built.
            WipeFlag = 0;
            // The popup text is the work item's state, and ShowMessage passes it on to
            // AddWipeMessage.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ShowMessage), GlobalVariables.GetUIString("Header_WipingDalvik"));
        }

        private void AddWipeMessage(string Message)
        {
            // remove the item first
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            // WipeFlag is read when this runs on the UI thread. The WipeMessage gets the value in
            // effect at that moment: 0 from the Dalvik button or 2 from the data button.
            WipeMessage wipeMessage = new WipeMessage(Message, adb, WipeFlag);
            wipeMessage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            wipeMessage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            grdMessages.Children.Add(wipeMessage);
        }

        /// <summary>
        /// Same wait cycle as the other workers, with the wipe text as the popup message. The wipe
        /// control is queued before the flag reset and the ShowMessage storyboard.
        /// </summary>
        private void ShowMessage(object Message)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AddWipeMessage(Message.ToString());
                })
            );
            // reset the flag, so AddMessages use it for checking init operation.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
                })
            );

            while (!AppSettings.Default.isInitDone)
            {
                // wait for isInit to turn to true.
                Thread.Sleep(500);
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);

                })
            );
        }
        /// <summary>
        /// Does not poll isInitDone, unlike the other workers. The log control and ShowMessage are
        /// queued, adb.BackUpData runs on this thread, and HideMessage is queued as soon as
        /// BackUpData returns. The flag is still reset and saved.
        /// </summary>
        private void startPartitionBackUp(object obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AddBackUpLogControl();
                })
            );

            // reset the flag, so AddMessages use it for checking init operation.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            // show the animation
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
                })
            );

            // run the function
            adb.BackUpData();

            // turn off the animation
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);

                })
            );
        }

        /// <summary>
        /// Loops until onAndroid is found installed or the user declines. Yes installs BusyBox and
        /// onAndroid and then checks again, so the prompt comes back if the check still fails. No
        /// shows a cancel notice and returns. The backup itself runs here on the UI thread, so the
        /// window waits for it.
        /// </summary>
        private void btnBackUpData_Click(object sender, RoutedEventArgs e)
        {
            while (true)
            {
                if (adb.isOnAndroidInstalled())
                {
                    adb.BackUpData();
                    return;
                }
                else
                {
                    MessageBoxResult result = MessageBox.Show(GlobalVariables.GetUIString("Header_BusyboxSpecificVersionRequired"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    switch (result)
                    {
                        //install busybox and onandroid
                        case MessageBoxResult.Yes:
                            // BusyBox is installed before onAndroid, both on the UI thread. The
                            // break then leaves only the switch, so the loop repeats the install
                            // check.
                            adb.InstallBusyBox();
                            adb.InstallonAndroid();
                            MessageBox.Show(GlobalVariables.GetUIString("Header_InstalledBusyBoxAndOnAndroid"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                            break;
                        case MessageBoxResult.No:
                            MessageBox.Show(GlobalVariables.GetUIString("Header_NandroidCanceled"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        default:
                            return;
                    } //end of switch
                }
            }
        }

        private void btnViewLog_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Replaces the current popup with a new BackUpRestoreLog, centred in grdMessages.
        /// </summary>
        private void AddBackUpLogControl()
        {
            // remove the item first
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            BackUpRestoreLog backUpLog = new BackUpRestoreLog();
            backUpLog.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            backUpLog.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            grdMessages.Children.Add(backUpLog);
        }

        /// <summary>
        /// Only Yes sets WipeFlag to 2 and queues the data-wipe popup. No leaves WipeFlag and
        /// grdMessages unchanged.
        /// </summary>
        private void btnWipeData_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(GlobalVariables.GetUIString("Error_WipingDataPartition"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    WipeFlag = 2;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ShowMessage), GlobalVariables.GetUIString("Header_WipingData"));
                    break;
                case MessageBoxResult.No:
                    // do nothing.
                    break;
            }
        }

        #endregion
    }
}
