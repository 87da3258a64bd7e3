/*
 * Code-behind for a window that reads and edits a connected Android device through the adb field:
 * app folders, /system/build.prop, /system/etc/init.d scripts, the four /system/media/audio sound
 * folders, a boot animation choice, device details and partitions. Window_Loaded has to run first,
 * since it sets adb and monitor, which nearly every handler uses. Writes to /system sit between
 * adb.RemountSystemRW and adb.RemountSystemRO. Each permission change first stores a mode string
 * in AppSettings.Default.Permissions and saves it, then calls adb.setPermissions with only the
 * device and the path. Work run off the UI thread touches controls only through this.Dispatcher.
 */
namespace DroidManager
{
    using DroidManager.Core;
    using DroidManager.Core.Classes.Base;
    using DroidManager.Core.Classes.Partition_Info;
    using DroidManager.Core.Classes.Tags_and_Vars;
    using Microsoft.Win32;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for DeviceRomManagement.xaml
    /// </summary>
    public partial class DeviceRomManagement : Window
    {
        /// <summary>
        /// Every control access here goes through this.Dispatcher, so the method can run on a
        /// worker thread; the object parameter gives it the shape of a thread or thread-pool
        /// callback.
        /// </summary>
        private void loadSystemApps(object obj)
        {
            // The start storyboard and the done storyboard at the end depend on the same setting,
            // so they are both played or both skipped.
            if (AppSettings.Default.EnableAnimation)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["loadItemsStory"]);
                }));
            }
            // Folder entries come back ending in "/", and APK files end in ".apk". The count shown
            // just below is of every entry, not only the listed ones: 10 entries with 2 of another
            // kind show "10" while 8 items are added.
            List<string> lstDirs = adb.getDirectoryMap("/system/app/");
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Queued with BeginInvoke before the loop, so the label can show the total while
                // items are still arriving.
                blkItemsCount.Text = string.Join(" ", new string[] { GlobalVariables.GetUIString("Label_ItemsCount"), lstDirs.Count.ToString() });
            }));
            string AppName = string.Empty;
            foreach (var appItem in lstDirs)
            {
                // Entries that are neither a folder nor an APK are skipped.
                if (appItem.EndsWith(".apk") || appItem.EndsWith("/"))
                {
                    if (appItem.EndsWith("/"))
                    {
                        // Cuts at the last "/": "Foo/" gives "Foo" and then "Foo.apk".
                        AppName = appItem.Substring(0, appItem.LastIndexOf("/")) + ".apk";
                    }
                    else
                    {
                        AppName = appItem;
                    }
                    // Invoke waits at Render priority until the item is added, so items are added
                    // one by one and the list repaints as they arrive.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Content holds only the name, and Tag holds the full device path,
                        // "/system/app/Foo.apk".
                        lstDeviceApps.Items.Add(new ListBoxItem() { Tag = "/system/app/" + AppName, Content = AppName });
                    }), System.Windows.Threading.DispatcherPriority.Render);
                }
            }
            if (AppSettings.Default.EnableAnimation)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["loadItemsStoryDone"]);
                }));
            }
        }
        /// <summary>
        /// Collects four sources up front, then lists them in order: /data/app, /data/app-private,
        /// APKs found under /mnt/asec/, and /preload/symlink/system. Each source gets its own
        /// Constants prefix in Tag. Unlike loadSystemApps, the label counts only the items actually
        /// added.
        /// </summary>
        private void loadUserApps(object obj)
        {
            if (AppSettings.Default.EnableAnimation)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["loadItemsStory"]);
                }));
            }
            List<string> lstUsrDirs = adb.getDirectoryMap("/data/app");
            List<string> lstPrivDirs = adb.getDirectoryMap("/data/app-private");
            // A recursive search for "*.apk", so entries are full device paths, not bare names as
            // from getDirectoryMap.
            List<string> AppsOnSDCard = adb.Search("/mnt/asec/", "*.apk");
            List<string> AppsInSystem = adb.getDirectoryMap("/preload/symlink/system");
            string AppName = "";
            // Raised once per added item across all four loops, and written to the label after the
            // last one.
            int itemsCount = 0;
            foreach (var appItem in lstUsrDirs)
            {
                if (appItem.EndsWith(".apk") || appItem.EndsWith("/"))
                {
                    if (appItem.EndsWith("/"))
                    {
                        // Same folder-to-APK rule as for /system/app: "Foo/" becomes "Foo.apk".
                        AppName = appItem.Substring(0, appItem.LastIndexOf("/")) + ".apk";
                    }
                    else
                    {
                        AppName = appItem;
                    }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Tag prefix comes from Constants.UserAppsLocation, not from the literal
                        // path that was listed.
                        lstDeviceApps.Items.Add(new ListBoxItem() { Tag = Core.Classes.Tags_and_Vars.Constants.UserAppsLocation + AppName, Content = AppName });
                    }), System.Windows.Threading.DispatcherPriority.Render);
                    itemsCount += 1;
                }
            }
            foreach (var appItem in lstPrivDirs)
            {
                if (appItem.EndsWith(".apk") || appItem.EndsWith("/"))
                {
                    if (appItem.EndsWith("/"))
                    {
                        AppName = appItem.Substring(0, appItem.LastIndexOf("/")) + ".apk";
                    }
                    else
                    {
                        AppName = appItem;
                    }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Items from /data/app-private get the Constants.UserAppsLocationPriv
                        // prefix, so later handlers can tell them apart by Tag.
                        lstDeviceApps.Items.Add(new ListBoxItem() { Tag = Constants.UserAppsLocationPriv + AppName, Content = AppName });
                    }), System.Windows.Threading.DispatcherPriority.Render);
                    itemsCount += 1;
                }
            }
            foreach (var appItem in AppsOnSDCard)
            {
                if (appItem.EndsWith(".apk") || appItem.EndsWith("/"))
                {
                    // This cuts the text after the last "/" and then removes the mount prefix to
                    // get the folder name. Search gives full paths, so a found file is named by
                    // its path below /mnt/asec/ (e.g. "com.foo-1/pkg.apk"), which the Tag prefixes.
                    AppName = appItem.Substring(0, appItem.LastIndexOf("/"));
                    AppName = AppName.Replace("/mnt/asec/", "");
                    if (AppName.EndsWith("/"))
                    {
                        AppName = AppName.Substring(0, AppName.LastIndexOf("/")) + ".apk";
                    }
                    else
                    {
                        // An entry that itself ends in "/", such as "/mnt/asec/com.foo-1/", also
                        // lands here: the cut gives "com.foo-1", which has no trailing "/", so
                        // AppName becomes "com.foo-1/".
                        AppName = appItem.Replace("/mnt/asec/", "");
                    }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // White text marks SD-card apps; Tag is Constants.AppOnSDCard plus the
                        // path below /mnt/asec/.
                        lstDeviceApps.Items.Add(new ListBoxItem() { Tag = Constants.AppOnSDCard + AppName, Content = AppName, Foreground = System.Windows.Media.Brushes.White });
                    }), System.Windows.Threading.DispatcherPriority.Render);
                    itemsCount += 1;
                }
            }
            if (AppsInSystem.Count > 0)
            {
                foreach (var appItem in AppsInSystem)
                {
                    if (appItem.EndsWith(".apk") || appItem.EndsWith("/"))
                    {
                        // getDirectoryMap gives bare names, folders ending in "/", as for
                        // /system/app: "Foo/" turns into "Foo.apk" and "Foo.apk" stays.
                        AppName = appItem.Replace("/preload/symlink/system/", "");
                        if (AppName.EndsWith("/"))
                        {
                            AppName = AppName.Substring(0, AppName.LastIndexOf("/")) + ".apk";
                        }
                        else
                        {
                            // A bare "Foo.apk" is unchanged by the Replace, so appItem is used as
                            // is.
                            AppName = appItem;
                        }
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Although listed with the user apps, these items get the
                            // Constants.SystemAppsLocation prefix and lime text.
                            lstDeviceApps.Items.Add(new ListBoxItem() { Tag = Constants.SystemAppsLocation + AppName, Content = AppName, Foreground = System.Windows.Media.Brushes.Lime });
                        }), System.Windows.Threading.DispatcherPriority.Render);
                        itemsCount += 1;
                    }
                }
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                blkItemsCount.Text = string.Join(" ", new string[] { GlobalVariables.GetUIString("Label_ItemsCount"), itemsCount.ToString() });
            }));
            if (AppSettings.Default.EnableAnimation)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["loadItemsStoryDone"]);
                }));
            }
        }

        /// <summary>
        /// Index -1 clears the whole selection of lstBuilds.
        /// </summary>
        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            lstBuilds.SelectedIndex = -1;
        }

        /// <summary>
        /// Selects every build entry so that button1 appends all of them.
        /// </summary>
        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            lstBuilds.SelectAll();
        }

        /// <summary>
        /// Appends the Tag of each selected lstBuilds item as its own line. The leading newline
        /// keeps the first one from joining the last line already in the editor.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            txtBuildProp.Text = txtBuildProp.Text + "\n";
            foreach (ListBoxItem item in lstBuilds.SelectedItems)
            {
                txtBuildProp.Text += item.Tag.ToString() + "\n";
            }
        }

        private void btnLoadBuildProp_Click(object sender, RoutedEventArgs e)
        {
            // The settings call runs here, on the UI thread, and its bool result travels as the
            // work item's state to ReadBuildProp, which hands it back to Utils.UndoSettings.
            ThreadPool.QueueUserWorkItem(ReadBuildProp, Utils.PreventPullDirFromOpenining());
        }

        /// <summary>
        /// Runs on the thread pool: pulls /system/build.prop, reads it, and puts the text into the
        /// editor through the Dispatcher.
        /// </summary>
        private void ReadBuildProp(object obj)
        {
            try
            {
                // Kept in the field so the catch block can pass the same value to UndoSettings;
                // obj must be a boxed bool or the cast throws.
                changeSettingsBack = (bool)obj;
                // The read path must match the local name given to pullFiles, which lands in
                // GlobalVariables.Folder_Temp.
                string FilePath = Path.Combine(GlobalVariables.Folder_Temp, "buildprop.temp");
                adb.pullFiles("/system/build.prop", "buildprop.temp", true);
                string temp;
                using (StreamReader reader = new StreamReader(FilePath))
                {
                    temp = reader.ReadToEnd();
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtBuildProp.Text = temp;
                }));
                // UndoSettings runs on both the success and the error path, so the setting changed
                // before the pull is always handed back.
                Utils.UndoSettings(changeSettingsBack);
            }
            catch (Exception g)
            {
                MessageBox.Show(g.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(g);
                Utils.UndoSettings(changeSettingsBack);
            }
        }

        /// <summary>
        /// Saves the editor text over /system/build.prop. The order is: write the local file,
        /// remount read-write, push, store mode 644, set permissions, remount read-only. A throw at
        /// any step jumps to the catch, and the later steps do not run.
        /// </summary>
        private void btnSaveBuildProp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileToPush = Path.Combine(AppSettings.Default.PullDirectory, "build.prop.temp");
                // append false overwrites any earlier build.prop.temp in the pull folder.
                using (StreamWriter writer = new StreamWriter(fileToPush, false))
                {
                    writer.Write(txtBuildProp.Text);
                }
                adb.RemountSystemRW();
                adb.pushFiles(fileToPush, "/system/build.prop");
                // The mode is stored and saved before setPermissions, which receives no mode
                // argument.
                AppSettings.Default.Permissions = "644";
                AppSettings.Default.Save();
                adb.setPermissions(adb.AndroidDevice(), "/system/build.prop");
                adb.RemountSystemRO();
                MessageBox.Show(GlobalVariables.GetUIString("Header_BuildPropSaved"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception g)
            {
                MessageBox.Show(g.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(g);
            }
        }

        /// <summary>
        /// Runs on the UI thread. It clears the list, then fills it again from the device folder,
        /// skipping the ".." entry.
        /// </summary>
        private void initDLoad_Click(object sender, RoutedEventArgs e)
        {
            if (lstinitD.Items.Count > 0)
            {
                lstinitD.Items.Clear();
            }
            foreach (var FileName in adb.getDirectoryMap("/system/etc/init.d/"))
            {
                if (FileName != "..")
                {
                    lstinitD.Items.Add(new ListBoxItem() { Tag = "/system/etc/init.d/" + FileName, Content = FileName });
                }
            }
        }

        private void lstinitD_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = lstinitD.SelectedItem as ListBoxItem;
            // Opens a preview only when an item is selected and its Tag is not the string "-1".
            if (item != null && item.Tag.ToString() != "-1")
            {
                previewInitFile();
            }
        }

        /// <summary>
        /// Pulls the selected script into GlobalVariables.Folder_Temp and shows its text. With
        /// nothing selected, item is null and the first member access throws; the catch reports
        /// that error.
        /// </summary>
        private void previewInitFile()
        {
            try
            {
                ListBoxItem item = (ListBoxItem)lstinitD.SelectedItem;
                // Set before the pull, so btnSaveChanges_Click later writes back to this same
                // local file and takes the script name from it.
                currentFilePath = Path.Combine(GlobalVariables.Folder_Temp, item.Content.ToString());
                changeSettingsBack = Utils.PreventPullDirFromOpenining();
                // The local name is the item's Content, which is why the reader opens Folder_Temp
                // plus Content.
                adb.pullFiles(item.Tag.ToString(), item.Content.ToString(), true);
                using (StreamReader reader = new StreamReader(Path.Combine(GlobalVariables.Folder_Temp, item.Content.ToString())))
                {
                    txtInitD.Text = reader.ReadToEnd();
                }
                Utils.UndoSettings(changeSettingsBack);
            }
            catch (Exception w)
            {
                MessageBox.Show(w.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(w);
                Utils.UndoSettings(changeSettingsBack);
            }
        }

        /// <summary>
        /// Same preview as a double click, but without the Tag "-1" check.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            previewInitFile();
        }

        private void btnDeleteFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected, item.Tag throws below and the catch reports it.
                ListBoxItem item = lstinitD.SelectedItem as ListBoxItem;
                adb.RemountSystemRW();
                // The delete, then the read-only remount, run on a thread-pool thread. Meanwhile
                // this method drops the list item.
                ThreadPool.QueueUserWorkItem(o => { StartDeleting(o); adb.RemountSystemRO(); }, item.Tag.ToString());
                // The list item is removed straight away, without waiting for the queued delete to
                // finish.
                lstinitD.Items.Remove(item);
            }
            catch (Exception u)
            {
                MessageBox.Show(u.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(u);
            }
        }

        /// <summary>
        /// Pushes each chosen file into /system/etc/init.d/ with mode 755 and appends it to the
        /// list without reloading from the device.
        /// </summary>
        private void btnAddMoreFiles_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog choseFile = new OpenFileDialog();
            choseFile.CheckFileExists = true;
            choseFile.CheckPathExists = true;
            choseFile.Multiselect = true;
            choseFile.ShowDialog();
            // The dialog result is not checked. A cancel leaves FileNames empty, so the count test
            // below skips the remounts and pushes.
            List<string> fileNames = choseFile.FileNames.ToList();
            if (fileNames.Count > 0)
            {
                FileInfo fi = null;
                string location = "/system/etc/init.d/";
                adb.RemountSystemRW();
                foreach (var FileItem in fileNames)
                {
                    fi = new FileInfo(FileItem);
                    adb.pushFiles(FileItem, location);
                    // Stored and saved on every pass, just before each setPermissions call.
                    AppSettings.Default.Permissions = "755";
                    AppSettings.Default.Save();
                    // The device path is built from the local file name, so the pushed file is
                    // expected to keep that name.
                    adb.setPermissions(adb.AndroidDevice(), location + fi.Name);
                    lstinitD.Items.Add(new ListBoxItem() { Tag = location + fi.Name, Content = fi.Name });
                }
                adb.RemountSystemRO();
            }
        }

        /// <summary>
        /// Writes the edited text to the file pulled by previewInitFile. It then replaces the
        /// device copy of that script, whichever item is selected now, and sets its mode to 777.
        /// </summary>
        private void btnSaveChanges_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Before any preview, currentFilePath is null, the StreamWriter throws, and the
                // catch reports it.
                using (StreamWriter writer = new StreamWriter(currentFilePath, false))
                {
                    writer.Write(txtInitD.Text);
                }
                adb.RemountSystemRW();
                string script = Path.GetFileName(currentFilePath);
                // Unlike the delete buttons, this deletes synchronously, so the old script is gone
                // before the push.
                StartDeleting(string.Join("", new string[] { "/system/etc/init.d/", script }));
                adb.pushFiles(currentFilePath, "/system/etc/init.d/");
                AppSettings.Default.Permissions = "777";
                AppSettings.Default.Save();
                adb.setPermissions(adb.AndroidDevice(), string.Join("", new string[] { "/system/etc/init.d/", script }));
                adb.RemountSystemRO();
                MessageBox.Show(GlobalVariables.GetUIString("Header_Saved"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            catch (Exception t)
            {
                MessageBox.Show(t.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(t);
            }
        }

        /// <summary>
        /// Creates an empty local file named after ribTxtInitFileTitle in PullDirectory\TempFiles,
        /// pushes it to init.d and lists it. Unlike the other init.d pushes, it sets no
        /// permissions.
        /// </summary>
        private void btnCreateInitDFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string UploadFolder = Path.Combine(AppSettings.Default.PullDirectory, "TempFiles");
                if (!Directory.Exists(UploadFolder))
                {
                    Directory.CreateDirectory(UploadFolder);
                }
                // FileMode.Create truncates an existing local file of that name to zero bytes. The
                // empty using block only creates the file and closes it.
                using (FileStream File = new FileStream(Path.Combine(UploadFolder, ribTxtInitFileTitle.Text),
                    FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                }
                adb.RemountSystemRW();
                // Builds the same path as the Path.Combine above, by joining with "\\".
                adb.pushFiles(UploadFolder + "\\" + ribTxtInitFileTitle.Text, "/system/etc/init.d/");
                adb.RemountSystemRO();
                lstinitD.Items.Add(new ListBoxItem() { Tag = "/system/etc/init.d/" + ribTxtInitFileTitle.Text, Content = ribTxtInitFileTitle.Text });
                MessageBox.Show(GlobalVariables.GetUIString("Header_InitDNewFileCreated"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                // The title box is cleared only on success, so after an error the name stays for
                // another try.
                ribTxtInitFileTitle.Text = "";
            }
            catch (Exception f)
            {
                MessageBox.Show(f.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(f);
            }
        }

        private void btnSetChangeLogFile_Click(object sender, RoutedEventArgs e)
        {
            // "-1" in ChangeLogFile marks that no change-log file is set yet.
            if (AppSettings.Default.ChangeLogFile != "-1")
            {
                MessageBoxResult YesNoMessageBox = MessageBox.Show("Change Log file already created and loaded: " +
                    AppSettings.Default.ChangeLogFile + ", Do you want to dispose old file and create new one?", "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);
                switch (YesNoMessageBox)
                {
                    case MessageBoxResult.No: break;
                    case MessageBoxResult.Yes:
                        // The old file is deleted before the save dialog opens, so a cancelled
                        // dialog leaves the setting pointing at a deleted file.
                        File.Delete(AppSettings.Default.ChangeLogFile);
                        CreateNewChangeLogFile();
                        break;
                }
            }
            else
            {
                CreateNewChangeLogFile();
            }
        }

        /// <summary>
        /// Only records the chosen path in AppSettings.Default.ChangeLogFile; no file is created
        /// and Save is not called here.
        /// </summary>
        private static void CreateNewChangeLogFile()
        {
            SaveFileDialog saveNewWpdFile = new SaveFileDialog();
            saveNewWpdFile.Filter = "WordPad File|*.rtf";
            saveNewWpdFile.ShowDialog();
            string NewFile = saveNewWpdFile.FileName;
            // A cancelled dialog gives an empty FileName, so the setting keeps its old value.
            if (NewFile.Trim().Length > 0)
            {
                AppSettings.Default.ChangeLogFile = NewFile;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // When App opened this window, MainWindow is not an InitializationWindow. The cast
                // or the member access then throws, and the empty catch lets the window close
                // anyway.
                InitializationWindow initWind = (InitializationWindow)Application.Current.MainWindow;
                initWind.WindowState = WindowState.Normal;
                initWind.btnStartDroidManager.IsEnabled = true;
            }
            catch (Exception)
            {
            }
        }

        private void btnChangeBootAnimation_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = "Zip Files|*.zip";
            openDialog.ShowDialog();
            // A cancel gives an empty FileNames, and the method returns with nothing changed;
            // otherwise only the first file is used.
            List<string> files = openDialog.FileNames.ToList();
            if (files.Count == 0)
            {
                return;
            }
            txtBootAnimationDir.Text = files[0];
            // The next Play loads the new archive instead of resuming a paused one.
            isBootAnimPaused = false;
            blkBootAnimationStatus.Text = GlobalVariables.GetUIString("Content_ChangingBootAnimation");
            // Turns on both the change and the play buttons once a zip is chosen.
            btnChangeBootanim.IsEnabled = btnPlayBootanimation.IsEnabled = true;
        }

        private void btnLoadAlarms_Click(object sender, RoutedEventArgs e)
        {
            // LoadRingTones only appends, so each loader clears its list first to avoid duplicate
            // entries.
            if (lstAlarmsList.Items.Count > 0)
            {
                lstAlarmsList.Items.Clear();
            }
            string RingPath = "/system/media/audio/alarms/";
            LoadRingTones(RingPath, lstAlarmsList);
        }

        /// <summary>
        /// Shared by the four sound lists: each directory entry becomes an item whose Tag is the
        /// folder plus the name. Unlike the init.d loader, no entry is filtered out, and items
        /// added before an error stay in the list.
        /// </summary>
        private void LoadRingTones(string RingPath, ListBox lstRingType)
        {
            try
            {
                foreach (var RingTone in adb.getDirectoryMap(RingPath))
                {
                    lstRingType.Items.Add(new ListBoxItem() { Tag = RingPath + RingTone, Content = RingTone });
                }
            }
            catch (Exception r)
            {
                MessageBox.Show(r.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(r);
            }
        }

        private void btnViewAlarm_Click(object sender, RoutedEventArgs e)
        {
            PlayAlarm(lstAlarmsList);
        }

        /// <summary>
        /// Used by all four sound lists. It pulls the selected file into
        /// GlobalVariables.Folder_Temp and opens it with Process.Start, so Windows plays it with
        /// whatever program is tied to its extension. A null selection throws, and the catch
        /// reports it.
        /// </summary>
        private void PlayAlarm(ListBox lstRingType)
        {
            try
            {
                ListBoxItem item = lstRingType.SelectedItem as ListBoxItem;
                string PullUpFile = Path.Combine(GlobalVariables.Folder_Temp, item.Content.ToString());
                adb.pullFiles(item.Tag.ToString(), item.Content.ToString(), true);
                Process.Start(PullUpFile);
            }
            catch (Exception r)
            {
                MessageBox.Show(r.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(r);
            }
        }

        private void lstAlarmsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlayAlarm(lstAlarmsList);
        }

        private void btnDeleteAlarm_Click(object sender, RoutedEventArgs e)
        {
            DeleteRingTone(lstAlarmsList);
        }

        /// <summary>
        /// Shared by all sound lists. The device delete, then the read-only remount, are queued on
        /// the thread pool, and the list item is removed straight away.
        /// </summary>
        private void DeleteRingTone(ListBox lstRingType)
        {
            try
            {
                // With nothing selected, item is null and the catch reports the error.
                ListBoxItem item = lstRingType.SelectedItem as ListBoxItem;
                adb.RemountSystemRW();
                ThreadPool.QueueUserWorkItem(o => { StartDeleting(o); adb.RemountSystemRO(); }, item.Tag.ToString());
                lstRingType.Items.Remove(item);
            }
            catch (Exception r)
            {
                MessageBox.Show(r.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                monitor.TrackException(r);
            }
        }

        /// <summary>
        /// Clears the list, pushes whatever the user picks, then reloads from the device. Even a
        /// cancelled dialog ends with a fresh listing.
        /// </summary>
        private void btnAddAlarms_Click(object sender, RoutedEventArgs e)
        {
            if (lstAlarmsList.Items.Count > 0)
            {
                lstAlarmsList.Items.Clear();
            }
            AddRingTones(lstAlarmsList, "/system/media/audio/alarms/");
            LoadRingTones("/system/media/audio/alarms/", lstAlarmsList);
        }

        /// <summary>
        /// Pushes the picked .ogg file into ToDir with mode 644. The read-write and read-only
        /// remounts also run when the dialog is cancelled and FileNames is empty.
        /// </summary>
        private void AddRingTones(ListBox lstRingType, string ToDir)
        {
            OpenFileDialog choseFile = new OpenFileDialog();
            choseFile.Filter = "Ringtone File|*.ogg";
            choseFile.ShowDialog();
            // Multiselect is left off, so this holds at most one file.
            List<string> fileNames = choseFile.FileNames.ToList();
            FileInfo fi = null;
            adb.RemountSystemRW();
            foreach (var FileItem in fileNames)
            {
                fi = new FileInfo(FileItem);
                adb.pushFiles(FileItem, ToDir);
                AppSettings.Default.Permissions = "644";
                AppSettings.Default.Save();
                adb.setPermissions(adb.AndroidDevice(), ToDir + fi.Name);
            }
            adb.RemountSystemRO();
        }

        /// <summary>
        /// The notification, UI-sound and ringtone handlers below repeat the alarm pattern, each
        /// with its own list and /system/media/audio subfolder.
        /// </summary>
        private void btnLoadNotifications_Click(object sender, RoutedEventArgs e)
        {
            if (lstNotifiacationsList.Items.Count > 0)
            {
                lstNotifiacationsList.Items.Clear();
            }
            string RingPath = "/system/media/audio/notifications/";
            LoadRingTones(RingPath, lstNotifiacationsList);
        }

        private void btnViewNotification_Click(object sender, RoutedEventArgs e)
        {
            PlayAlarm(lstNotifiacationsList);
        }

        private void btnDeleteNotification_Click(object sender, RoutedEventArgs e)
        {
            DeleteRingTone(lstNotifiacationsList);
        }

        /// <summary>
        /// Same add, then reload, sequence as for alarms, aimed at the notifications folder.
        /// </summary>
        private void btnAddNotification_Click(object sender, RoutedEventArgs e)
        {
            if (lstNotifiacationsList.Items.Count > 0)
            {
                lstNotifiacationsList.Items.Clear();
            }
            AddRingTones(lstNotifiacationsList, "/system/media/audio/notifications/");
            LoadRingTones("/system/media/audio/notifications/", lstNotifiacationsList);
        }

        private void lstNotifiacationsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlayAlarm(lstNotifiacationsList);
        }

        /// <summary>
        /// Same add, then reload, sequence, aimed at /system/media/audio/ui/.
        /// </summary>
        private void btnAddUISound_Click(object sender, RoutedEventArgs e)
        {
            if (lstUISoundsList.Items.Count > 0)
            {
                lstUISoundsList.Items.Clear();
            }
            AddRingTones(lstUISoundsList, "/system/media/audio/ui/");
            LoadRingTones("/system/media/audio/ui/", lstUISoundsList);
        }

        private void btnViewUiSound_Click(object sender, RoutedEventArgs e)
        {
            PlayAlarm(lstUISoundsList);
        }

        private void btnDeleteUISound_Click(object sender, RoutedEventArgs e)
        {
            DeleteRingTone(lstUISoundsList);
        }

        private void btnLoadUISounds_Click(object sender, RoutedEventArgs e)
        {
            if (lstUISoundsList.Items.Count > 0)
            {
                lstUISoundsList.Items.Clear();
            }
            string RingPath = "/system/media/audio/ui/";
            LoadRingTones(RingPath, lstUISoundsList);
        }

        private void lstUISoundsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlayAlarm(lstUISoundsList);
        }

        /// <summary>
        /// Same add, then reload, sequence, aimed at /system/media/audio/ringtones/.
        /// </summary>
        private void btnAddRingTones_Click(object sender, RoutedEventArgs e)
        {
            if (lstRingTonesList.Items.Count > 0)
            {
                lstRingTonesList.Items.Clear();
            }
            AddRingTones(lstRingTonesList, "/system/media/audio/ringtones/");
            LoadRingTones("/system/media/audio/ringtones/", lstRingTonesList);
        }

        private void btnViewRingTones_Click(object sender, RoutedEventArgs e)
        {
            PlayAlarm(lstRingTonesList);
        }

        private void btnDeleteRingTone_Click(object sender, RoutedEventArgs e)
        {
            DeleteRingTone(lstRingTonesList);
        }

        private void btnLoadRingTones_Click(object sender, RoutedEventArgs e)
        {
            if (lstRingTonesList.Items.Count > 0)
            {
                lstRingTonesList.Items.Clear();
            }
            string RingPath = "/system/media/audio/ringtones/";
            LoadRingTones(RingPath, lstRingTonesList);
        }

        private void lstRingTonesList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlayAlarm(lstRingTonesList);
        }

        /// <summary>
        /// Takes the adb link and the monitor from the main InitializationWindow, or from App when
        /// there is none. Any failure here shuts down the application.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opened by App itself (-o or a second instance) there is no InitializationWindow,
                // and App hands on its own adb link and monitor.
                InitializationWindow initWind = Application.Current.MainWindow as InitializationWindow;
                adb = initWind != null ? initWind.adb : ((App)Application.Current).adb;
                monitor = initWind != null ? initWind.monitor : ((App)Application.Current).monitor;
                // Tracked under the FilesBrowser tag.
                monitor.TrackFeature(Core.Classes.Tags_and_Vars.Monitoring_Tags.FilesBrowser);
                contCreateShortcut.IsEnabled = false;
                // While the window is open the battery fields are read again every
                // BatteryStatesRefreshTime minutes (Settings saves any number, so at least 1); a failed
                // read is tracked and the next tick tries again.
                var batteryTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMinutes(Math.Max(1, AppSettings.Default.BatteryStatesRefreshTime)) };
                // Each tick starts a new thread, so the battery read keeps the UI thread free. The
                // exception is caught inside that thread, because an exception left unhandled on a
                // plain thread would end the process.
                batteryTimer.Tick += (s, a) => new Thread(() => { try { getBatteryInfo(); } catch (Exception ex) { monitor.TrackException(ex); } }).Start();
                batteryTimer.Start();
                // A started DispatcherTimer keeps ticking after the window closes, so it is
                // stopped when the window closes.
                Closed += (s, a) => batteryTimer.Stop();
                // Parallel.Invoke blocks the UI thread until all three actions finish, and the
                // calling thread can run one of them itself. That is why their UI work is queued
                // with BeginInvoke.
                Action[] tasks = new Action[3]{
                    ()=>{loadDeviceData();},
                    ()=>{
                        try
                        {
                            GlobalVariables.CreateDefaultDirs();
                            // A dialog queued here opens only after Window_Loaded returns, so the
                            // backup-folder and pull-folder prompts can appear one after the
                            // other.
                            if (!GlobalVariables.CheckBackupDir())
                            {
                                this.Dispatcher.BeginInvoke(new Action(()=>{
                                    MessageBox.Show(GlobalVariables.GetUIString("Header_ChooseDefaultAppBackupFolder"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                                    SettingsWindow sWind = new SettingsWindow(new Addressing());
                                    sWind.ShowDialog();
                                   }));
                            }
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            monitor.TrackException(ex);
                        }
                        catch (Exception rx)
                        {
                            monitor.TrackException(rx);
                        }
                    },
                    ()=>{
                        this.Dispatcher.BeginInvoke(new Action(()=>{
                            // "-1" marks a pull directory that has not been chosen yet, the same
                            // marker ChangeLogFile uses.
                            if(AppSettings.Default.PullDirectory.Equals("-1"))
                            {
                               MessageBox.Show(GlobalVariables.GetUIString("Header_ChooseDroidManagerFolder"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                               SettingsWindow sWindow = new SettingsWindow(new Addressing());
                               sWindow.ShowDialog();
                            }
                    }));
                }};
                // An exception from loadDeviceData comes back wrapped in an AggregateException
                // after all the actions finish, and the outer catch then shuts the application
                // down.
                Parallel.Invoke(tasks);
            }
            catch (Exception r)
            {
                // monitor is still null if the failure came before it was assigned, so a new
                // UsageMonitor is made only to record this error.
                if(monitor==null){monitor = new UsageMonitor();}
                monitor.TrackException(r);
                monitor.StopMonitor();
                MessageBox.Show("Application Failed to start\nPlease contact support for more details: support@helpdesk.example", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Expects at least four entries, in this order: device name, Android version,
        /// manufacturer, build ID. The serial number comes from adb.a_Device instead. The list is
        /// read later, when the dispatcher runs the queued action, and fewer than four entries
        /// throw there, outside any catch in this method.
        /// </summary>
        private void getDeviceInformation(List<string> DeviceInformation)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                blkDeviceName.Text = DeviceInformation[0];
                blkSerialNumber.Text = adb.a_Device.SerialNumber;
                blkAndroidVersion.Text = DeviceInformation[1];
                blkManufacturer.Text = DeviceInformation[2];
                blkBUILDID.Text = DeviceInformation[3];
            }));

        }

        /// <summary>
        /// Fetches the partitions on the calling thread and binds them through the list's own
        /// dispatcher. Errors are only tracked, with no message shown.
        /// </summary>
        private void LoadDevicePartitions()
        {
            try
            {
                ListofPartitoins partitionInformation = adb.getAvailablePartitions();
                lstViewPartitionList.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lstViewPartitionList.DataContext = partitionInformation.PartitionList;
                }));
            }
            catch (Exception f)
            {
                monitor.TrackException(f);
            }
        }

    }
}
