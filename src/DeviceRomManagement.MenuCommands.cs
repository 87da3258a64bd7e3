/*
 * Runs the ribbon and context-menu commands of the device ROM management window: opening local
 * folders and help, launching dialogs, installing and moving apps, pushing init.d test scripts,
 * backing up device items and pasting clipboard files to the device. Device work goes through the
 * shared adb object, and background workers send every UI change back through
 * Dispatcher.BeginInvoke. Most long tasks share one pattern: the handler puts a single message
 * control in grdMessages, and a thread-pool worker sets AppSettings.Default.isInitDone to false.
 * The worker then plays ShowMessage, waits until the flag turns true and plays HideMessage.
 * Handlers also share lstFilesDropList, itemIndex, moveFlag and MoveMessage with the workers they
 * queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using DroidManager.Core.Classes.Base;
using DroidManager.Custom_Controls;
using DroidManager.Logs;
using Microsoft.Win32;
using System.Collections.Concurrent;
using DroidManager.SendUSB;


namespace DroidManager
{
    /// <summary>
    /// Interaction logic for DeviceRomManagement.xaml
    /// </summary>
    public partial class DeviceRomManagement
    {
        #region MenuItemHeaderButtonsLeft



        /// <summary>
        /// Opens the configured pull folder on the PC with the shell's default handler.
        /// </summary>
        private void MenuItemOpenDefualtDirectory_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                // Process.Start with a folder path opens it in the file explorer. A missing or
                // empty PullDirectory throws here and lands in the catch below.
                System.Diagnostics.Process.Start(AppSettings.Default.PullDirectory);
            }
            catch (Exception ex)
            {
                // The failure is both tracked and shown to the user, unlike the help handler
                // further down, which only tracks it.
                monitor.TrackException(ex);
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        private void MenuItemSettings_Click(object sender, RoutedEventArgs e)
        {
            // Shown modally, so the main window waits until settings are closed.
            SettingsWindow f = new SettingsWindow(new Addressing());
            f.ShowDialog();
        }
        private void About_Click(object sender, RoutedEventArgs e)
        {
            AboutDM f = new AboutDM();
            f.ShowDialog();
        }
        private void btndonate_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a web address hands it to the default browser. No exception
            // handling wraps this call.
            Process.Start("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID");
        }
        #endregion

        #region ExternalTab
        /// <summary>
        /// Installs each selected APK in turn on the UI thread, so the window stays busy until
        /// every install returns.
        /// </summary>
        private void btnInstallExternal_Click(object sender, RoutedEventArgs e)
        {
            foreach (ListBoxItem Item in lstBoxAvailableAPKs.SelectedItems)
            {
                // The item's Tag carries the value that InstallExternal receives; the display text
                // is not used.
                adb.InstallExternal(Item.Tag.ToString());
            }
        }
        #endregion



        /// <summary>
        /// Collects the device paths of the files selected in the directory view and opens a
        /// non-modal transfer window for them.
        /// </summary>
        private void menuItemSendWifi_Click(object sender, RoutedEventArgs e)
        {
            List<string> lstdragged = new List<string>();

            foreach (ListBoxItem Item in treeDirectoryMap.SelectedItems)
            {
                // Directory entries hold names relative to the folder shown in blkCurrentAddress.
                // For example, "/sdcard/" and "song.mp3" give "/sdcard/song.mp3".
                string itemPath = blkCurrentAddress.Text + Item.Tag.ToString();
                lstdragged.Add(itemPath);
            }
            // Show rather than ShowDialog, so the transfer window runs beside the main window.
            SendWifi s = new SendWifi(lstdragged, adb);
            s.Show();
        }

        private void menuItemSendWifi2_Click(object sender, RoutedEventArgs e)
        {
            List<string> lstdragged = new List<string>();

            foreach (ListBoxItem Item in lstDeviceApps.SelectedItems)
            {
                // App list tags already hold the full device path.
                string itemPath = Item.Tag.ToString();
                lstdragged.Add(itemPath);
            }
            SendWifi s = new SendWifi(lstdragged, adb);
            s.Show();
        }

        private void RibbonApplicationMenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                
                string PathOfHelpFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase).Replace(@"file:\", ""), "Help", "Droid Manager Help File.doc");
                // The document opens in whatever program is registered for .doc files.
                Process.Start(PathOfHelpFile);
                

            }
            catch (Exception ex)
            {
                // Failures such as a missing help file or no registered viewer are only tracked;
                // the user sees nothing.
                monitor.TrackException(ex);
            }
        }



        /// <summary>
        /// Pushes the bundled term-init.sh to the SD card, then opens a command window that runs it
        /// as root.
        /// </summary>
        private void btnAddSupport_Click(object sender, RoutedEventArgs e)
        {

            // Builds the local path from the assembly folder in the same way as the help-file
            // handler.
            string script = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase).Replace(@"file:\", ""), "Binaries", "term-init.sh");
            adb.pushFiles(script, "/sdcard/term-init.sh");
            // The quotes keep "/system/bin/sh /sdcard/term-init.sh" as one argument to su -c once
            // the parts are joined with spaces.
            CustomCommands customCommands = new CustomCommands(String.Join(" ", new string[] { "shell", "su", "-c", "\"/system/bin/sh", "/sdcard/term-init.sh\"" }), 1);
            customCommands.Show();


        }

        /// <summary>
        /// The directory listing is taken before the remount. init.d is created with mode 777 only
        /// when it is missing, and the 99test script is pushed with mode 755 before the partition
        /// goes back to read-only. The Test.log of an earlier check is removed before the reboot.
        /// </summary>
        private void btnCheckSupport_Click(object sender, RoutedEventArgs e)
        {
            // Local path of the bundled 99test script, built from the assembly folder.
            string testInit = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase).Replace(@"file:\", ""), "Binaries", "99test");

            List<string> lstFiles = adb.getDirectoryMap("/system/etc");
            adb.RemountSystemRW();
            // Entries in the directory map mark folders with a trailing "/", so this looks for the
            // init.d folder itself.
            if (!lstFiles.Contains("init.d/"))
            {
                adb.CreateFolder("init.d", "/system/etc/");
                // The folder must exist before the script is pushed into it on the next step.
                adb.setPermissionsByDigit(adb.AndroidDevice(), "/system/etc/init.d/", 777);
            }
            
            adb.pushFiles(testInit, "/system/etc/init.d/99test");
            adb.setPermissionsByDigit(adb.AndroidDevice(), "/system/etc/init.d/99test", 755);
            adb.DeleteItem("/data/Test.log");
            adb.RemountSystemRO();
            // The rest of the check runs only if the user answers Yes. On No the script stays
            // installed and nothing more happens.
            MessageBoxResult result = MessageBox.Show(GlobalVariables.GetUIString("Header_CheckInitDSupport"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Information);

            switch (result)
            {
                case MessageBoxResult.Yes:

                    if (grdMessages.Children.Count > 0)
                    {
                        // Drops the previous message control so the log control becomes the only
                        // child.
                        grdMessages.Children.RemoveAt(0);
                    }
                    // Stays true while doneChecking waits and is cleared when that wait ends.
                    isCheckingForInit = true;
                    // A true flag left by an earlier message would end doneChecking at once.
                    AppSettings.Default.isInitDone = false;
                    grdMessages.Children.Add(new NandroidBackupLog(adb) { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center });
                    BeginStoryboard((Storyboard)Resources["ShowMessage"]);
                    // The wait runs on a pool thread so the UI thread stays free to show the log
                    // and play the animation.
                    ThreadPool.QueueUserWorkItem(doneChecking);

                    break;
            }
            
        }
        /// <summary>
        /// Polls every 500 ms until isInitDone is true, then clears isCheckingForInit and hides the
        /// message. It has no timeout, so the thread waits for as long as the flag stays false.
        /// </summary>
        void doneChecking(object obj)
        {
            while (!AppSettings.Default.isInitDone) 
            {
                System.Threading.Thread.Sleep(500);
            }
            isCheckingForInit = false;
            // Storyboards and window resources belong to the UI thread, so hiding is marshalled
            // through the dispatcher.
            this.Dispatcher.BeginInvoke(
              new Action(
              () =>
              {
                  BeginStoryboard((Storyboard)Resources["HideMessage"]);
              }
             ));
           
        }


        /// <summary>
        /// Installs the onandroid tool on a pool thread and then checks the device to confirm it
        /// arrived.
        /// </summary>
        private void btnInstallOnAndroid_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(obj =>
            {
                try
                {
                    adb.InstallonAndroid();
                    // Success is judged by the file's presence in /system/bin/, not by any result
                    // from InstallonAndroid.
                    List<string> lsFiles = adb.getDirectoryMap("/system/bin/");
                    if (lsFiles.Contains("onandroid"))
                    {
                        // The message box is shown straight from the pool thread. Only the label
                        // changes below go through the dispatcher.
                        MessageBox.Show(GlobalVariables.GetUIString("Content_OnAndroidInstalled"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);

                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The label reports the version read from the device right after the
                            // install.
                            blkIsOnAndroidInstalled.Text = GlobalVariables.GetUIString("Header_onAndroidInstalled") + " " + adb.onAndroidVersion();
                            blkIsOnAndroidInstalled.Foreground = Brushes.Green;
                            blkIsOnAndroidInstalled.FontWeight = FontWeights.Bold;
                        }));

                    }
                    else
                    {
                        MessageBox.Show(GlobalVariables.GetUIString("Error_FailedToInstallOnAndroid"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the worker are tracked only. Without this catch they would
                    // end the process, since thread-pool exceptions are not handled elsewhere.
                    monitor.TrackException(ex);
                }
            });
        }

        /// <summary>
        /// Installs onandroid from a file the user picks instead of the bundled copy.
        /// </summary>
        private void btnupdateOnAndroid_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileUpdateOnAndroid = new OpenFileDialog();
            openFileUpdateOnAndroid.Filter = "onAndroid|*.*";
            openFileUpdateOnAndroid.ShowDialog();
            string openFileOnAndroid = openFileUpdateOnAndroid.FileName;
            // FileName stays empty when the dialog is cancelled, so the install is skipped. The
            // dialog result itself is not checked.
            if (openFileOnAndroid.Length > 0)
            {
                adb.InstallonAndroid(openFileOnAndroid);

            }
        }

        /// <summary>
        /// Starts the one-click tweak flow off the UI thread so the wait loop cannot block the
        /// window.
        /// </summary>
        private void btnOneClickTweak_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(StartTwaking);
        }

        /// <summary>
        /// Resets isInitDone and shows the tweak control, then waits for the flag to turn true and
        /// hides the control. It polls every 500 ms.
        /// </summary>
        private void StartTwaking(object obj)
        {
            AppSettings.Default.isInitDone = false;
            // Saved at once, so a stale true from an earlier task cannot end the wait below
            // straight away.
            AppSettings.Default.Save();
            // This call and the next are queued on the same dispatcher in order, so the control is
            // in place before ShowMessage starts.
            Dispatcher.BeginInvoke(
                                    new Action(
                                    () =>
                                    {
                                        AddOneClickTweakControl();

                                    }
                                   ));

            this.Dispatcher.BeginInvoke(
             new Action(
             () =>
             {
                 BeginStoryboard((Storyboard)Resources["ShowMessage"]);


             }
            ));
            // The flag turns true from outside this method. Until then the pool thread stays
            // occupied.
            while (!AppSettings.Default.isInitDone)
            {
                System.Threading.Thread.Sleep(500);
            }
            this.Dispatcher.BeginInvoke(
              new Action(
              () =>
              {
                  BeginStoryboard((Storyboard)Resources["HideMessage"]);

              }
             ));
           
        }
        private void AddOneClickTweakControl()
        {
            // Only the child at index 0 is removed, so each new message control replaces the
            // previous one.
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }


            grdMessages.Children.Add(new OneClickTweak(adb) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });


        }

        /// <summary>
        /// Starts the restore-to-default flow on a pool thread, in the same way as the one-click
        /// tweak.
        /// </summary>
        private void btnRestoreDefaultState_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(StartRestoring);
        }
        /// <summary>
        /// Mirrors StartTwaking, but with the restore control: reset and save the flag, show, poll
        /// every 500 ms until the flag is true, then hide.
        /// </summary>
        private void StartRestoring(object obj)
        {
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            this.Dispatcher.BeginInvoke(
                                    new Action(
                                    () =>
                                    {
                                        AddRestoreDefaultStateControl();

                                    }
                                   ));
            this.Dispatcher.BeginInvoke(
             new Action(
             () =>
             {
                 BeginStoryboard((Storyboard)Resources["ShowMessage"]);
             }
            ));
            while (!AppSettings.Default.isInitDone)
            {
                System.Threading.Thread.Sleep(500);
            }
            this.Dispatcher.BeginInvoke(
              new Action(
              () =>
              {
                  BeginStoryboard((Storyboard)Resources["HideMessage"]);
              }
             ));
        }
        private void AddRestoreDefaultStateControl()
        {
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }


            grdMessages.Children.Add(new RestoreDefaultState(adb) { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center });
        }

        /// <summary>
        /// The confirmation is shown once InstallSuperUserApk returns without throwing. No result
        /// from the device is checked.
        /// </summary>
        private void btnInstallSuperUser_Click(object sender, RoutedEventArgs e)
        {
            adb.InstallSuperUserApk("");
            MessageBox.Show(GlobalVariables.GetUIString("Content_SuperUserInstalled"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Installs a SuperUser APK chosen by the user. Cancelling leaves FileName empty and skips
        /// the install and the message.
        /// </summary>
        private void btnUpdateSuperUser_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Apk Files|*.apk";
            openFileDialog.ShowDialog();
            string superUserUpdatePath = openFileDialog.FileName;
            if (superUserUpdatePath.Length > 0)
            {
                adb.InstallSuperUserApk(superUserUpdatePath);
                MessageBox.Show(GlobalVariables.GetUIString("Content_SuperUserUpdated"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Installs the bundled su binaries on the UI thread, then confirms without checking the
        /// device.
        /// </summary>
        private void btnInstallSUBinary_Click(object sender, RoutedEventArgs e)
        {
            adb.InstallSUBinaries();
            MessageBox.Show(GlobalVariables.GetUIString("Content_SUBinaryInstalled"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Like the SuperUser update, but for su binaries from any file the user picks.
        /// </summary>
        private void btnUpdateSUBinary_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "File|*.*";
            openFileDialog.ShowDialog();
            string superUserUpdatePath = openFileDialog.FileName;
            if (superUserUpdatePath.Length > 0)
            {
                adb.InstallSUBinaries(superUserUpdatePath);
                MessageBox.Show(GlobalVariables.GetUIString("Content_SUBinaryUpdated"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// Backs up the selected device item as an archive and shows where the .tgz is expected in
        /// the pull folder.
        /// </summary>
        private void BackupSelectedItem_Click2(object sender, RoutedEventArgs e)
        {
            // The cast gives null when nothing is selected, and item.Tag then throws, because this
            // handler has no try block.
            ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;
            AddBackupMessageControl(String.Join(" ", new string[] { GlobalVariables.GetUIString("Header_BackupPreMessage"), Path.Combine(AppSettings.Default.PullDirectory, item.Tag.ToString() + ".tgz") }));
            // The wait is queued before the backup call below, which itself runs on the UI thread.
            ThreadPool.QueueUserWorkItem(ViewMessage);
            // Both the folder address and the item name pass through adb.FinalString before they
            // are joined into the device path.
            adb.BackupSelectedItem(string.Format("{0}{1}", adb.FinalString(blkCurrentAddress.Text), adb.FinalString(item.Tag.ToString())));
        }

        /// <summary>
        /// Resets isInitDone, shows the message and then waits for the flag to turn true before
        /// hiding the message. Unlike the other waits, this loop does not sleep between checks.
        /// </summary>
        private void ViewMessage(object obj)
        {
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            this.Dispatcher.BeginInvoke(
              new Action(
              () =>
              {
                  BeginStoryboard((Storyboard)Resources["ShowMessage"]);
              }
             ));
            do
            {
            } while (!AppSettings.Default.isInitDone);
            this.Dispatcher.BeginInvoke(
              new Action(
              () =>
              {
                  BeginStoryboard((Storyboard)Resources["HideMessage"]);
              }
             ));
        }

        /// <summary>
        /// Replaces the current message control with a text-only one that shows Title.
        /// </summary>
        private void AddBackupMessageControl(string Title)
        {
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }


            grdMessages.Children.Add(new Messageboxz(Title) { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center });

        }


        /// <summary>
        /// Copies the selected device folder to a folder of the same name under the pull directory,
        /// asking first if that folder already exists.
        /// </summary>
        private void BackupToPc_Click2(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;

            // Folder tags end with "/", so the last character is dropped to get a local folder
            // name. For example, "DCIM/" gives "DCIM".
            string itemTag = item.Tag.ToString().Substring(0, item.Tag.ToString().Length - 1);

            string whereBackupIsSaved = "";
            try
            {
                if (!Directory.Exists(Path.Combine(AppSettings.Default.PullDirectory, itemTag)))
                {
                    Directory.CreateDirectory(Path.Combine(AppSettings.Default.PullDirectory, itemTag));
                    whereBackupIsSaved = Path.Combine(AppSettings.Default.PullDirectory, itemTag);
                    // The device source keeps the trailing "/", for example "/sdcard/" + "DCIM/" =
                    // "/sdcard/DCIM/".
                    adb.BackUpToPc(string.Format("{0}{1}", blkCurrentAddress.Text, item.Tag.ToString()), whereBackupIsSaved);

                }
                else
                {
                    MessageBoxResult result = MessageBox.Show(GlobalVariables.GetUIString("Error_BackupDirExists"), "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    switch (result)
                    {
                        // No replaces the existing copy: the old folder and its contents are
                        // deleted and created again empty.
                        case MessageBoxResult.No:

                            Directory.Delete(Path.Combine(AppSettings.Default.PullDirectory, itemTag), true);
                            Directory.CreateDirectory(Path.Combine(AppSettings.Default.PullDirectory, itemTag));
                            whereBackupIsSaved = Path.Combine(AppSettings.Default.PullDirectory, itemTag);
                            adb.BackUpToPc(String.Join("", new string[] { blkCurrentAddress.Text, item.Tag.ToString() }), whereBackupIsSaved);
                            break;

                        // Yes keeps the old copy and writes to a new folder named with a random
                        // number. For example, "DCIM" + 48213 gives "DCIM48213".
                        case MessageBoxResult.Yes:
                            Random _random = new Random();
                            string Director = Path.Combine(AppSettings.Default.PullDirectory, itemTag + _random.Next());
                            Directory.CreateDirectory(Director);
                            whereBackupIsSaved = Director;
                            adb.BackUpToPc(String.Join("", new string[] { blkCurrentAddress.Text, item.Tag.ToString() }), whereBackupIsSaved);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
            }
            // If an exception skipped the backup, whereBackupIsSaved is still empty and the
            // message shows no destination.
            AddBackupMessageControl(String.Join(" ", new string[] { GlobalVariables.GetUIString("Header_WaitUntilBackupIsCopiedToPc"), whereBackupIsSaved }));
            ThreadPool.QueueUserWorkItem(doBackupToPc);

        }
        /// <summary>
        /// The same show, wait and hide pattern as the other tasks, polling every 500 ms until
        /// isInitDone is true.
        /// </summary>
        void doBackupToPc(object obj)
        {

            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            this.Dispatcher.BeginInvoke(
              new Action(
              () =>
              {
                  BeginStoryboard((Storyboard)Resources["ShowMessage"]);
              }
             ));
            while (!AppSettings.Default.isInitDone) { System.Threading.Thread.Sleep(500); }
            this.Dispatcher.BeginInvoke(
              new Action(
              () =>
              {
                  BeginStoryboard((Storyboard)Resources["HideMessage"]);
              }
             ));

        }

        /// <summary>
        /// Pastes files copied on the PC into the selected device folder, or into the current
        /// folder when no folder is selected.
        /// </summary>
        private void pasteFromClip_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;
            string itemTag;
            string device_Path = blkCurrentAddress.Text;
            // The system partition is made writable before any push. The worker puts it back to
            // read-only when it finishes.
            adb.RemountSystemRW();

            BeginStoryboard((Storyboard)Resources["loadPhoneFiles"]);
            // Clipboard access needs an STA thread, so the list is read here on the UI thread and
            // shared with the worker through lstFilesDropList.
            lstFilesDropList = Clipboard.GetFileDropList();

            // A selected entry counts as a folder only if its tag ends with "/". A selected file
            // falls through to the current folder.
            if (item != null && item.Tag.ToString().EndsWith("/"))
            {
                itemTag = item.Tag.ToString();
                // With a folder selected, the target is the current address followed by its tag,
                // as in the other handlers; otherwise the files go to the current folder.
                string selectedFolderPath = (string.Join("", new string[] { device_Path, itemTag }));
                ThreadPool.QueueUserWorkItem(PasteFromClipToFolder, selectedFolderPath);

            }

            else
            {
                ThreadPool.QueueUserWorkItem(PasteFromClipToCurrentFolder, device_Path);

            }


        }

        /// <summary>
        /// Pushes each clipboard file to the device folder passed in obj, then restores read-only,
        /// marks the task done and reloads the directory view.
        /// </summary>
        private void PasteFromClipToFolder(object obj)
        {
            // The counter and the empty dispatcher call on each pass do not affect the result.
            int i = 0;
            foreach (var item in lstFilesDropList)
            {
                i = i + 1;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                }));

                adb.pushFiles(item, obj.ToString());
            }
            adb.RemountSystemRO();

            // Setting the flag here ends any wait loop that is watching isInitDone.
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
            Dispatcher.BeginInvoke(new Action(() => { BeginStoryboard((Storyboard)Resources["loadPhoneFilesDone"]); }));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Reloads the folder in blkCurrentAddress so the pasted files appear.
                startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text);
            }
            ));
        }
        /// <summary>
        /// This does the same as PasteFromClipToFolder but never plays the "loadPhoneFilesDone" animation.
        /// </summary>
        private void PasteFromClipToCurrentFolder(object obj)
        {
            int i = 0;
            foreach (var item in lstFilesDropList)
            {
                i = i + 1;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                }));
                // Every file goes to the same device folder passed in obj, the current address.
                adb.pushFiles(item, obj.ToString());
            }
            // Read-only is restored after every file is pushed, matching the remount done in
            // pasteFromClip_Click.
            adb.RemountSystemRO();

            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text);
            }
            ));

        }
        /// <summary>
        /// Only user apps can be removed, and system apps are refused with a message. The package
        /// name is taken from the selected path by removing ".apk", keeping only the text after the
        /// last "/", and then keeping only what comes before the first "-". For example,
        /// "/data/app/com.foo.bar-1.apk" gives "com.foo.bar". An app on the SD card
        /// ("/mnt/asec/com.foo.bar-1/pkg.apk") is named by its folder.
        /// </summary>
        private void uninstallApp_Click(object sender, RoutedEventArgs e)
        {
            // Only the User list is eligible, judged by the radio button and not by the app's
            // path.
            if (radioUser.IsChecked == true)
            {
                try
                {
                    // The uninstall notice is shown at once; RemoveApps hides it when the
                    // uninstall returns.
                    blkUninstall.Visibility = Visibility.Visible;
                    ListBoxItem item = (ListBoxItem)lstDeviceApps.SelectedItem;
                    string itemTag = item.Tag.ToString().Replace(".apk", "");
                    if (itemTag.StartsWith("/mnt/asec/")) itemTag = itemTag.Remove(itemTag.LastIndexOf("/"));
                    itemTag = itemTag.Substring(itemTag.LastIndexOf("/") + 1);
                    string removeName = "";
                    // Copies characters up to the first "-". A name without "-" is kept whole, so
                    // "com.foo" stays "com.foo".
                    for (int i = 0; i < itemTag.Length; i++)
                    {
                        if (itemTag[i] != '-')
                        {
                            removeName = removeName + itemTag[i];
                        }
                        else
                        {
                            break;


                        }
                    }
                    // The uninstall runs on a pool thread with the package name as its state.
                    ThreadPool.QueueUserWorkItem(RemoveApps, removeName);
                }
                catch (Exception ex)
                {
                    monitor.TrackException(ex);
                }



            }
            else
            {
                MessageBox.Show(GlobalVariables.GetUIString("Error_CannotUninstallSystemApp"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// Uninstalls the package, then reloads the user app list and hides the notice, both
        /// through the UI dispatcher.
        /// </summary>
        private void RemoveApps(object obj)
        {
            adb.UninstallApp(obj.ToString());
            this.Dispatcher.BeginInvoke(
                new Action(
                () =>
                {
                    // Calling the radio handler directly reuses its code to rebuild the user app
                    // list.
                    radioUser_Checked(this, new RoutedEventArgs());
                }
            ));
            blkUninstall.Dispatcher.BeginInvoke(
                             new Action(
                             () =>
                             {
                                 blkUninstall.Visibility = Visibility.Hidden;
                             }
                            ));
        }

        /// <summary>
        /// Moves the selected app between user and system storage. The value of flag picks the
        /// direction, and the user confirms in a message control.
        /// </summary>
        private void menuItemMakeAs_Click(object sender, RoutedEventArgs e)
        {
            switch (flag)
            {
                // flag 0 moves the app into /system/app/, and flag 1 moves it into /data/app/. Any
                // other value does nothing.
                case 0:
                    MoveMessage = GlobalVariables.GetUIString("Content_MoveMessage");
                    moveFlag = 0;

                    ListBoxItem item = (ListBoxItem)lstDeviceApps.SelectedItem;
                    // The index is kept so subStartMove can remove the same row after the move.
                    // Changing the list in between would shift that row.
                    itemIndex = lstDeviceApps.SelectedIndex;
                    AddMakeAsMessageControl();
                    ThreadPool.QueueUserWorkItem(StartMoving, item.Tag.ToString());
                    break;

                case 1:
                    MoveMessage = GlobalVariables.GetUIString("Content_MoveMessage2");
                    moveFlag = 1;

                    ListBoxItem item1 = (ListBoxItem)lstDeviceApps.SelectedItem;
                    itemIndex = lstDeviceApps.SelectedIndex;
                    AddMakeAsMessageControl();
                    ThreadPool.QueueUserWorkItem(StartMoving, item1.Tag.ToString());
                    break;
            }


        }
        /// <summary>
        /// Waits for the confirmation control to set isInitDone, then starts the move only if
        /// AppSettings.Default.ContinueMake is true. The message is hidden either way.
        /// </summary>
        private void StartMoving(object obj)
        {
            
                AppSettings.Default.isInitDone = false;
                AppSettings.Default.Save();
                this.Dispatcher.BeginInvoke(
                   new Action(
                   () =>
                   {
                       BeginStoryboard((Storyboard)Resources["ShowMessage"]);
                   }
            ));
                // This wait does not sleep between checks.
                do
                {
                } while (!AppSettings.Default.isInitDone);
                if (AppSettings.Default.ContinueMake)
                {
                    blkUninstall.Dispatcher.BeginInvoke(
                           new Action(
                           () =>
                           {
                               blkUninstall.Text = GlobalVariables.GetUIString("Header_Moving");
                           }
                       ));
                    blkUninstall.Dispatcher.BeginInvoke(
                          new Action(
                          () =>
                          {
                              blkUninstall.Visibility = Visibility.Visible;
                          }
                      ));
                    // The move runs on another pool thread, so the HideMessage below does not wait
                    // for it.
                    ThreadPool.QueueUserWorkItem(subStartMove, obj.ToString());
                }
                this.Dispatcher.BeginInvoke(
                   new Action(
                   () =>
                   {
                       BeginStoryboard((Storyboard)Resources["HideMessage"]);
                   }
            ));
        }

        /// <summary>
        /// Runs MoveFile to the folder picked by moveFlag, removes the moved row from the app list
        /// and resets the shared notice.
        /// </summary>
        private void subStartMove(object obj)
        {
            switch (moveFlag)
            {
                case 0:
                    adb.MoveFile(obj.ToString(), "/system/app/");
                    this.Dispatcher.BeginInvoke(
                            new Action(
                                      () =>
                                      {
                                          // The row goes because the app now belongs to the other
                                          // list, whether or not MoveFile succeeded.
                                          lstDeviceApps.Items.RemoveAt(itemIndex);
                                      }
                                      ));
                    blkUninstall.Dispatcher.BeginInvoke(
                             new Action(
                             () =>
                             {
                                 blkUninstall.Visibility = Visibility.Hidden;
                             }
                        ));
                    blkUninstall.Dispatcher.BeginInvoke(
                         new Action(
                         () =>
                         {
                             // blkUninstall is shared with uninstall, so its text goes back to the
                             // uninstall wording for later use.
                             blkUninstall.Text = GlobalVariables.GetUIString("Header_Uninstalling");
                         }
                    ));
                    break;
                case 1:
                    adb.MoveFile(obj.ToString(), "/data/app/");
                    this.Dispatcher.BeginInvoke(
                            new Action(
                                      () =>
                                      {
                                          lstDeviceApps.Items.RemoveAt(itemIndex);
                                      }
                                      ));
                    blkUninstall.Dispatcher.BeginInvoke(
                             new Action(
                             () =>
                             {
                                 blkUninstall.Visibility = Visibility.Hidden;
                             }
                        ));
                    blkUninstall.Dispatcher.BeginInvoke(
                         new Action(
                         () =>
                         {
                             blkUninstall.Text = GlobalVariables.GetUIString("Header_Uninstalling");
                         }
                    ));
                    break;
            }

        }

        /// <summary>
        /// Replaces the current message control with a confirmation box that shows MoveMessage.
        /// </summary>
        private void AddMakeAsMessageControl()
        {
            if (grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }


            grdMessages.Children.Add(new MakeAsMessageBox(MoveMessage) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
        }

        #region clipBOardMove




        /// <summary>
        /// The same index is removed from both the move list and the list box, which keeps
        /// clip.MoveItems in step with ListItemsToMove. With no selection nothing is removed.
        /// </summary>
        private void contextRemoveFromList_Click(object sender, RoutedEventArgs e)
        {
            int androidIndex = ListItemsToMove.SelectedIndex;
            if (androidIndex == -1)
                return;
            clip.MoveItems.RemoveAt(androidIndex);
            ListItemsToMove.Items.RemoveAt(androidIndex);

            // Once the list is empty, the clipboard label is cleared and the directory view is
            // reloaded.
            if (ListItemsToMove.Items.Count == 0)
            {
                blkclipBoard.Text = "";
                startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text);
            }


        }
        /// <summary>
        /// Enables Remove only when the move list has entries, checked each time the context menu
        /// loads.
        /// </summary>
        private void contextItemsToMoveList_Loaded(object sender, RoutedEventArgs e)
        {
            if (ListItemsToMove.Items.Count == 0)
            {
                contextRemoveFromList.IsEnabled = false;
            }
            else
            {
                contextRemoveFromList.IsEnabled = true;
            }
        }
        private void treeDirectoryMap_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // When neither the list nor any of its children holds mouse capture, the selection is
            // cleared.
            if (!treeDirectoryMap.IsMouseCaptureWithin)
            {
                treeDirectoryMap.SelectedIndex = -1;
            }
        }
        private void txtNewBuildValue_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox currentTextBox = (TextBox)sender;
            // The silver foreground set by LostFocus marks placeholder text, so only a placeholder
            // is cleared and real input is kept.
            if (currentTextBox.Foreground == Brushes.Silver)
            {
                currentTextBox.Foreground = Brushes.Black;
                currentTextBox.FontStyle = FontStyles.Normal;
                currentTextBox.Text = "";
            }
            // Save is enabled on every focus, even when the box is still empty.
            btnSaveNewBuildValue.IsEnabled = true;
        }

        private void txtNewBuildValue_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox currentTextBox = (TextBox)sender;

            // A box left empty or holding only white space gets its grey italic placeholder back.
            if (currentTextBox.Text.Trim() == "")
            {
                currentTextBox.Foreground = Brushes.Silver;
                currentTextBox.FontStyle = FontStyles.Italic;
                // The handler is shared by several boxes, and only the build-value box gets the
                // two sample property lines.
                if (currentTextBox.Name == "txtNewBuildValue")
                {
                    currentTextBox.Text = "debug.sf.hw=1\ndalvik.vm.heapsize=48m";
                }
                else
                {
                    currentTextBox.Text = "General Performance";
                }
            }
        }
        #endregion

    }
}
