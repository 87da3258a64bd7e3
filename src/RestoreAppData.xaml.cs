/*
 * Lists the app backup folders found on the PC under the configured backup directory and restores
 * the selected ones to a connected device through the AdbManager, as app only, data only or both.
 * Loading the control queues a pool-thread scan that adds one list item per folder through the
 * dispatcher. Each restore button copies the selected folder paths into lstAvailableApps on the UI
 * thread and then queues RestoreBackups with the restore type. That worker installs APKs and calls
 * RestoreBackUp for the data, posting progress text to textBlock1. The CancelRestore flag is set
 * from btnDone while its caption reads "Cancel Restore", is checked before each folder and is
 * cleared when a canceled run ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using System.Threading;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for RestoreAppData.xaml
    /// </summary>
    public partial class RestoreAppData : UserControl
    {
        #region Private Variables
        private AdbManager adb;
        /// <summary>
        /// Folder paths captured from the selection when a restore starts; the worker threads read
        /// only this copy, never the ListBox.
        /// </summary>
        private List<string> lstAvailableApps;
        /// <summary>
        /// Set on the UI thread by btnDone_Click and polled by RestoreBackups before each folder;
        /// reset to false at the end of a canceled run.
        /// </summary>
        private bool CancelRestore;
        /// <summary>
        /// Selection size saved together with lstAvailableApps; btnRestore_Clicked loops over this
        /// many entries.
        /// </summary>
        private int selectedCount;
        #endregion

        #region Contructors

        public RestoreAppData(AdbManager AdbMan)
        {
            InitializeComponent();
            adb = AdbMan;
            lstAvailableApps = new List<string>();
        }
        #endregion

        #region event handler(s)      
        /// <summary>
        /// Each Loaded event queues a new scan, and the scan only appends items; it never clears
        /// the list first.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // The folder scan runs on a pool thread and catches its own exceptions; this try
                // block only covers queuing the work item.
                ThreadPool.QueueUserWorkItem(AddBackupFolders);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        /// <summary>
        /// Runs on a pool thread. Each backup folder becomes one list item whose Tag is the full
        /// path and whose text is the folder name. A missing or unreadable backup directory is
        /// reported in an error box on the UI thread and leaves the list empty.
        /// </summary>
        private void AddBackupFolders(object obj)
        {

            try
            {
                // Path.Combine with one argument returns it as given, so this enumerates the
                // setting's directory; ToList finishes the listing before any UI call, so a
                // listing error reaches the catch before any item is added.
                var dirs = Directory.EnumerateDirectories(System.IO.Path.Combine(AppSettings.Default.DefaultAPPBackupDir)).ToList();
                foreach (var dir in dirs)
                {
                    // Local captured by the lambda below; the item's Tag gets the full path and
                    // its text gets the folder's Name, so a folder ending in \com.example.app is
                    // shown as com.example.app.
                    string dircopy = dir;
                    DirectoryInfo dInfo = new DirectoryInfo(dircopy);
                    // Invoke blocks this pool thread until the item is added on the UI thread,
                    // waiting at most 250 ms, so items appear one by one in enumeration order.
                    lstData.Dispatcher.Invoke(new Action(() => { StartAdding(dircopy, dInfo.Name, 0); }), TimeSpan.FromMilliseconds(250), System.Windows.Threading.DispatcherPriority.Render);
                }
            }
            catch (Exception ex)
            {
                // BeginInvoke because the MessageBox must be shown on the UI thread; the pool
                // thread does not wait for it to close.
                lstData.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                }));
            }

        }

        /// <summary>
        /// Adds an item only when flag is 0; any other flag leaves the list unchanged.
        /// AddBackupFolders always passes 0.
        /// </summary>
        private void StartAdding(string Tag, string Title, int flag)
        {
            if (flag == 0)
            {
                this.lstData.Items.Add(new ListBoxItem()
                {
                    Tag = Tag,
                    Content = Title
                });
            }
        }

        /// <summary>
        /// Starts a full restore (install plus data) of the selected folders. The paths are copied
        /// here on the UI thread before the work item is queued, because RestoreBackups runs on a
        /// pool thread and reads only lstAvailableApps.
        /// </summary>
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            textBlock1.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Replaces any earlier log text; every later step appends to it.
                textBlock1.Text = "Restoring BackUp ...";
            }));
            selectedCount = lstData.SelectedItems.Count;
            lstAvailableApps = new List<string>();
            foreach (ListBoxItem item in lstData.SelectedItems)
            {
                lstAvailableApps.Add(item.Tag.ToString());
            }
            ThreadPool.QueueUserWorkItem(RestoreBackups, GlobalVariables.AppRestoreType.AppAndData);
        }

        /// <summary>
        /// Walks the first selectedCount paths, installs &lt;folder&gt;\&lt;folder name&gt;.apk for
        /// each, looks up the package title from the first .apk found in the folder and then
        /// restores the data through RestoreBackUp. Any exception ends the loop and goes straight
        /// to the "Finished" message.
        /// </summary>
        private void btnRestore_Clicked(object sender)
        {
            try
            {
                for (int i = 0; i < selectedCount; i++)
                {
                    textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        textBlock1.Text = "Restoring BackUp ...\nRestoring App: " + (i + 1) + "/" + lstData.SelectedItems.Count;
                    }));
                    var info = new DirectoryInfo(lstAvailableApps[i]);
                    textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        textBlock1.Text += "\nInstalling App: " + info.Name + " ...";
                    }));
                    // A backslash is added only when the path lacks a trailing one, so C:\B\app
                    // and C:\B\app\ both give C:\B\app\app.apk.
                    if (lstAvailableApps[i].EndsWith("\\"))
                    {
                        adb.InstallAPK(lstAvailableApps[i] + info.Name + ".apk");
                    }
                    else
                    {
                        adb.InstallAPK(lstAvailableApps[i] + "\\" + info.Name + ".apk");
                    }

                    var PackageName = Directory.EnumerateFiles(lstAvailableApps[i], "*.apk").ToList();
                    string PackageTitle = "";
                    // With no .apk in the folder, PackageTitle stays empty; it does not contain
                    // "Failed", so RestoreBackUp rejects it as an invalid package name and prints
                    // the error text.
                    if (PackageName.Count > 0)
                    {
                        PackageTitle = adb.getPackageTitle(PackageName[0]);
                    }
                    textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        textBlock1.Text += "\nRestoring App Data ...";
                    }));
                    RestoreBackUp(lstAvailableApps[i], PackageTitle);
                }
            }
            catch (Exception)
            {

            }
            textBlock1.Dispatcher.BeginInvoke(new Action(() =>
            {
                textBlock1.Text = "Finished";
            }));
        }

        /// <summary>
        /// True only for one or more dot-separated segments of ASCII letters, digits and
        /// underscores, such as com.example_app; an empty string, a leading, trailing or doubled
        /// dot, spaces, slashes and quotes all fail. The title must pass this check before it is
        /// joined into the shell paths below.
        /// </summary>
        private static bool IsValidPackageName(string packageName)
        {
            return !string.IsNullOrEmpty(packageName) && Regex.IsMatch(packageName, @"^[A-Za-z0-9_]+(\.[A-Za-z0-9_]+)*$");
        }

        /// <summary>
        /// Restores one app's data from the first .tgz found anywhere under Source. It pushes the
        /// archive to the device, empties /data/data/&lt;package&gt;, extracts the archive through
        /// adb.RestoreBackUp and then sets the folder's owner and permissions again. Progress and
        /// errors are appended to textBlock1; no exception reaches the caller.
        /// </summary>
        private void RestoreBackUp(string Source, string PackageTitle = "")
        {
            try
            {
                var TGZ_File = Directory.EnumerateFiles(Source, "*.tgz", SearchOption.AllDirectories).ToList();
                // With no .tgz under Source, the list is empty and indexing [0] throws; the catch
                // below then prints the error text.
                var info = new FileInfo(TGZ_File[0]);
                // When the package title lookup reports "Failed" (a data-only backup keeps no
                // APK), the .tgz file name without its extension is used as the package instead.
                if (PackageTitle.Contains("Failed"))
                {
                    PackageTitle = System.IO.Path.GetFileNameWithoutExtension(info.Name);
                }

                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlock1.Text += "\nRestoring App Data for: " + PackageTitle;
                }));
                scrollView.Dispatcher.BeginInvoke(new Action(() => { scrollView.ScrollToEnd(); }));

                // The check runs after the "Failed" fallback, so a title taken from the .tgz name
                // is validated too; when it fails, nothing is pushed or deleted on the device.
                if (!IsValidPackageName(PackageTitle))
                {
                    textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        textBlock1.Text += "\nError Restoring App Data\nThis could be caused by missing backup or corrupted backup file.";
                    }));
                    return;
                }

                // The archive is pushed under /mnt/sdcard and then restored by its file name
                // alone.
                adb.pushFiles(TGZ_File[0], "/mnt/sdcard/Droid_Manager/BackUp/" + info.Name);
                // The owner is read before the folder is emptied and the archive extracted, so the
                // same owner can be set again once extraction is done.
                string currentOwner = adb.getOwner("/data/data/" + PackageTitle);
                adb.CustomAdbCommandNoReturn("shell su -c \"busybox rm -rf /data/data/" + PackageTitle + "/*\"");
                adb.RestoreBackUp(info.Name);

                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlock1.Text += "\nFixing Ownership ...";
                }));
                adb.setOwner("/data/data/" + PackageTitle, currentOwner);

                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlock1.Text += "\nFixing Permissions ...";
                }));
                // The owner gets read/write (and search on folders); nobody else gets read or
                // write, so the restored data stays private to the app.
                adb.CustomAdbCommand("shell su -c \"busybox chmod -R u+rwX,o-rw /data/data/" + PackageTitle + "/*\"");

                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlock1.Text += "\nCleaning Up ...";
                }));
                // Removes every entry in the device's /sdcard/Droid_Manager/BackUp folder, not
                // just the archive pushed for this app.
                adb.DeleteItem("/sdcard/Droid_Manager/BackUp/*");

            }
            catch (Exception)
            {
                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlock1.Text += "\nError Restoring App Data\nThis could be caused by missing backup or corrupted backup file.";
                }));
            }


        }

        /// <summary>
        /// All four action buttons follow the selection: they are enabled while at least one item
        /// is selected and disabled when none is, including after Delete removes the selected
        /// items.
        /// </summary>
        private void lstData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstData.SelectedIndex != -1)
            {
                btnDelete.IsEnabled = true;
                btnRestore.IsEnabled = true;
                btnRestoreAppOnly.IsEnabled = true;
                btnRestoreDataOnly.IsEnabled = true;
            }
            else
            {
                btnDelete.IsEnabled = false;
                btnRestore.IsEnabled = false;
                btnRestoreAppOnly.IsEnabled = false;
                btnRestoreDataOnly.IsEnabled = false;
            }
        }

        /// <summary>
        /// The same button has two roles, chosen by its caption. While RestoreBackups runs, it
        /// reads "Cancel Restore" and only raises CancelRestore, so the current folder still
        /// completes; otherwise it marks initial setup as done and saves the settings.
        /// </summary>
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            if (btnDone.Content.Equals("Cancel Restore"))
            {
                CancelRestore = true;
                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlock1.Text += "\nWaiting for current task to finish ...";
                }));
                scrollView.Dispatcher.BeginInvoke(new Action(() => { scrollView.ScrollToEnd(); }));
            }
            else
            {
                AppSettings.Default.isInitDone = true;
                AppSettings.Default.Save();
            }
        }

        private void checkBox2_Checked(object sender, RoutedEventArgs e)
        {
            // Selecting everything raises SelectionChanged, which enables the action buttons.
            lstData.SelectAll();
        }

        private void checkBox2_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clearing the selection disables the action buttons through the same handler.
            lstData.SelectedIndex = -1;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstData.SelectedIndex != -1)
                {
                    // A copy of the selection is walked, because removing items changes
                    // SelectedItems. Each backup folder is deleted from the PC.
                    foreach (ListBoxItem item in lstData.SelectedItems.Cast<ListBoxItem>().ToList())
                    {
                        // The folder is deleted recursively from disk before the item is removed;
                        // an exception ends the loop silently, so this item and any later ones
                        // stay listed.
                        Directory.Delete(item.Tag.ToString(), true);
                        lstData.Items.Remove(item);
                    }
                }
                else
                {
                    MessageBox.Show("Please choose an item first", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same capture of the selected paths as btnRestore_Click, but it queues an install-only
        /// run.
        /// </summary>
        private void btnRestoreAppOnly_Click(object sender, RoutedEventArgs e)
        {
            textBlock1.Dispatcher.BeginInvoke(new Action(() =>
            {
                textBlock1.Text = "Restoring BackUp ...";
            }));
            selectedCount = lstData.SelectedItems.Count;
            lstAvailableApps = new List<string>();
            foreach (ListBoxItem item in lstData.SelectedItems)
            {
                lstAvailableApps.Add(item.Tag.ToString());
            }
            ThreadPool.QueueUserWorkItem(RestoreBackups, GlobalVariables.AppRestoreType.AppOnly);
        }

        /// <summary>
        /// Same capture of the selected paths as btnRestore_Click, but it queues a data-only run.
        /// </summary>
        private void btnRestoreDataOnly_Click(object sender, RoutedEventArgs e)
        {
            textBlock1.Dispatcher.BeginInvoke(new Action(() =>
            {
                textBlock1.Text = "Restoring BackUp ...";
            }));
            selectedCount = lstData.SelectedItems.Count;
            lstAvailableApps = new List<string>();
            foreach (ListBoxItem item in lstData.SelectedItems)
            {
                lstAvailableApps.Add(item.Tag.ToString());
            }
            ThreadPool.QueueUserWorkItem(RestoreBackups, GlobalVariables.AppRestoreType.DataOnly);
        }

        /// <summary>
        /// Runs on a pool thread for the restore type passed in. The button caption switches to
        /// "Cancel Restore" first so that btnDone_Click can cancel. Once CancelRestore is set, each
        /// remaining folder is skipped, though the loop still walks every entry. At the end the
        /// caption returns to "Done".
        /// </summary>
        private void RestoreBackups(object backupType)
        {
            var BackupType = (GlobalVariables.AppRestoreType)backupType;

            btnDone.Dispatcher.BeginInvoke(new Action(() =>
            {
                btnDone.Content = "Cancel Restore";
            }));

            // Counter for the "Remaining" lines. It is decremented inside the queued lambdas,
            // which the dispatcher runs in order, so three folders print 2, 1 and 0.
            int i = lstAvailableApps.Count-1;
            string APKFile = "";
            switch (BackupType)
            {
                case GlobalVariables.AppRestoreType.AppOnly:

                    foreach (var item in lstAvailableApps)
                    {
                        if (!CancelRestore)
                        {
                            try
                            {
                                // ToList()[0] throws when the folder has no top-level .apk; the
                                // catch reports it and the loop moves on to the next folder.
                                APKFile = Directory.EnumerateFiles(item, "*.apk", SearchOption.TopDirectoryOnly).ToList()[0];
                                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // getPackageName is called inside the lambda, so it runs on
                                    // the UI thread when the message is shown.
                                    textBlock1.Text += "\nRestoring App: " + adb.getPackageName(APKFile);
                                }));
                                scrollView.Dispatcher.BeginInvoke(new Action(() => { scrollView.ScrollToEnd(); }));
                                adb.InstallAPK(APKFile);
                            }
                            catch (Exception)
                            {
                                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    textBlock1.Text += "\nFailed to restore app\nThis could be caused by non existing backup or a damaged apk file.";
                                }));
                            }
                            textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                textBlock1.Text += "\n---------------\nRemaining: " + i-- + "\n---------------";
                            }));
                        }
                    }
                    break;

                case GlobalVariables.AppRestoreType.DataOnly:
                    
                    foreach (var item in lstAvailableApps)
                    {
                        if (!CancelRestore)
                        {
                            // Reset for each folder, so a folder without an .apk passes an empty
                            // path to getPackageTitle rather than the previous folder's file.
                            APKFile = "";
                            try
                            {
                                APKFile = Directory.EnumerateFiles(item, "*.apk", SearchOption.TopDirectoryOnly).ToList()[0];
                            }
                            catch (Exception)
                            {
                            }
                            // RestoreBackUp handles its own errors, so one failing folder does not
                            // stop the loop.
                            RestoreBackUp(item,adb.getPackageTitle(APKFile));

                            textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                textBlock1.Text += "\n---------------\nRemaining: " + i-- + "\n---------------";
                            }));
                        }
                    }
                    break;

                case GlobalVariables.AppRestoreType.AppAndData:

                    foreach (var item in lstAvailableApps)
                    {
                        if (!CancelRestore)
                        {
                            APKFile = "";
                            try
                            {
                                APKFile = Directory.EnumerateFiles(item, "*.apk", SearchOption.TopDirectoryOnly).ToList()[0];
                                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    textBlock1.Text += "\nRestoring App: " + adb.getPackageName(APKFile);
                                }));
                                scrollView.Dispatcher.BeginInvoke(new Action(() => { scrollView.ScrollToEnd(); }));
                                adb.InstallAPK(APKFile);
                            }
                            catch (Exception)
                            {
                                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    textBlock1.Text += "\nFailed to restore app\nThis could be caused by non existing backup or a damaged apk file.\n---------------";
                                }));
                            }
                            // Data is restored even when the install above failed; the title is
                            // looked up from APKFile, which is empty if no .apk was found.
                            RestoreBackUp(item, adb.getPackageTitle(APKFile));
                            textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                textBlock1.Text += "\n---------------\nRemaining: " + i-- + "\n---------------";
                            }));
                        }
                    }
                    break;
                // Reached only for a restore type other than the three handled above.
                default:
                    textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        textBlock1.Text += "\nFailed To Restoring Backup";
                    }));
                    scrollView.Dispatcher.BeginInvoke(new Action(() => { scrollView.ScrollToEnd(); }));
                    break;
            }

            // Both branches post the final text and set the caption back to "Done"; only the
            // canceled branch resets CancelRestore, so the next run starts uncanceled.
            if (!CancelRestore)
            {
                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlock1.Text += "\nRestore process finished.";
                }));
                scrollView.Dispatcher.BeginInvoke(new Action(() => { scrollView.ScrollToEnd(); }));

                btnDone.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnDone.Content = "Done";
                }));
            }
            else
            {
                textBlock1.Dispatcher.BeginInvoke(new Action(() =>
                {
                    textBlock1.Text += "\nRestore process canceled.";
                }));
                scrollView.Dispatcher.BeginInvoke(new Action(() => { scrollView.ScrollToEnd(); }));

                btnDone.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnDone.Content = "Done";
                }));
                CancelRestore = false;
            }
        }

        #endregion
    }
}
