/*
 * Handles the ribbon and tab actions of the ROM management window: installing and listing kernel
 * modules, searching files, creating, listing and deleting nandroid backups, choosing recovery
 * options, view toggles, device info and replacing the boot animation. Slow device calls run on
 * pool threads or new threads, and their results go back to the UI through Dispatcher.BeginInvoke.
 * Overlays are coordinated through the shared AppSettings.Default.isInitDone flag. A caller clears
 * it, then a worker starts the ShowMessage storyboard, puts content into grdMessages and polls the
 * flag every 500 ms. The HideMessage storyboard runs once the flag is true again. Several view
 * toggles share isStartUp, so the first change event after load only clears that flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Diagnostics;
using DroidManager.Templates;
using DroidManager.Custom_Controls;
using DroidManager.Core.Classes.Base;
using DroidManager.Core;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for DeviceRomManagement.xaml
    /// </summary>
    public partial class DeviceRomManagement : Window
    {
        //Social Network

        private void ribBtnFacebook_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a web address hands it to the shell, which opens it in the
            // default browser.
            Process.Start("https://social.example/pages/product-page");
        }

        private void ribBtnGooglePlus_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://plus.example/product-page/");
        }

        //end

        //kernel Modules

        private void ribBtnModuleFromDevice_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItems decides this check because several entries may be chosen. With none
            // selected, the user is only told to pick a module.
            if (this.treeDirectoryMap.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Error_KernelModule"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                ListBoxItem itm = (ListBoxItem)this.treeDirectoryMap.SelectedItem;
                if (itm.Tag.ToString().EndsWith(".ko"))
                {
                    // Only the first selected item has to end in ".ko" for this branch; any other
                    // selected entries are collected and reported as skipped rather than
                    // installed. isInitDone is cleared before the overlay is queued, so a worker
                    // that starts late still sees it set when the installs are done.
                    AppSettings.Default.isInitDone = false;
                    AppSettings.Default.Save();
                    // ShowCustomMessage gets the message text as its state object and shows it
                    // through _ShowCustomMessage on the UI thread.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ShowCustomMessage), GlobalVariables.GetUIString("Content_InstallingModule"));
                    List<string> files = new List<string>();
                    foreach (ListBoxItem itm2 in this.treeDirectoryMap.SelectedItems)
                    {
                        if (itm2.Tag.ToString().EndsWith(".ko"))
                        {
                            // Each .ko entry is installed from the folder shown in
                            // blkCurrentAddress. The final argument is 1 here and 0 for modules
                            // picked from the local disk.
                            adb.InstallKernelModule(itm2.Tag.ToString(), this.blkCurrentAddress.Text,1);
                        }
                        else
                        {
                            // Entries without the .ko suffix are not installed. FinalString builds
                            // the text listed for them from the current address and the entry's
                            // Tag.
                            files.Add(adb.FinalString(new string[] { this.blkCurrentAddress.Text, itm2.Tag.ToString() }));
                        }
                    }
                    // Setting isInitDone releases the wait loop in ShowCustomMessage, which was
                    // queued above. Because installs run synchronously on the UI thread, the
                    // overlay is only dismissed after every module has been handled. It is set
                    // before the list of skipped entries is queued, whose worker clears it again
                    // until that list is closed.
                    AppSettings.Default.isInitDone = true;
                    AppSettings.Default.Save();
                    if (files.Count > 0)
                    {

                        // ShowListofItems expects a two-element list: index 0 is the header text
                        // and index 1 is the List<string> of lines to show.
                        List<object> obj = new List<object>(2);
                        obj.Add(GlobalVariables.GetUIString("Error_SkippingFollowing"));
                        obj.Add(files);
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ShowListofItems), obj);
                    }


                }
                else
                {
                    // Reached when the first selected entry lacks the .ko suffix; nothing is
                    // installed then.
                    System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Error_SelectValidModule"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        private void ribBtnModuleFromLocal_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "*.ko Files |*.ko";
            dlg.ShowDialog();
            // Multiselect keeps its default, so FileNames holds at most one path, and none when
            // the dialog is cancelled. The count check below relies on that instead of
            // ShowDialog's result.
            List<string> moduleLists = dlg.FileNames.ToList<string>();
            if (moduleLists.Count > 0)
            {
                // Same overlay handshake as the device install. The flag is cleared before the
                // worker starts polling so its wait does not end at once, and it is set after the
                // last module.
                AppSettings.Default.isInitDone = false;
                AppSettings.Default.Save();
                ThreadPool.QueueUserWorkItem(new WaitCallback(ShowCustomMessage), GlobalVariables.GetUIString("Content_InstallingModule"));
                foreach (string io in moduleLists)
                {
                    FileInfo fi = new FileInfo(io);
                    // The module is passed as file name and folder separately. For example,
                    // C:\mods\wifi.ko gives wifi.ko and C:\mods, with 0 as the final argument.
                    adb.InstallKernelModule(fi.Name, fi.DirectoryName,0);
                }
                AppSettings.Default.isInitDone = true;
                AppSettings.Default.Save();

            }
        }

        private void ribBtnViewRunningModules_Click(object sender, RoutedEventArgs e)
        {
            // The running-module lines are gathered on the UI thread before the list overlay is
            // queued.
            List<string> tmpString = adb.getRunningModules();
            List<object> obj = new List<object>(2);
            obj.Add(GlobalVariables.GetUIString("Header_ModulesRunning"));
            obj.Add(tmpString);
            ThreadPool.QueueUserWorkItem(new WaitCallback(ShowListofItems), obj);
        }

        private void ShowListofItems(object obj)
        {
            // Unlike ShowCustomMessage, this worker clears isInitDone itself. Any true value set
            // by a caller before queuing is overwritten, so the overlay stays up until the flag is
            // set true again after the list is shown.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Both BeginInvoke calls use the same priority, so the Dispatcher runs them in
                // order: the ShowMessage storyboard starts before the list control is placed.
                this.BeginStoryboard((Storyboard)(this.Resources["ShowMessage"]));
            }));
            List<object> lstObjects = (List<object>)obj;
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The as-cast leaves the item list null if index 1 of the state is not a
                // List<string>.
                _ShowListofItems(lstObjects[0].ToString(), lstObjects[1] as List<string>);
            }));

            // Polls every 500 ms on the pool thread, so the hide animation follows the flag change
            // by up to half a second.
            while (!AppSettings.Default.isInitDone)
            {
                Thread.Sleep(500);
            }

            // Only the HideMessage storyboard runs here. The list control stays inside grdMessages
            // until the next overlay replaces it.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.BeginStoryboard((Storyboard)(this.Resources["HideMessage"]));
            }));

        }

        private void _ShowListofItems(string Message, List<string> ItemsToShow)
        {
            // Only the first child is removed before adding, so grdMessages holds a single overlay
            // control as long as these helpers are the only ones filling it.
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }
            grdMessages.Children.Add(new ShowLists(Message, ItemsToShow) { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center });
        }

        /// <summary>
        /// Runs on a pool thread as a WaitCallback. The state object is shown by its ToString form,
        /// so any object passed is accepted.
        /// </summary>
        public void ShowCustomMessage(object obj)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.BeginStoryboard((Storyboard)(this.Resources["ShowMessage"]));
            }));
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                _ShowCustomMessage(obj.ToString());
            }));

            // Blocks this pool thread until isInitDone becomes true again; the caller clears it
            // before queuing this method and sets it once its work is done, so the overlay may be
            // hidden again almost at once, as soon as the poll next wakes.
            while (!AppSettings.Default.isInitDone)
            {
                Thread.Sleep(500);
            }

            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.BeginStoryboard((Storyboard)(this.Resources["HideMessage"]));
            }));
        }

        public void _ShowCustomMessage(string Message)
        {
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }
            // The message control is centred inside the grid that the ShowMessage and HideMessage
            // storyboards reveal and hide.
            grdMessages.Children.Add(new MessageBoxCustTemplate(Message) { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center });
        }

        //end



        private void ribBtnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The address is read here on the UI thread and passed as state, because a WPF control
            // may only be read from the thread that owns it.
            ThreadPool.QueueUserWorkItem(new WaitCallback(SearchForFiles), blkCurrentAddress.Text);
        }

        private void SearchForFiles(object obj)
        {
            // The flag is cleared before the Search control is added. The overlay stays until
            // isInitDone is set true again, after which the optional jump to a parent folder runs.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.BeginStoryboard((Storyboard)(this.Resources["ShowMessage"]));
            }));
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The Search control gets the shared adb instance and the address the search
                // starts from.
                AddSearchControl(obj.ToString());
            }));
            while (!AppSettings.Default.isInitDone)
            {
                Thread.Sleep(500);
            }
            // ShowParentDir is read only after the wait, so a value set while the search overlay
            // was open decides whether the view moves to AppSettings.Default.ParentDir.
            if (AppSettings.Default.ShowParentDir)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ShowParentDir();
                }));
            }
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.BeginStoryboard((Storyboard)(this.Resources["HideMessage"]));
            }));
        }

        private void ShowParentDir()
        {
            // The current address is added to ParentDirs before it is replaced, so the folder
            // being left stays in that list.
            ParentDirs.Add(this.blkCurrentAddress.Text);
            this.blkCurrentAddress.Text = AppSettings.Default.ParentDir;
            this.startNavigation(this.treeDirectoryMap, "", this.blkCurrentAddress.Text);
            // The flag is reset in memory without Save, so the stored value changes only at the
            // next Save call.
            AppSettings.Default.ShowParentDir = false;

        }

        private void AddSearchControl(string Address)
        {
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            grdMessages.Children.Add(new Search(adb, Address) { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center });
        }

        private void ribBtnRecoveryLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The current address is kept in ParentDirs first, then the address bar and the
                // tree both switch to the recovery folder. Any failure is passed to
                // monitor.TrackException instead of being shown.
                this.ParentDirs.Add(this.blkCurrentAddress.Text);
                this.blkCurrentAddress.Text = "/cache/recovery/";
                this.startNavigation(this.treeDirectoryMap, "", "/cache/recovery/");
            }
            catch (Exception E)
            {
                monitor.TrackException(E);
            }

        }

        private void chkEnableCWM_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The CWM and TWRP options are exclusive. Checking one enables its option grid,
                // disables the other's and unchecks the other box.
                grdCWM.IsEnabled = true;
                grdTWRP.IsEnabled = false;
                chkEnableTWRP.IsChecked = false;
            }
            catch (Exception)
            {
            }
        }

        private void chkEnableTWRP_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                grdTWRP.IsEnabled = true;
                grdCWM.IsEnabled = false;
                chkEnableCWM.IsChecked = false;
            }
            catch (Exception)
            {
            }
        }

        private void chkEnableCWM_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unchecking one recovery box checks the other, whose Checked handler then
                // disables this box's grid, so one of the two stays selected.
                chkEnableTWRP.IsChecked = true;
            }
            catch (Exception)
            {
            }
        }

        private void chkEnableTWRP_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                chkEnableCWM.IsChecked = true;
            }
            catch (Exception)
            {
            }
        }

        private void btnCleanTempFiles_Click(object sender, RoutedEventArgs e)
        {
            // The onandroid -gc call runs through su inside a CustomCommands window rather than on
            // this thread.
            CustomCommands c = new CustomCommands("shell su -c \"onandroid -gc\"", 1);
            c.Show();
        }

        private void btnLoadAvailableBackups_Click(object sender, RoutedEventArgs e)
        {
            LoadAvailableBackups();
        }

        private void LoadAvailableBackups()
        {

            // A fresh list is built on each call and replaces the DataContext of
            // lstAvailableBackups, so reloads after a delete show the device's current set.
            ListofNandroids nandroid = new ListofNandroids();

            // Each backup line has the form path:name and is split at its last colon. For example,
            // /sdcard/cwm/backup:nightly gives BackupPath /sdcard/cwm/backup and BackupName
            // nightly. Each line must contain a colon.
            List<string> Cwm = adb.getAvailableCWMBackups();
            foreach (string f in Cwm)
            {

                nandroid.Add(new Available_Nandroids() { BackupName = f.Substring(f.LastIndexOf(":") + 1), TWRPSupprt = false, CWMSupport = true, BackupPath = f.Substring(0, f.LastIndexOf(":")) });
            }

            List<string> TWRP = adb.getAvailableTWRPBackups();
            foreach (string backup in TWRP)
            {
                // TWRP entries are flagged apart from CWM ones because deletion joins path and
                // name differently for each.
                nandroid.Add(new Available_Nandroids() { BackupName = backup.Substring(backup.LastIndexOf(":") + 1), TWRPSupprt = true, CWMSupport = false, BackupPath = backup.Substring(0, backup.LastIndexOf(":")) });
            }
            if (nandroid.Count.Equals(0))
            {
                // With no backups, a single placeholder row is shown. Its BackupPath of -1 marks
                // it so deletion skips it.
                nandroid.Add(new Available_Nandroids() { BackupName = GlobalVariables.GetUIString("Header_NoBackupsFound"), TWRPSupprt = false, CWMSupport = false, BackupPath = "-1" });
            }
            lstAvailableBackups.DataContext = nandroid;
        }

        private void btnCreateNANDBackup_Click(object sender, RoutedEventArgs e)
        {
            // i counts install attempts: the loop below asks at most once, then re-checks the
            // device once.
            int i = 0;

            string BusyBoxVer = "";
            try
            {
                // Reading the version can throw. BusyBoxVer then stays empty, which the version
                // check below treats as too old.
                BusyBoxVer = this.adb.a_Device.BusyBox.Version;
            }
            catch (Exception)
            {
            }

            // After a Yes, the loop condition asks the device again. If onandroid is present now
            // the loop ends; otherwise i is 1 and the next pass breaks out.
            while (!adb.isOnAndroidInstalled())
            {


                if (i > 0)
                {
                    break;
                }

                MessageBoxResult result = System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Error_OnAndroidNotInstalled"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        // The helper tools are installed along with onandroid, each only when its
                        // own check reports it missing.
                        adb.InstallonAndroid();
                        if (!adb.isMkyaffs2ImgInstalled())
                        {
                            adb.InstallMkYaffs2Img();
                        }

                        if (!adb.isDedupeInstalled())
                        {
                            adb.InstallDedupe();
                        }
                        i++;
                        break;
                    case MessageBoxResult.No:
                        System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Content_NandroidCancneled"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    default:
                        return;
                }
            }

            // The single & evaluates both sides, so the device is queried again even when no
            // install was tried. The prompt appears only if an install was tried and onandroid is
            // still absent.
            if ((i > 0) & (!adb.isOnAndroidInstalled()))
            {
                // A Yes copies the help page address to the clipboard and opens it. Every answer
                // ends this backup attempt.
                MessageBoxResult resultX = System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Error_AdbdRequired"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                switch (resultX)
                {
                    case MessageBoxResult.Yes:

                        try
                        {
                            Clipboard.SetText("http://forum.xda-developers.com/showthread.php?t=1687590");
                            Process.Start("http://forum.xda-developers.com/showthread.php?t=1687590");
                        }
                        catch (Exception E)
                        {
                            monitor.TrackException(E);
                            System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Error_FailedToOpenwebsite"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        return;
                    default:
                        return;

                }
            }

            // BusyBox 1.20 or later is needed (its major.minor compared as a version); when the
            // check fails BusyBox is installed, but the backup is not started in the same click.
            if (!Version.TryParse(Regex.Match(BusyBoxVer, @"^\d+\.\d+").Value, out Version busyBoxVersion) || busyBoxVersion < new Version(1, 20))
            {
                MessageBoxResult BusyBoxResult = System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Error_BusyboxLower"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);
                switch (BusyBoxResult)
                {
                    case MessageBoxResult.Yes:
                        adb.InstallBusyBox();
                        break;
                    default:
                        return;
                }
            }
            else
            {
                // Builds one su command line from the options chosen in the tab. For example, CWM
                // with chkNANDCWM1 and chkNANDTitle1 checked and the alert box unchecked gives
                // shell su -c "onandroid -i -nd -p".
                string cmd = "shell su -c \"onandroid";
                if (chkEnableCWM.IsChecked == true)
                {
                    if (chkNANDCWM1.IsChecked == true)
                    {
                        cmd = cmd + " -i";
                    }
                    if (chkNANDCWM2.IsChecked == true)
                    {
                        cmd = cmd + " -l";
                    }
                }

                // -nd is added only when the completion alert is off.
                if (chkAlertonComplete.IsChecked == false)
                {
                    cmd = cmd + " -nd";
                }


                // With TWRP on, -w is followed by exactly one of -me or -md and one of -ce or -cd.
                // -cg is added only when chkNANDTWRP3 is checked, which has already unchecked
                // chkNANDTWRP2, so -cd comes with it.
                if (chkEnableTWRP.IsChecked == true)
                {
                    cmd = cmd + " -w";

                    if (chkNANDTWRP1.IsChecked == true)
                    {
                        cmd = cmd + " -me";
                    }
                    else
                    {
                        cmd = cmd + " -md";
                    }

                    if (chkNANDTWRP2.IsChecked == true)
                    {
                        cmd = cmd + " -ce";
                    }
                    else
                    {
                        cmd = cmd + " -cd";
                    }

                    if (chkNANDTWRP3.IsChecked == true)
                    {
                        cmd = cmd + " -cg";
                    }
                }


                // Only the first checked title option counts, in the order chkNANDTitle1,
                // chkNANDTitle2, chkNANDTitle3. With none checked, no naming flag is added.
                if (chkNANDTitle1.IsChecked == true)
                {
                    cmd = cmd + " -p";
                }
                else if (chkNANDTitle2.IsChecked == true)
                {
                    cmd = cmd + " -u";
                }
                else if (chkNANDTitle3.IsChecked == true)
                {
                    // A blank custom name stops the backup before any command is sent.
                    if (txtNandroidBackupName.Text.Trim().Length.Equals(0))
                    {
                        System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Error_EnterBackupName"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    // Characters other than letters, digits, dot, underscore and hyphen become
                    // underscores, so My Backup! becomes My_Backup_ and cannot end the quoted
                    // command early.
                    cmd = cmd + " -c " + Regex.Replace(txtNandroidBackupName.Text, @"[^A-Za-z0-9._-]", "_");
                }


                // If the /storage listing contains sdcard1/, that path is passed with -e.
                if (adb.getDirectoryMap("/storage").Contains("sdcard1/"))
                {
                    cmd += " -e /storage/sdcard1/";
                }

                // Closes the quote opened after su -c, so every flag lands inside the single su
                // command.
                cmd += "\"";

                adb.CreateCustomNANDROIDBackup(cmd);
            }
        }

        private void contDeleteBackup_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Each selected backup gets its own pool worker, so several deletes can run at
                // once and each one reloads the list when it ends.
                foreach (Available_Nandroids nandroid in lstAvailableBackups.SelectedItems)
                {
                    if (!nandroid.BackupPath.Equals("-1"))
                    {
                        if (nandroid.CWMSupport)
                        {
                            // CWM entries join path and name with a slash, while TWRP entries are
                            // concatenated with no separator added.
                            ThreadPool.QueueUserWorkItem(new WaitCallback(this.StartDeleting), string.Join("/", new string[] { nandroid.BackupPath, nandroid.BackupName }));
                        }
                        else
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback(this.StartDeleting), string.Join("", new string[] { nandroid.BackupPath, nandroid.BackupName }));
                        }
                    }
                }
            }
            catch (Exception E)
            {
                monitor.TrackException(E);
            }
        }

        private void StartDeleting(object obj)
        {
            // Runs on a pool thread. The status text and the loadPhoneFiles storyboard are posted
            // to the UI thread before the slow delete starts.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.blkStatus.Text = "Deleting " + obj.ToString();
            }));
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.BeginStoryboard((Storyboard)(this.Resources["loadPhoneFiles"]));
            }));
            // DeleteItem returns the command output, and text containing rm: is taken as a failed
            // delete.
            string s = adb.DeleteItem(obj.ToString());
            if (s.Contains("rm:"))
            {
                // The retry swaps /sdcard/ for /storage/sdcard1/, so /sdcard/TWRP/x becomes
                // /storage/sdcard1/TWRP/x. Its output is not checked.
                adb.DeleteItem(obj.ToString().Replace("/sdcard/", "/storage/sdcard1/"));
            }
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The list is rebuilt on the UI thread because it sets the DataContext of
                // lstAvailableBackups.
                LoadAvailableBackups();
            }));
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.BeginStoryboard((Storyboard)(this.Resources["loadPhoneFilesDone"]));
            }));
        }

        private void chkNANDTitle3_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name box is usable only while the custom title option is checked. Focus
                // moves there so the name can be typed at once.
                txtNandroidBackupName.IsEnabled = true;
                txtNandroidBackupName.Focus();
            }
            catch (Exception)
            {
            }
        }

        private void chkNANDTitle3_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                txtNandroidBackupName.IsEnabled = false;
            }
            catch (Exception)
            {
            }
        }

        private void chkNANDTWRP2_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The two TWRP options are kept exclusive: checking either one unchecks the other.
                chkNANDTWRP2.IsChecked = true;

                chkNANDTWRP3.IsChecked = false;

            }
            catch (Exception)
            {

            }
        }

        private void chkNANDTWRP3_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                chkNANDTWRP2.IsChecked = false;

                chkNANDTWRP3.IsChecked = true;

            }
            catch (Exception)
            {

            }
        }

        private void ribChkShowHidden_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // isStartUp is shared with the sort-by-size handlers. The first Checked or
                // Unchecked event among them only clears the flag, so restoring saved states at
                // load neither saves nor reloads. Any later change saves the setting and reloads
                // the current folder.
                if (!isStartUp)
                {
                    AppSettings.Default.ShowHiddenFiles = true;
                    AppSettings.Default.Save();
                    this.startNavigation(this.treeDirectoryMap, "", this.blkCurrentAddress.Text);
                }
                else
                {
                    isStartUp = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void ribChkShowHidden_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!isStartUp)
                {
                    AppSettings.Default.ShowHiddenFiles = false;
                    AppSettings.Default.Save();
                    this.startNavigation(this.treeDirectoryMap, "", this.blkCurrentAddress.Text);
                }
                else
                {
                    isStartUp = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Checked and Unchecked handlers both store the box's current value, so the
                // setting follows the box either way.
                AppSettings.Default.AlertonNandroidFinish = (bool)chkAlertonComplete.IsChecked;
                AppSettings.Default.Save();
            }
            catch (Exception)
            {
            }
        }

        private void chkAlertonComplete_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                AppSettings.Default.AlertonNandroidFinish = (bool)chkAlertonComplete.IsChecked;
                AppSettings.Default.Save();
            }
            catch (Exception)
            {
            }
        }

        private void RefreshDeviceInfo_Click(object sender, RoutedEventArgs e)
        {
            // The parts are joined with spaces, so each "\n" part makes the next line start with a
            // space. The serial is read twice: once to show it, and once to select the device
            // whose su version is shown.
            txtDeviceInfo.Text = string.Join(" ", new string[] { GlobalVariables.GetUIString("Label_SerialNumber"), this.adb.AndroidDevice().SerialNumber, "\n", GlobalVariables.GetUIString("Label_SUVersion"), this.adb.setSourceDevice(this.adb.AndroidDevice().SerialNumber).Su.Version + "\n", GlobalVariables.GetUIString("Label_UpTime"), this.adb.getUpTime() });
        }

        private void ribBtnInstallMkYaffs2Img_Click(object sender, RoutedEventArgs e)
        {
            // Runs on a new thread so the install and the directory check do not block the window.
            // The message boxes are shown from that thread.
            new Thread(() =>
            {
                adb.InstallMkYaffs2Img();
                // Success is judged by whether the /system/bin/ listing contains the text
                // mkyaffs2image, not by any result from the install call.
                if(adb.getDirectoryMap("/system/bin/").Contains("mkyaffs2image"))
                {
                    System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Header_OnAndroidMKyaffsInstalled"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Header_OnAndroidMKyaffsFailed"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Error);
                    switch (messageBoxResult)
                    {
                        case MessageBoxResult.Yes:
                            // Clipboard access is posted to the UI thread because the clipboard
                            // needs an STA thread, which a plain new Thread is not by default.
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                Clipboard.SetText("http://forum.xda-developers.com/showthread.php?t=1687590");
                            }));
                            try
                            {
                                Process.Start("http://forum.xda-developers.com/showthread.php?t=1687590");
                            }
                            catch (Exception)
                            {

                            }
                            break;
                        case MessageBoxResult.No:
                            System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Header_ProcessCanceled"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            break;
                    }
                }
                
            }).Start();
        }

        private void ribBtnInstallDedupe_Click(object sender, RoutedEventArgs e)
        {
            new Thread(() =>
            {
                adb.InstallDedupe();
                // Same check as the mkyaffs2image install: the /system/bin/ listing must contain
                // the text dedupe.
                if (adb.getDirectoryMap("/system/bin/").Contains("dedupe"))
                {
                    System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Header_OnAndroidDedupInstalled"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Header_OnAndroidDedupFailed"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Error);
                    switch (messageBoxResult)
                    {
                        case MessageBoxResult.Yes:
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                Clipboard.SetText("http://forum.xda-developers.com/showthread.php?t=1687590");
                            }));
                            try
                            {
                                Process.Start("http://forum.xda-developers.com/showthread.php?t=1687590");
                            }
                            catch (Exception)
                            {

                            }
                            break;
                        case MessageBoxResult.No:
                            System.Windows.MessageBox.Show(GlobalVariables.GetUIString("Header_ProcessCanceled"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            break;
                    }
                }
                
            }).Start();
        }

        private void contAppUsageInfo_Click(object sender, RoutedEventArgs e)
        {
            // The selected item's Tag holds the APK path, which is reduced to a package name
            // below.
            ListBoxItem itm = (ListBoxItem)lstDeviceApps.SelectedItem;
            string PckgName = itm.Tag.ToString();
            // Turns an APK path into a package name by stripping ".apk", the "-1" to "-3" install
            // suffixes and the /data/app/ prefix. For example "/data/app/com.foo-2.apk" becomes
            // "com.foo". Any of these substrings elsewhere in a name is removed as well. An app on
            // the SD card ("/mnt/asec/com.foo-1/pkg.apk") is cut to its folder name first.
            if (PckgName.StartsWith("/mnt/asec/")) PckgName = PckgName.Remove(PckgName.LastIndexOf("/")).Replace("/mnt/asec/", "");
            PckgName = PckgName.Replace(".apk", "");
            PckgName = PckgName.Replace("-1", "");
            PckgName = PckgName.Replace("-2", "");
            PckgName = PckgName.Replace("-3", "");
            PckgName = PckgName.Replace("/data/app/", "");

            // The usage text decides the view. Output containing No process is shown in a message
            // box with an added note, and anything else opens an AppMemUsage window.
            string UsageDetails = adb.getAppUsageInfo(PckgName);

            if (!UsageDetails.Contains("No process"))
            {
                AppMemUsage C = new AppMemUsage(PckgName, UsageDetails);
                C.Show();
            }
            else
            {
                System.Windows.MessageBox.Show(string.Join("\n", new string[] { UsageDetails.Trim(), GlobalVariables.GetUIString("Message_NormalForSomeApps") }), PckgName + " Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void ribChkSortBySize_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!isStartUp)
                {
                    AppSettings.Default.SortBySize = true;
                    AppSettings.Default.Save();
                    this.startNavigation(this.treeDirectoryMap, "", this.blkCurrentAddress.Text);
                }
                else
                {
                    isStartUp = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void ribChkSortBySize_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!isStartUp)
                {
                    AppSettings.Default.SortBySize = false;
                    AppSettings.Default.Save();
                    this.startNavigation(this.treeDirectoryMap, "", this.blkCurrentAddress.Text);
                }
                else
                {
                    isStartUp = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void ribBtnGooglePlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure to open the store page is ignored.
                Process.Start("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
            }
            catch (Exception)
            {
            }
        }

        private void contMenuCopyCurrentAddress_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(blkCurrentAddress.Text);
        }

        private void TabItem_GotFocus_3(object sender, RoutedEventArgs e)
        {
            // While a load is still running no other one starts, so the field keeps naming the
            // running thread until it ends.
            if (DeviceInfoThread != null && DeviceInfoThread.IsAlive)
                return;
            // The thread loads device details, partitions and battery data in that order. The
            // field is assigned before Start, so the lambda's reference to DeviceInfoThread is
            // this thread.
            DeviceInfoThread = new Thread(() =>
            {
                List<string> LatestInfo = adb.getDeviceInformation();
                this.getDeviceInformation(LatestInfo);
                this.LoadDevicePartitions();
                this.getBatteryInfo();
                DeviceInfoThread.Abort();
            });
            DeviceInfoThread.Start();
        }

        private void btnChangeBootanim_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copies of the current boot animation go to PullDirectory\BackUp\Rom
                // Management\BootAnimation. A failure to create that folder is logged and the
                // replace still goes ahead.
                if (!Directory.Exists(Path.Combine(AppSettings.Default.PullDirectory, "BackUp", "Rom Management", "BootAnimation")))
                {
                    try
                    {
                        Directory.CreateDirectory(Path.Combine(AppSettings.Default.PullDirectory, "BackUp", "Rom Management", "BootAnimation"));
                    }
                    catch (Exception m)
                    {
                        monitor.TrackException(m);
                    }
                }

                // Only a non-blank path ending in .zip is used; any other text makes the click do
                // nothing.
                if ((!txtBootAnimationDir.Text.Trim().Length.Equals(0)) && (txtBootAnimationDir.Text.EndsWith(".zip")))
                {
                    // System is remounted writable for the push and set read-only again after the
                    // permissions are applied.
                    adb.RemountSystemRW();
                    // The old file is pulled first under a random number, such as
                    // bootanimation123456789.zip, so earlier copies in the folder are not
                    // overwritten by name.
                    adb.pullFiles("/system/media/bootanimation.zip", string.Join("", new object[]{
                        Path.Combine(AppSettings.Default.PullDirectory,"BackUp","Rom Management","BootAnimation","bootanimation"),
                        new Random().Next(),".zip"}), false);

                    adb.pushFiles(txtBootAnimationDir.Text, "/system/media/bootanimation.zip");

                    // The mode 644 is saved in settings right before setPermissions, which gets no
                    // mode argument of its own.
                    AppSettings.Default.Permissions = "644";
                    AppSettings.Default.Save();

                    adb.setPermissions(adb.AndroidDevice(), "/system/media/bootanimation.zip");

                    adb.RemountSystemRO();

                    // The status text is set through its Dispatcher, which also works when this
                    // runs on the UI thread.
                    blkBootAnimationStatus.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        blkBootAnimationStatus.Text = GlobalVariables.GetUIString("Content_SuccessfullyChangedBootAnimation");
                    }));
                }
            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
            }
        }

        private void txtBootAnimationDir_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The button only tracks whether the box is blank; the .zip check happens on click.
            if ((!txtBootAnimationDir.Text.Trim().Length.Equals(0)))
            {
                btnChangeBootanim.IsEnabled = true;
            }
            else
            {
                btnChangeBootanim.IsEnabled = false;
            }
        }

    }
}
