/*
 * Scans a folder for .apk files on a pool thread and shows them in lstBoxAvailableAPKs, where each
 * item's Tag holds the full path and its Content holds the file name. Menu actions read that Tag
 * to rename files from their adb package name or to show SDK versions and permissions. Installing
 * copies the selection into shared lists, and a pool thread then installs each file to the device
 * folder chosen by the radio buttons. A local file browser keeps back and forward history in
 * fileBrowsing, and the fastboot flash, erase and custom-command actions run on pool threads,
 * writing their output to richTextBox1 through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading;
using RegawMOD.Android;
using Microsoft.Win32;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for DeviceRomManagement.xaml
    /// </summary>
    public partial class DeviceRomManagement : Window
    {
        /// <summary>
        /// Takes an unused state object so it fits a WaitCallback. Walks lstAPKFileList, as filled
        /// by checkForApks, and renames each file in its own folder to the name FinalString makes
        /// from adb.getPackageName. It then queues a list-box entry for the result.
        /// </summary>
        private void doingFixing(object obj)
        {
            try
            {
                // lstAPKFileList is not changed here, so renaming files on disk leaves its old
                // paths in place.
                for (int i = 0; i < lstAPKFileList.Count; i++)
                {
                    var currentAdd = new FileInfo(lstAPKFileList[i]);
                    string currentAddress = currentAdd.DirectoryName;
                    var newName = currentAdd.Name;
                    string NewTitle = Path.GetFileNameWithoutExtension(newName);
                    // A file that can't be read or renamed is tracked, listed under its own name,
                    // and the loop continues with the next file.
                    try
                    {
                        NewTitle = FinalString(adb.getPackageName(currentAdd.FullName));
                        // The target stays in the same folder. For example, C:\apks\foo.apk, whose
                        // package gives the name "bar", becomes C:\apks\bar.apk. File.Move throws
                        // if a file with the target name already exists, which sends control to
                        // the catch below.
                        File.Move(lstAPKFileList[i], Path.Combine(currentAddress, NewTitle + ".apk"));
                    }
                    catch (Exception exp)
                    {
                        monitor.TrackException(exp);
                        NewTitle = Path.GetFileNameWithoutExtension(newName);
                    }
                    // BeginInvoke queues the add without waiting. NewTitle and currentAddress are
                    // declared inside the loop body, so each queued add captures the values from
                    // its own iteration.
                    this.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            lstBoxAvailableAPKs.Items.Add(new ListBoxItem()
                            {
                                Tag = currentAddress + @"\" + NewTitle + ".apk",
                                Content = NewTitle + ".apk"
                            });
                        })
                        );
                }
            }
            catch (Exception exp)
            {
                // An exception outside the per-file try, such as a null lstAPKFileList, ends the
                // whole loop and skips the remaining files.
                monitor.TrackException(exp);
            }


        }

        /// <summary>
        /// Starts the SearchProgress storyboard, clears any previous results, and hands the typed
        /// folder to checkForApks on a pool thread.
        /// </summary>
        private void btnGetAPKs_Click(object sender, RoutedEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["SearchProgress"]);
            if (lstBoxAvailableAPKs.Items.Count > 0)
            {
                // WPF throws when Items is changed while ItemsSource is in use, so ItemsSource is
                // released before Clear.
                lstBoxAvailableAPKs.ItemsSource = null;
                lstBoxAvailableAPKs.Items.Clear();
            }
            if (Directory.Exists(txtLocalFilesAdd.Text))
            {
                blkProgress.Text = GlobalVariables.GetUIString("Header_SearchingForAPKFiles")
                    + " " + txtLocalFilesAdd.Text;
                // The path is passed as state, so the worker scans the text as it was at click
                // time even if the box changes later.
                ThreadPool.QueueUserWorkItem(new WaitCallback(checkForApks), txtLocalFilesAdd.Text);
            }
        }

        /// <summary>
        /// Renames each selected file to its package-derived name and replaces its list entry with
        /// one pointing at the new path. Runs on the UI thread, so each adb call blocks the window
        /// until it returns.
        /// </summary>
        private void fixCurrentName_Click(object sender, RoutedEventArgs e)
        {
          
            // The selection is copied before the loop, because each renamed item is removed and
            // re-added below.
            List<ListBoxItem> selected = lstBoxAvailableAPKs.SelectedItems.Cast<ListBoxItem>().ToList();
            int numSelected = selected.Count;
            int fixedName = 0;
            for (int i = 0; i < numSelected; i++)
            {
                var currentAdd = selected[i];
                var fullCurrentAdd = new FileInfo(currentAdd.Tag.ToString());//<--Path
                string currentAddress = fullCurrentAdd.DirectoryName;
                var newName = fullCurrentAdd.Name;//<---APk File Name
                try
                {
                    // The name comes from the package name that adb reads from the file, passed
                    // through FinalString.
                    string NewTitle = FinalString(adb.getPackageName(fullCurrentAdd.FullName));
                    File.Move(fullCurrentAdd.FullName, currentAddress + @"\" + NewTitle + ".apk");
                    // This handler already runs on the UI thread, so Dispatcher.Invoke here runs
                    // the action at once instead of queuing it.
                    lstBoxAvailableAPKs.Dispatcher.Invoke(
                        new Action(() =>
                            {
                                // The renamed entry is removed and a new entry with the renamed
                                // path is appended at the end of the list.
                                lstBoxAvailableAPKs.Items.Remove(currentAdd);
                            })
                        );
                    fixedName++;
                    lstBoxAvailableAPKs.Dispatcher.Invoke(
                         new Action(() =>
                             
                             {
                                 lstBoxAvailableAPKs.Items.Add(new ListBoxItem()
                                 {
                                     Tag = currentAddress + @"\" + NewTitle + ".apk",
                                     Content = NewTitle + ".apk"
                                 });
                             })
                        );

                }
                catch (Exception exp)
                {
                    // A failed read or move leaves the original item in the list and moves on to
                    // the next selected file.
                    monitor.TrackException(exp);
                }
            }
        }
        
        /// <summary>
        /// Shows one message box per selected APK with the text from adb.getSDKVersions, using the
        /// file name as the caption. With several items selected, the boxes appear one after
        /// another in selection order.
        /// </summary>
        private void viewSDKReq_Click(object sender, RoutedEventArgs e)
        {
            if (lstBoxAvailableAPKs.SelectedItems.Count > 1)
            {
                foreach (var item in lstBoxAvailableAPKs.SelectedItems)
                {
                    var selLstBoxItem = (ListBoxItem)item;
                    var fI = new FileInfo((string)selLstBoxItem.Tag);
                    MessageBox.Show(adb.getSDKVersions((string)selLstBoxItem.Tag), fI.Name, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                // With one item or none selected, SelectedItem is used, and its Tag is read as the
                // file path.
                var selLstBoxItem = (ListBoxItem)lstBoxAvailableAPKs.SelectedItem;
                var fI = new FileInfo((string)selLstBoxItem.Tag);
                MessageBox.Show(adb.getSDKVersions((string)selLstBoxItem.Tag), fI.Name, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Lists the permissions adb.getPackagePermissions returns for each selected APK, one per
        /// line, in a message box titled with the file name.
        /// </summary>
        private void viewPermissions_Click(object sender, RoutedEventArgs e)
        {
            if (lstBoxAvailableAPKs.SelectedItems.Count > 1)
            {
                foreach (var item in lstBoxAvailableAPKs.SelectedItems)
                {
                    var permissionList = adb.getPackagePermissions(((ListBoxItem)item).Tag.ToString());
                    var sb = new System.Text.StringBuilder();
                    var fI = new FileInfo(((ListBoxItem)item).Tag.ToString());
                    // An empty permission list gives an empty message box.
                    for (int i = 0; i < permissionList.Count; i++)
                    {
                        sb.AppendLine(permissionList[i]);
                    }
                    MessageBox.Show(sb.ToString(), fI.Name);
                }
            }
            else
            {
                var selLstBoxItem = (ListBoxItem)lstBoxAvailableAPKs.SelectedItem;
                var permissionList = adb.getPackagePermissions(selLstBoxItem.Tag.ToString());
                var sb = new System.Text.StringBuilder();
                var fI = new FileInfo(selLstBoxItem.Tag.ToString());
                for (int i = 0; i < permissionList.Count; i++)
                {
                    sb.AppendLine(permissionList[i]);
                }
                MessageBox.Show(sb.ToString(), fI.Name);
            }
        }

        /// <summary>
        /// Enables the Get APKs button whenever the file list has a selected item. When the
        /// selection is cleared, the cast result is null and reading its Tag throws. The empty
        /// catch then leaves the button as it was.
        /// </summary>
        private void lstLocalFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var selectedItem = (ListBoxItem)lstLocalFiles.SelectedItem;
                var dir = new FileInfo(selectedItem.Tag.ToString());
                btnGetAPKs.IsEnabled = true;
                if (txtLocalFilesAdd.Text.Equals("My Computer") && lstLocalFiles.SelectedItem.Equals(null))
                {
                    btnGetAPKs.IsEnabled = false;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Moves one step back: it takes the last entry of PreviouseDirectory, pushes the current
        /// path onto NextDirectory, and reloads lstLocalFiles for the target.
        /// </summary>
        private void btnLocalBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnLocalBack.IsEnabled = false;
                
                // This is -1 when the history is empty, but it is used only inside the guard
                // below.
                var currentIndex = fileBrowsing.PreviouseDirectory.Count - 1;
                if (fileBrowsing.PreviouseDirectory.Count > 0)
                {
                    var currentDir = txtLocalFilesAdd.Text;
                    var targetDir = fileBrowsing.PreviouseDirectory[currentIndex];
                    lstLocalFiles.Items.Clear();
                    // "My Computer" stands for the drive list, which getRoot builds in place of a
                    // folder listing.
                    if (targetDir.Equals("My Computer"))
                    {
                        fileBrowsing.getRoot();
                    }
                    else
                    {
                        fileBrowsing.showLocalFiles(targetDir);
                    }
                    txtLocalFilesAdd.Text = targetDir;
                    // The current path is pushed before the popped entry is removed. For example,
                    // with Previouse [C:\, C:\a] and current C:\a\b, the list shows C:\a,
                    // Previouse becomes [C:\], and C:\a\b is added to the end of NextDirectory.
                    fileBrowsing.NextDirectory.Add(currentDir);
                    fileBrowsing.PreviouseDirectory.RemoveAt(currentIndex);
                    btnLocalForward.IsEnabled = true;
                }
                if (fileBrowsing.PreviouseDirectory.Count == 0)
                {
                    btnLocalBack.IsEnabled = false;
                }
                if (lstLocalFiles.Items.Count > 0)
                {
                    // Selecting the first entry gives the Return key handler a selected item to
                    // open.
                    lstLocalFiles.SelectedIndex = 0;
                }
                btnLocalBack.IsEnabled = true;
            }
            catch (Exception exp)
            {
                monitor.TrackException(exp);
                // The error text, prefixed with "Error:", goes to ShowMessage on a pool thread, so
                // this handler returns without waiting for it.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ShowMessage), "Error:" + exp.Message);
            }
        }

        /// <summary>
        /// Mirrors the back handler: it pops the last NextDirectory entry, pushes the current path
        /// onto PreviouseDirectory, and lists the target folder.
        /// </summary>
        private void btnLocalForward_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnLocalForward.IsEnabled = false;
                
                var currentIndex = fileBrowsing.NextDirectory.Count - 1;
                if (fileBrowsing.NextDirectory.Count > 0)
                {
                    var currentDir = txtLocalFilesAdd.Text;
                    var targetDir = fileBrowsing.NextDirectory[currentIndex];
                    lstLocalFiles.Items.Clear();
                    // Unlike the back handler, the address box is updated before the folder is
                    // listed, and there is no "My Computer" case, so the target is always listed
                    // with showLocalFiles.
                    txtLocalFilesAdd.Text = targetDir;
                    fileBrowsing.PreviouseDirectory.Add(currentDir);
                    fileBrowsing.NextDirectory.RemoveAt(currentIndex);
                    btnLocalBack.IsEnabled = true;
                    fileBrowsing.showLocalFiles(targetDir);
                }
                if (fileBrowsing.NextDirectory.Count == 0)
                {
                    btnLocalForward.IsEnabled = false;
                }
                if (lstLocalFiles.Items.Count > 0)
                {
                    lstLocalFiles.SelectedIndex = 0;
                }
                btnLocalForward.IsEnabled = true;
            }
            catch (Exception exp)
            {
                monitor.TrackException(exp);
                ThreadPool.QueueUserWorkItem(new WaitCallback(ShowMessage), "Error:" + exp.Message);
            }
        }

        /// <summary>
        /// Enables every context-menu item when an APK is selected and disables all of them
        /// otherwise. Thread.Sleep blocks the UI thread for 200 ms before the selection is checked.
        /// </summary>
        private void ContectMenuAPKs_Loaded(object sender, RoutedEventArgs e)
        {
            Thread.Sleep(200);
            if (lstBoxAvailableAPKs.SelectedItem == null)
            {
                foreach (MenuItem item in ContectMenuAPKs.Items)
                {
                    item.IsEnabled = false;
                }
            }
            else
            {
                foreach (MenuItem item in ContectMenuAPKs.Items)
                {
                    item.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Return on a folder entry opens it the same way a double-click does.
        /// </summary>
        private void lstLocalFiles_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (lstLocalFiles.SelectedItem != null)
                {
                    var selectedItem = (ListBoxItem)lstLocalFiles.SelectedItem;
                    if (Directory.Exists(selectedItem.Tag.ToString()))
                    {
                        fileBrowsing.showLocalFiles(selectedItem.Tag.ToString());
                        fileBrowsing.PreviouseDirectory.Add(txtLocalFilesAdd.Text);
                        txtLocalFilesAdd.Text = selectedItem.Tag.ToString();
                        // Opening a new folder starts a new branch, so forward history is dropped
                        // and the Forward button is disabled.
                        fileBrowsing.NextDirectory.Clear();
                        btnLocalBack.IsEnabled = true;
                        btnLocalForward.IsEnabled = false;
                    }
                }
            }
        }

        private void menuItemOpenParent_Click(object sender, RoutedEventArgs e)
        {
            var apkSelcted = (ListBoxItem)lstBoxAvailableAPKs.SelectedItem;
            // Cuts the Tag path at its last backslash, so C:\apks\a.apk gives C:\apks.
            string parent = apkSelcted.Tag.ToString().Substring(0, apkSelcted.Tag.ToString().LastIndexOf(@"\"));
            // Passing a folder path to Process.Start opens that folder in the Windows shell.
            System.Diagnostics.Process.Start(parent);
        }

        /// <summary>
        /// Shows the installing text, collects the selection, and queues install.
        /// </summary>
        private void btnInstallAPK_Click(object sender, RoutedEventArgs e)
        {
            if (AppSettings.Default.EnableAnimation)
            {
                this.BeginStoryboard((Storyboard)this.Resources["SearchProgress"]);
            }
            blkProgress.Text = GlobalVariables.GetUIString("Header_Installing");
            // collectSelectedAPKs() must run before install is queued. It fills APKsToInstall and APKsTitle from
            // the current selection on the UI thread and then sets startInstall, which the worker
            // waits for.
            collectSelectedAPKs();
            ThreadPool.QueueUserWorkItem(new WaitCallback(install));
            // After queuing, this records the first selected item's path and index in APKDir and
            // SelectedAPKFlag.
            var si = (ListBoxItem)lstBoxAvailableAPKs.SelectedItem;
            APKDir = (string)si.Tag;
            SelectedAPKFlag = lstBoxAvailableAPKs.SelectedIndex;
        }

        /// <summary>
        /// Holds the device folder set by the radio buttons ("/system/app/" or "/data/app/"), which
        /// install passes to adb.InstallAPK.
        /// </summary>
        public string APKInstallAddress
        {
            get { return _APKInstallAddress; }
            set { _APKInstallAddress = value; }
        }

        /// <summary>
        /// Pool-thread worker that installs each path in APKsToInstall in order, updating the
        /// progress text after each one and showing the finished text at the end.
        /// </summary>
        private void install(object t)
        {
            string APKName = "";
            // Polls every 500 ms until collectSelectedAPKs() has set startInstall, so the worker never reads the
            // install lists before they are filled.
            while (!startInstall)
            {
                Thread.Sleep(500);
            }
            for (int i = 0; i < APKsToInstall.Count; i++)
            {
                // A file name is passed only when flag 0 ("/system/app/") is chosen, where the
                // name comes from APKsTitle, for example "foo.apk". With flag 1, APKName stays the
                // empty string it started as.
                if (APKInstallAddressFlag == 0)
                {
                    if (APKsTitle != null)
                    {
                        APKName = APKsTitle[i];
                    }
                }
                adb.InstallAPK(APKsToInstall[i], APKInstallAddress, APKInstallAddressFlag, APKName);
                blkProgress.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        blkProgress.Text = GlobalVariables.GetUIString("Header_Installing")
                            + " " + i + "/" + APKsToInstall.Count;
                    })
                    );
            }
            // Waits a second after the last install before showing the finished text.
            Thread.Sleep(1000);
            blkProgress.Dispatcher.BeginInvoke(
                    new Action(() =>
                {
                    blkProgress.Text = GlobalVariables.GetUIString("Header_FinishedInstallingApp");
                })
                    );
            if (AppSettings.Default.EnableAnimation)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["SearchDone"]);
                }));
            }
        }

        /// <summary>
        /// Builds new path and title lists from the current selection, so each click replaces the
        /// previous lists instead of adding to them. Titles are file names only, taken from each
        /// Tag path.
        /// </summary>
        private void collectSelectedAPKs()
        {
            APKsToInstall = new List<string>();
            APKsTitle = new List<string>();
            foreach (var item in lstBoxAvailableAPKs.SelectedItems)
            {
                var selItem = (ListBoxItem)item;
                APKsToInstall.Add((string)selItem.Tag);
                var fileAdd = new FileInfo((string)selItem.Tag);
                APKsTitle.Add(fileAdd.Name);
            }
            startInstall = true;
        }

        /// <summary>
        /// Pool-thread worker that fills lstAPKFileList with .apk paths under the given folder,
        /// counts them in balance, and then hands them to showAvailableAPKs on the UI thread.
        /// </summary>
        private void checkForApks(object locationToCheckIn)
        {
            try
            {
                var MainDirs = Directory.GetDirectories(locationToCheckIn.ToString()).ToList();
                lstAvailableAPKsTitle = new List<string>();
                lstErrors = new List<string>();
                lstAPKFileList = new List<string>();
                blkSearchErrors.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        blkSearchErrors.Text = GlobalVariables.GetUIString("Error_ErrorNull")
                            + " " + GlobalVariables.GetUIString("Error_Null");
                    })
                    );
                blkProgress.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        blkProgress.Text = "";
                    })
                    );
                int balance = 0;
                // A folder with no subfolders is searched only at its top level. This branch does
                // not fill lstAvailableAPKsTitle.
                if (MainDirs.Count == 0)
                {
                    var dirApks = Directory.EnumerateFiles(locationToCheckIn.ToString(), "*.apk");
                    foreach (string dirApk in dirApks)
                    {
                        lstAPKFileList.Add(dirApk);
                        balance++;
                        blkProgress.Dispatcher.Invoke(
                            new Action(() =>
                            {
                                blkProgress.Text = GlobalVariables.GetUIString("Header_SearchingForAPKFiles")
                                + " " + locationToCheckIn;
                            }),
                            TimeSpan.FromMilliseconds(0), System.Windows.Threading.DispatcherPriority.Background
                            );
                    }
                }
                else
                {
                    // The root is searched last. Its recursive search also covers every subfolder
                    // already searched, so only its own top-level files are new, and the Contains
                    // check below skips the rest.
                    MainDirs.Add(locationToCheckIn.ToString());
                    for (int i = 0; i < MainDirs.Count; i++)
                    {
                        // Each folder has its own try, so an error in one subtree is recorded in
                        // lstErrors and the search goes on with the next folder. EnumerateFiles is
                        // lazy, so it can throw partway through the foreach, and paths added
                        // before that stay in the list.
                        try
                        {
                            this.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    blkProgress.Text = GlobalVariables.GetUIString("Header_SearchingForAPKFiles")
                                        + " " + locationToCheckIn + " " + i + "/" + MainDirs.Count;
                                })
                                );
                            // SearchOption.AllDirectories walks every level below MainDirs[i], not
                            // just its direct files.
                            var sonDirs = Directory.EnumerateFiles(MainDirs[i], "*.apk", SearchOption.AllDirectories);
                            foreach (var item in sonDirs)
                            {
                                if (!lstAPKFileList.Contains(item))
                                {
                                    lstAPKFileList.Add(item);
                                    FileInfo tempfi = new FileInfo(item);
                                    lstAvailableAPKsTitle.Add(tempfi.Name);
                                    balance++;
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            monitor.TrackException(exp);
                            blkSearchErrors.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    blkSearchErrors.Text = GlobalVariables.GetUIString("Label_ErrorsFound");
                                })
                                );
                            lstErrors.Add(exp.Message);
                        }
                    }
                }
                // This message box is shown from the worker thread and blocks it, so the list is
                // filled and the SearchDone storyboard starts only after the user closes it.
                // balance counts new paths, for example 12 if 12 distinct files were found.
                MessageBox.Show(GlobalVariables.GetUIString("Header_SearchDone") + " " + balance, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                if (lstAPKFileList.Count > 0)
                {
                    // Passes the lists to showAvailableAPKs, which runs on the UI thread because
                    // it adds ListBoxItems.
                    lstBoxAvailableAPKs.Dispatcher.BeginInvoke(new Action<List<string>, List<string>>(showAvailableAPKs), lstAPKFileList, lstAvailableAPKsTitle);
                }
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        this.BeginStoryboard((Storyboard)this.Resources["SearchDone"]);
                    })
                    );
            }
            catch (System.UnauthorizedAccessException) //Security exception
            {
                blkProgress.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        blkProgress.Text = GlobalVariables.GetUIString("Error_SearchTerminated");
                    })
                    );
                if (AppSettings.Default.EnableAnimation)
                { this.Dispatcher.BeginInvoke((Action)(() =>
                { //stop Animation
                    this.BeginStoryboard((Storyboard)this.Resources["SearchDone"]);
                })); }
            }
            catch (Exception exp)
            {
                // Other failures are only tracked. The SearchDone storyboard does not run on this
                // path.
                monitor.TrackException(exp);
            }
        }

        /// <summary>
        /// Adds one item per path, with the file name as Content and the full path as Tag. Every
        /// other handler reads the Tag back as the file path.
        /// </summary>
        private void showAvailableAPKs(List<string> APKDir, List<string> APKTitle)
        {
            for (int i = 0; i < APKDir.Count; i++)
            {
                var ApkName = new FileInfo(APKDir[i]);
                lstBoxAvailableAPKs.Items.Add(new ListBoxItem()
                {
                    Content = ApkName.Name,
                    Tag = APKDir[i]
                });
            }
        }

        /// <summary>
        /// Selects the "/system/app/" target with flag 0, which makes install pass file names to
        /// adb.InstallAPK, and disables the external-install button.
        /// </summary>
        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {
            APKInstallAddress = "/system/app/";
            APKInstallAddressFlag = 0;
            // Any exception from setting the button, for example if its field is still null, is
            // swallowed so the target change still stands.
            try
            {
                btnInstallExternal.IsEnabled = false;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Selects the "/data/app/" target with flag 1, where no file name is passed, and enables
        /// the external-install button.
        /// </summary>
        private void radioButton2_Checked(object sender, RoutedEventArgs e)
        {
            APKInstallAddress = "/data/app/";
            APKInstallAddressFlag = 1;
            try
            {
                btnInstallExternal.IsEnabled = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens a double-clicked folder the same way the Return key handler does.
        /// </summary>
        private void lstLocalFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var cLocalFiles = (ListBoxItem)lstLocalFiles.SelectedItem;
                if (Directory.Exists(cLocalFiles.Tag.ToString()))
                {
                    fileBrowsing.showLocalFiles(cLocalFiles.Tag.ToString());
                    fileBrowsing.PreviouseDirectory.Add(txtLocalFilesAdd.Text);
                    txtLocalFilesAdd.Text = cLocalFiles.Tag.ToString();
                    fileBrowsing.NextDirectory.Clear();
                    btnLocalBack.IsEnabled = true;
                    btnLocalForward.IsEnabled = false;
                }
            }
            catch (Exception exp)
            {
                monitor.TrackException(exp);
                MessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// Clears the APK selection and disables the install button.
        /// </summary>
        private void chkSearchDefaultDir_Unchecked(object sender, RoutedEventArgs e)
        {
            lstBoxAvailableAPKs.SelectedIndex = -1;
            btnInstallAPK.IsEnabled = false;
        }

        /// <summary>
        /// Selects every found APK.
        /// </summary>
        private void chkSearchDefaultDir_Checked(object sender, RoutedEventArgs e)
        {
            lstBoxAvailableAPKs.SelectAll();
        }

        /// <summary>
        /// Opens the Errors window with the messages gathered by the last search. Before any
        /// search, lstErrors is null, so reading Count throws and the catch shows the no-errors
        /// message instead.
        /// </summary>
        private void blkSearchErrors_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lstErrors.Count > 0)
                {
                    var winSearchErrors = new Errors(lstErrors);
                    winSearchErrors.ShowDialog();
                }
            }
            catch (Exception)
            {
                MessageBox.Show(
                GlobalVariables.GetUIString("Header_NoErrorsFound"), "Error Manager",
                      MessageBoxButton.OK,
                      MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// InstallAppsFlag switches between 0 and 1. Each click plays the matching storyboard and
        /// changes the button label.
        /// </summary>
        private void btnAPkManager_Click(object sender, RoutedEventArgs e)
        {
            if (InstallAppsFlag.Equals(0))
            {
                this.BeginStoryboard((Storyboard)this.Resources["InstallApk"]);
                btnInstallApk2.Label = GlobalVariables.GetUIString("Header_Done");
                InstallAppsFlag = 1;
            }
            else
            {
                btnInstallApk2.Label = GlobalVariables.GetUIString("Header_InstallApps");
                InstallAppsFlag = 0;
                this.BeginStoryboard((Storyboard)this.Resources["DoneInstalling"]);
            }
        }

        private void TabItem_GotFocus_2(object sender, RoutedEventArgs e)
        {
            ribbon1.SelectedIndex = 0;
        }

        private void tabFileMan_GotFocus(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 1;
        }

        /// <summary>
        /// FastbootIMGDir changes only when the text contains ".img". Clearing the box, or typing
        /// any other text, leaves the last image path in place.
        /// </summary>
        private void txtCurrentFastBootFile_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCurrentFastBootFile.Text.Contains(".img"))
            {
                FastbootIMGDir = txtCurrentFastBootFile.Text;
            }
        }

        /// <summary>
        /// If the dialog is cancelled, FileName is empty. The box then shows "", and FastbootIMGDir
        /// keeps its old value.
        /// </summary>
        private void button1_Click1(object sender, RoutedEventArgs e)
        {
            var ofd = new OpenFileDialog();
            ofd.Filter = "IMG Files|*.img";
            ofd.ShowDialog();
            txtCurrentFastBootFile.Text = ofd.FileName;
        }

        private void button3_Click1(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(FlashFile));
        }

        /// <summary>
        /// Pool-thread worker that flashes FastbootIMGDir to FastbootFlashPartition when both are
        /// set and the device is in fastboot. The checks after it are independent, so one run can
        /// append several messages, for example both the missing-image and the no-device errors.
        /// </summary>
        private void FlashFile(object obj)
        {
            if (FastbootIMGDir != null && FastbootFlashPartition != null && adb.AndroidDevice().State == DeviceState.FASTBOOT)
            {
                richTextBox1.Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        richTextBox1.AppendText(GlobalVariables.GetUIString("Header_FlashProcessStarted") + " \n");
                    }));
                // adb.FlashIMGFile blocks this worker, and its returned text is appended to the
                // log as it is.
                var temp = adb.FlashIMGFile(FastbootIMGDir, FastbootFlashPartition);
                richTextBox1.Dispatcher.BeginInvoke(new Action(() =>
                {
                    richTextBox1.AppendText(temp + "\n");
                }));
            }
            if (FastbootIMGDir == null)
            {
                richTextBox1.Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        richTextBox1.AppendText(GlobalVariables.GetUIString("Error_SelectIMGToFlash") + " \n");
                    }));
            }
            if (FastbootFlashPartition == null)
            {
                richTextBox1.Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        richTextBox1.AppendText(GlobalVariables.GetUIString("Error_SelectPartitionToFlash") + " \n");
                    }));
            }
            // adb.AndroidDevice() is queried again here, so the state can differ from the check
            // above.
            if (adb.AndroidDevice().State != DeviceState.FASTBOOT)
            {
                richTextBox1.Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        richTextBox1.AppendText(GlobalVariables.GetUIString("Error_NoDeviceInFastbootMode") + "\n");
                    }));
            }
        }

        /// <summary>
        /// The selected ComboBoxItem's Tag becomes the partition name for flashing. A null
        /// selection throws and is ignored, which keeps the previous partition.
        /// </summary>
        private void comboBox2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var comboItem = (ComboBoxItem)comboBox2.SelectedItem;
                FastbootFlashPartition = comboItem.Tag.ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same as the flash combo, but it sets the partition that ErasePartition uses.
        /// </summary>
        private void comboBox3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var comboItem = (ComboBoxItem)comboBox3.SelectedItem;
                FastbootErasePartition = comboItem.Tag.ToString();
            }
            catch (Exception) { }
        }

        private void button6_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ErasePartition));
        }

        /// <summary>
        /// Pool-thread worker that erases FastbootErasePartition only when the device is in
        /// fastboot, writing either adb's output or an error to the log.
        /// </summary>
        private void ErasePartition(object obj)
        {
            if (adb.AndroidDevice().State == DeviceState.FASTBOOT)
            {
                richTextBox1.Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        richTextBox1.AppendText(GlobalVariables.GetUIString("Header_EraseProcessStarted") + "\n");
                    }));
                if (FastbootErasePartition != null)
                {
                    var temp = adb.ErasePartition(FastbootErasePartition);
                    richTextBox1.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        richTextBox1.AppendText(temp + "\n");
                    }));
                }
                else
                {
                    richTextBox1.Dispatcher.BeginInvoke(new Action(
                        () =>
                        {
                            richTextBox1.AppendText(GlobalVariables.GetUIString("Error_SelectPartitionToErase") + "\n");
                        }));
                }
            }
            else
            {
                richTextBox1.Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        richTextBox1.AppendText(GlobalVariables.GetUIString("Error_NoDeviceInFastbootMode") + "\n");
                    }));
            }
        }

        /// <summary>
        /// Keeps CustomCommand in step with the text box on every keystroke.
        /// </summary>
        private void textBox3_TextChanged(object sender, TextChangedEventArgs e)
        {
            CustomCommand = textBox3.Text;
        }

        private void textBox3_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                PrepareCustomCommand();
            }
        }

        /// <summary>
        /// Runs on the UI thread. On the first call it removes the entry lstCustomCommands starts
        /// with, then sets lstCommandsFlag so that removal happens only once.
        /// </summary>
        private void PrepareCustomCommand()
        {
            if (lstCommandsFlag == 0)
            {
                lstCustomCommands.Items.RemoveAt(0);
                lstCommandsFlag++;
            }
            if (adb.AndroidDevice().State == DeviceState.FASTBOOT)
            {
                // The command is added to the history only when a fastboot device is present, and
                // the command itself runs on a pool thread.
                lstCustomCommands.Items.Add(CustomCommand);
                richTextBox1.AppendText(GlobalVariables.GetUIString("Header_ExecutingFastbootCommand") + "\n");
                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteCustomCommand));
            }
            else
            {
                richTextBox1.AppendText(GlobalVariables.GetUIString("Error_NoDeviceInFastbootMode") + "\n");
            }
        }

        private void ExecuteCustomCommand(object obj)
        {
            // Lowercases the whole command and removes every "fastboot" in it, so "fastboot
            // Reboot" becomes " reboot". The field is read when the worker runs, so an edit made
            // after queuing changes the command that runs.
            if (CustomCommand.ToLower().Contains("fastboot"))
            {
                CustomCommand = CustomCommand.ToLower().Replace("fastboot", "");
            }
            var temp = adb.CustomFastbootCommand(CustomCommand);
            richTextBox1.Dispatcher.BeginInvoke(new Action(() =>
            {
                richTextBox1.AppendText(temp + "\n");
            }));
        }

        private void btnExecuteCommand_Click(object sender, RoutedEventArgs e)
        {
            PrepareCustomCommand();
        }

        private void tabApkMan_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabControl1.SelectedIndex = 3;
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Passes the directory tree, an empty string, and the shown address to
            // startNavigation.
            startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text);
        }
    }
}
