/*
 * Handles window events for editing build property entries, browsing and acting on the device file
 * list, and launching tar, log, file-editing and shortcut tasks. The build property handlers share
 * buildPropFlag: the add and edit buttons set it, and btnSaveNewBuildValue reads it to choose
 * between adding and overwriting before re-listing keys into lstBuilds through buildpropManager.
 * The file list handlers treat blkCurrentAddress.Text as the current device directory and each
 * ListBoxItem's Tag as an entry name, joining the two into device paths, with ParentDirs acting as
 * the Back stack. Long-running steps are queued on the thread pool, where they poll
 * AppSettings.Default.isInitDone every 500 ms until it turns true, and they hand UI work back
 * through Dispatcher.BeginInvoke. The grdMessages grid holds one message control at a time,
 * because each method that shows one first removes child 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using IWshRuntimeLibrary;
using DroidManager.Core.Classes.Base;
using DroidManager.Custom_Controls;

namespace DroidManager
{
    public partial class DeviceRomManagement : Window
    {
        /// <summary>
        /// Starts the closing storyboard first, then acts on buildPropFlag: 0 adds a new key unless
        /// it already exists, and 1 overwrites the key named in the title box. Any other flag value
        /// only runs the storyboard.
        /// </summary>
        private void btnSaveNewBuildValue_Click(object sender, RoutedEventArgs e)
        {
            BeginStoryboard((Storyboard)Resources["DoneAddingNewBuildValue"]);
            switch (buildPropFlag)
            {
                case 0:
                    // A duplicate key shows a warning and returns with both text boxes still
                    // filled, although the storyboard has already started.
                    if (buildpropManager.KeyExists(txtNewBuildTitle.Text))
                    {
                        MessageBox.Show(GlobalVariables.GetUIString("Error_BuildKeyIncluded"),
                            "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    else
                    {
                        // The two-argument SaveValues adds the pair, and getKeys then re-fills
                        // lstBuilds so the new key appears.
                        buildpropManager.SaveValues(txtNewBuildTitle.Text, txtNewBuildValue.Text);
                        buildpropManager.getKeys(lstBuilds);
                        txtNewBuildTitle.Text = ""; txtNewBuildValue.Text = "";
                    }
                    break;

                case 1:
                    // The key sent to EditExisting is whatever the title box holds now. Edit mode
                    // fills that box from the selected item, but the user can still change it
                    // before saving.
                    buildpropManager.EditExisting(txtNewBuildTitle.Text, txtNewBuildValue.Text);
                    buildpropManager.SaveValues();
                    buildpropManager.getKeys(lstBuilds);
                    txtNewBuildTitle.Text = "";
                    txtNewBuildValue.Text = "";
                    break;
            }
        }

        private void btnResetBuildFields_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtNewBuildValue.Foreground = Brushes.Silver;
                txtNewBuildValue.FontStyle = FontStyles.Italic;
                txtNewBuildTitle.Foreground = Brushes.Silver;
                txtNewBuildTitle.FontStyle = FontStyles.Italic;
                // Restores the grey italic placeholder text. Save stays disabled until one of the
                // two fields gets focus (txtNewBuildValue_GotFocus).
                txtNewBuildValue.Text = "debug.sf.hw=1\n" +
                                            "dalvik.vm.heapsize=48m";
                txtNewBuildTitle.Text = "General Performance";
                btnSaveNewBuildValue.IsEnabled = false;
            }
            catch (Exception ex)
            {
                // Errors while restyling or refilling the boxes are only tracked and never shown
                // to the user.
                monitor.TrackException(ex);
            }
        }

        /// <summary>
        /// Flag 0 makes the next save check for a duplicate key before adding.
        /// </summary>
        private void btnNewBuildValue_Click_1(object sender, RoutedEventArgs e)
        {
            BeginStoryboard((Storyboard)Resources["AddNewBuildValue"]);
            buildPropFlag = 0;
        }

        private void btnCancelNewBuild_Click(object sender, RoutedEventArgs e)
        {
            BeginStoryboard((Storyboard)Resources["DoneAddingNewBuildValue"]);
            // buildPropFlag is left as it is, because the add and edit buttons set it again before
            // the panel is next used.
            txtNewBuildTitle.Text = ""; txtNewBuildValue.Text = "";
        }

        private void btnEditBuildValue_Click_1(object sender, RoutedEventArgs e)
        {
            // Together the two tests accept exactly one selected item. Both zero and several
            // selected items fall through to the warning.
            if (lstBuilds.SelectedItems.Count <= 1 && lstBuilds.SelectedItems.Count != 0)
            {
                ListBoxItem selectedBuild = (ListBoxItem)lstBuilds.SelectedItem;
                // Switches from the grey italic placeholder style to normal black, so the loaded
                // key and value read as real data.
                txtNewBuildTitle.Foreground = Brushes.Black;
                txtNewBuildTitle.FontStyle = FontStyles.Normal;
                txtNewBuildValue.Foreground = Brushes.Black;
                txtNewBuildValue.FontStyle = FontStyles.Normal;
                BeginStoryboard((Storyboard)Resources["AddNewBuildValue"]);
                buildPropFlag = 1;
                // The title comes from the item's Content, and the value is then looked up by that
                // same key. Flag 1 makes the next save overwrite the key instead of adding it.
                txtNewBuildTitle.Text = selectedBuild.Content.ToString();
                txtNewBuildValue.Text = buildpropManager.getSpecificValue(txtNewBuildTitle.Text);
            }
            else { MessageBox.Show(GlobalVariables.GetUIString("Error_SelectItemToEdit"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning); }
        }

        private void btnDeleteBuildValue_Click_1(object sender, RoutedEventArgs e)
        {
            // Uses the same exactly-one-selected test as edit. The key named by the item's Content
            // is deleted without a confirmation prompt, and the list is then rebuilt.
            if (lstBuilds.SelectedItems.Count <= 1 && lstBuilds.SelectedItems.Count != 0)
            {
                ListBoxItem selectedBuild = (ListBoxItem)lstBuilds.SelectedItem;
                buildpropManager.DeleteKey(selectedBuild.Content.ToString());
                buildpropManager.getKeys(lstBuilds);
            }
            else { MessageBox.Show(GlobalVariables.GetUIString("Error_OneItemAtaTime"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning); }
        }        

        private void lstBuilds_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click and the Return key both forward to one shared handler, with the
            // window as sender.
            button1_Click(this, new RoutedEventArgs());
        }

        private void lstBuilds_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                button1_Click(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Handles Return, Back, Delete and F5 on the file list. e.Handled is set true for every
        /// key, so the list never applies its own default key handling.
        /// </summary>
        private void treeDirectoryMap_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    DeviceNavigation();
                }
                if (e.Key == Key.Back)
                {
                    // contin prevents re-entry while a Back navigation is running. It is set back
                    // to true after the press, at the root too, and by the catch below when it fails.
                    if (contin)
                    {
                        contin = false;
                        if (blkCurrentAddress.Text != "/")
                        {
                            // Back pops the top of ParentDirs, the directory saved before moving
                            // down. For example, with ParentDirs ["/", "/sdcard/"] and address
                            // "/sdcard/Download/", lastDir is "/sdcard/", the address shows
                            // "/sdcard/Download/.." while loading, then shows "/sdcard/", and
                            // ParentDirs becomes ["/"].
                            string lastDir = ParentDirs[ParentDirs.Count - 1];
                            blkCurrentAddress.Text = blkCurrentAddress.Text + "..";
                            blkStatus.Text = GlobalVariables.GetUIString("Label_LoadingDirectory") + " " + lastDir;
                            startNavigation(treeDirectoryMap, "", lastDir);
                            // The entry is removed only after startNavigation returns. If
                            // navigation throws, the entry stays on the stack and the catch
                            // reloads the current address instead.
                            ParentDirs.RemoveAt(ParentDirs.Count - 1);
                            blkCurrentAddress.Text = lastDir;
                            // lastSelectedItem moves the items view back to a stored position
                            // after the parent listing loads.
                            treeDirectoryMap.Items.MoveCurrentToPosition(lastSelectedItem);
                            treeDirectoryMap.Items.Refresh();
                        }
                        contin = true;
                    }
                }
                if (e.Key == Key.Delete)
                {
                    // With nothing selected, item is null and the Tag access throws, which sends
                    // control to the catch block's reload.
                    ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;
                    if (item.Tag.ToString().EndsWith("/"))
                    {
                        // Folders whose full path contains "/system/" or "/data/" are refused.
                        // Files are deleted regardless of where they are.
                        if ((blkCurrentAddress.Text + item.Tag).Contains("/system/") || (blkCurrentAddress.Text + item.Tag).Contains("/data/"))
                        {
                            MessageBox.Show(GlobalVariables.GetUIString("Error_FailedToDeleteSystemFolder"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            DeleteSelectedItem_Click2(this, new RoutedEventArgs());
                        }
                    }
                    else
                    {
                        DeleteSelectedItem_Click2(this, new RoutedEventArgs());
                    }
                }
                if (e.Key == Key.F5)
                {
                    startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text);
                }
            }
            catch (Exception ex) 
            {
                // Logs the error, releases the Back lock so later presses work, and reloads the
                // current directory so the list matches the device again.
                monitor.TrackException(ex);
                contin = true;
                startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text); 
            }
            e.Handled = true;
        }

        private void treeDirectoryMap_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown runs before KeyDown. Ctrl+P opens properties and Ctrl+V pastes, with
            // either Ctrl key accepted. The event is not marked handled, so KeyDown still receives
            // P or V.
            if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                if (e.Key == Key.P)
                {
                    Properties_Click(this, new RoutedEventArgs());
                }
            }
            if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                if (e.Key == Key.V)
                {
                    pasteFromClip_Click(this, new RoutedEventArgs());
                }
            }
        }
        
        private void btnCreateTarFile_Click_1(object sender, RoutedEventArgs e)
        {
            if (grdMessages.Children.Count > 0) { grdMessages.Children.RemoveAt(0); }
            // The TarCreation control collects the tar name and address. The sender, a ribbon menu
            // item, is passed through to ContinueTarCreation, which reads its Tag.
            grdMessages.Children.Add(new TarCreation(adb) { VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Center });
            ThreadPool.QueueUserWorkItem(new WaitCallback(WaitForTarCreation), sender);
        }

        private void WaitForTarCreation(Object obj)
        {
            // The flag is reset and saved before the message is shown, so a true value left over
            // from an earlier task cannot end the wait at once.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            this.Dispatcher.BeginInvoke((Action)(() => BeginStoryboard((Storyboard)Resources["ShowMessage"])));

            while (!AppSettings.Default.isInitDone) { System.Threading.Thread.Sleep(500); }
            // Both callbacks are queued at the same priority, so they run in order: tar creation
            // starts first, and the hide storyboard follows.
            this.Dispatcher.BeginInvoke((Action)(() => ContinueTarCreation(obj)));
            this.Dispatcher.BeginInvoke((Action)(() => BeginStoryboard((Storyboard)Resources["HideMessage"])));
        }

        private void ContinueTarCreation(object sender)
        {
            // Builds one full device path per selected item, for example "/sdcard/" + "Music/"
            // gives "/sdcard/Music/". Several selected items all go into a single tar.
            List<string> fileLoc = new List<string>();
            RibbonMenuItem menuItem = (RibbonMenuItem)sender;
            foreach (ListBoxItem li in treeDirectoryMap.SelectedItems)
            {
                fileLoc.Add(blkCurrentAddress.Text + li.Tag.ToString());
            }
            // Relies on the TarCreation control still being child 0 of grdMessages. If another
            // control has replaced it, this cast throws.
            TarCreation tarController = (TarCreation)grdMessages.Children[0];
            if (tarController.Abort == false)
            {
                Process tarProcess;
                // Menu item Tag "0" or "1" is passed to CreateTarFile as the mode. Any other Tag
                // produces no process, and nothing further happens.
                switch (menuItem.Tag.ToString())
                {
                    case "0":
                        tarProcess = adb.CreateTarFile(tarController.TarAddress, tarController.TarName, fileLoc, 0);
                        break;

                    case "1":
                        tarProcess = adb.CreateTarFile(tarController.TarAddress, tarController.TarName, fileLoc, 1);
                        break;

                    default:
                        tarProcess = null;
                        break;
                }
                if (tarProcess != null)
                {
                    // Waits for the tar process on another pool thread, so the UI thread stays
                    // free until the listing can be reloaded.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WaitForExit), tarProcess);
                }
            }
        }

        private void WaitForExit(Object obj)
        {
            Process TarProcessWaiter = (Process)obj;
            TarProcessWaiter.WaitForExit();
            // Reloads the current directory once the process exits, so the new tar file shows in
            // the list.
            this.Dispatcher.BeginInvoke((Action)(() => startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text)));                
        }

        private void btnViewTar_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem selectedItem = (ListBoxItem)treeDirectoryMap.SelectedItem;
            ViewTarGrid(selectedItem.Tag.ToString());

            // The ViewTar control is added on the UI thread before the wait starts, so it is in
            // place before the flag can be set.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ShowViewTarControl));
        }

        private void ViewTarGrid(string TarName)
        {
            if (grdMessages.Children.Count > 0) { grdMessages.Children.RemoveAt(0); }
            grdMessages.Children.Add(new ViewTar(adb, blkCurrentAddress.Text, TarName) { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
        }
        
        private void ShowViewTarControl(Object obj)
        {
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            this.Dispatcher.BeginInvoke((Action)(() => BeginStoryboard((Storyboard)Resources["ShowMessage"])));

            while (!AppSettings.Default.isInitDone) { System.Threading.Thread.Sleep(500); }
            // Once the flag turns true, the current directory is reloaded, because the tar view
            // may have changed files there.
            this.Dispatcher.BeginInvoke((Action)(() => startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text)));
            this.Dispatcher.BeginInvoke((Action)(() => BeginStoryboard((Storyboard)Resources["HideMessage"])));
        }

        /// <summary>
        /// Enables ribbon buttons based on the selected entry's Tag. A null selection makes Tag
        /// access throw inside both try blocks. The first catch ignores it and leaves tag null, and
        /// the second catch disables a fixed set of buttons.
        /// </summary>
        private void treeDirectoryMap_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem tag = null;
            try
            {
                tag = (ListBoxItem)treeDirectoryMap.SelectedItem;
                // Contains rather than EndsWith, so "backup.tar.gz" also enables viewing and
                // extracting. Nothing in this block turns the two buttons off again.
                if (tag.Tag.ToString().Contains(".tar"))
                {
                    ribBtnViewTar.IsEnabled = ribBtnExtractTar.IsEnabled = true;
                }
            }
            catch (Exception) { }
            try
            {
                // The "||" short-circuits at index -1, so a null tag is not read here. The ".."
                // parent entry disables every file action.
                if (treeDirectoryMap.SelectedIndex == -1 || tag.Tag.ToString().Equals(".."))
                {
                    ribCopyToPC.IsEnabled = ribBtnProperites.IsEnabled = ribBtnMoveMaster.IsEnabled = ribBtnCreateTarFile.IsEnabled = ribBtnViewTar.IsEnabled = ribBtnExtractTar.IsEnabled = ribBtnDeleteItem.IsEnabled = ribBtnModuleFromDevice.IsEnabled = contCreateShortcut.IsEnabled = false;
                }
                else
                {
                    ribCopyToPC.IsEnabled = ribBtnProperites.IsEnabled = ribBtnMoveMaster.IsEnabled = ribBtnCreateTarFile.IsEnabled = ribBtnDeleteItem.IsEnabled = contCreateShortcut.IsEnabled = true;
                }

                // Folders end in "/": they cannot be hex-viewed or edited, but they can get a
                // desktop shortcut. Files get the opposite, which overrides the shortcut state set
                // just above.
                if (tag.Tag.ToString().EndsWith("/"))
                {
                    ribBtnHexEditing.IsEnabled = ribBtnEditFile.IsEnabled = false;
                    contCreateShortcut.IsEnabled = true;
                }
                else
                {
                    ribBtnHexEditing.IsEnabled = ribBtnEditFile.IsEnabled = true;
                    contCreateShortcut.IsEnabled = false;
                }

                // Only kernel module files ending in ".ko" enable the module button.
                if (tag.Tag.ToString().EndsWith(".ko"))
                {
                    ribBtnModuleFromDevice.IsEnabled = true;
                }
                else
                {
                    ribBtnModuleFromDevice.IsEnabled = false;
                }
            }
            catch (Exception) { ribCopyToPC.IsEnabled = ribBtnProperites.IsEnabled = ribBtnEditFile.IsEnabled = ribBtnMoveMaster.IsEnabled = ribBtnCreateTarFile.IsEnabled = ribBtnDeleteItem.IsEnabled = false; }
        }
        
        private void lstDeviceApps_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press that leaves no mouse capture within the list clears its selection,
            // which then raises SelectionChanged.
            if (!lstDeviceApps.IsMouseCaptureWithin)
            {
                lstDeviceApps.SelectedIndex = -1;
            }
        }

        private void txtBuildProp_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text counts as empty, so Save stays disabled for it.
            if (txtBuildProp.Text.Trim().Length == 0)
            {
                ribBtnSaveBuildChanges.IsEnabled = false;
            }
            else
            {
                ribBtnSaveBuildChanges.IsEnabled = true;
            }
        }

        private void lstBuilds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstBuilds.SelectedIndex == -1)
            {
                // Add is tied to the selection together with Delete and Edit, so it is disabled
                // while no build key is selected.
                ribBtnAddNewBuildValue.IsEnabled = ribBtnDeleteBuildValue.IsEnabled = ribBtnEditBuildValue.IsEnabled = false;
            }
            else
            {
                ribBtnAddNewBuildValue.IsEnabled = ribBtnDeleteBuildValue.IsEnabled = ribBtnEditBuildValue.IsEnabled = true;
            }
        }

        private void lstBuilds_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!lstBuilds.IsMouseCaptureWithin)
            {
                lstBuilds.SelectedIndex = -1;
            }
        }

        private void lstBuilds_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs only when the list loads. Items added or removed later do not update the
            // select-all box through this handler.
            if (lstBuilds.Items.Count > 0)
            {
                ribChkSelectAllBuildValues.IsEnabled = true;
            }
            else
            {
                ribChkSelectAllBuildValues.IsEnabled = false; 
            }
        }

        private void lstinitD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Save, delete and preview follow the init.d list selection together.
            if (lstinitD.SelectedIndex == -1)
            {
                ribBtnSaveInitChanges.IsEnabled = ribBtnDeleteInitFile.IsEnabled = ribBtnPreviewInitFile.IsEnabled = false;
            }
            else
            {
                ribBtnSaveInitChanges.IsEnabled = ribBtnDeleteInitFile.IsEnabled = ribBtnPreviewInitFile.IsEnabled = true;
            }
        }

        private void lstinitD_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!lstinitD.IsMouseCaptureWithin)
            {
                lstinitD.SelectedIndex = -1;
            }
        }

        private void txtInitFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Create is enabled only while ribTxtInitFileTitle holds non-whitespace text.
            if (ribTxtInitFileTitle.Text.Trim().Length > 0)
            {
                ribBtnCreateInitFile.IsEnabled = true;
            }
            else
            {
                ribBtnCreateInitFile.IsEnabled = false;
            }
        }

        private void ribBtnSuggestorRequest_Click(object sender, RoutedEventArgs e)
        {
            // Opens the suggestions page with the default handler. A failure to start it is
            // silently ignored.
            try { Process.Start("http://suggestions.example/"); }
            catch (Exception) { }
        }

        private void ribBtnReportIssue_Click(object sender, RoutedEventArgs e)
        {
            Report_Issue problemSender = new Report_Issue();
            // ShowDialog blocks this window until the report dialog closes.
            problemSender.ShowDialog();
        }

        private void ribBtnExtractTar_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem selectedItem = (ListBoxItem)treeDirectoryMap.SelectedItem;
            List<string> extractApparatus = new List<string>();
            // The list is ordered: index 0 holds the tar name and index 1 holds the current
            // directory, both captured at click time. For example, ["backup.tar", "/sdcard/"].
            extractApparatus.Add(selectedItem.Tag.ToString());
            extractApparatus.Add(blkCurrentAddress.Text);
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartExtraction), extractApparatus);
        }

        private void StartExtraction(Object obj)
        {
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            List<string> CommandParams = (List<string>)obj;
            this.Dispatcher.BeginInvoke((Action)(() => BeginStoryboard((Storyboard)Resources["ShowMessage"])));
            // The choice dialog is shown only when no earlier choice is remembered. Otherwise the
            // first wait is skipped.
            if (!AppSettings.Default.RememberExtractionChoise)
            {
                this.Dispatcher.BeginInvoke((Action)(() => ShowExtractionChoice()));
                while (!AppSettings.Default.isInitDone) { System.Threading.Thread.Sleep(500); }
            }
            // The flag must be reset again here, because the first wait ended only when it had
            // turned true.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            // Index 1, the directory captured at click time, becomes Destination. TarAddress in
            // MessageTemplate instead reads the address box when that method runs.
            this.Dispatcher.BeginInvoke((Action)(() => MessageTemplate(CommandParams[0], CommandParams[1])));
            while (!AppSettings.Default.isInitDone) { System.Threading.Thread.Sleep(500); }
            this.Dispatcher.BeginInvoke((Action)(() => BeginStoryboard((Storyboard)Resources["HideMessage"])));
        }

        private void ShowExtractionChoice()
        {
            if (grdMessages.Children.Count > 0) { grdMessages.Children.RemoveAt(0); }
            ExtractTarFile eControl = new ExtractTarFile();
            // ShowDialog blocks the UI thread until the dialog closes, while the worker thread
            // keeps polling the flag.
            eControl.ShowDialog();
        }

        private void MessageTemplate(string TarName, string Destination)
        {
            if (grdMessages.Children.Count > 0) { grdMessages.Children.RemoveAt(0); }
            // Fills the tar name, source address, destination and message on the template before
            // adding it to the grid.
            MessageBoxTemplate contTemp = new MessageBoxTemplate(adb, new Addressing());
            contTemp.TarName = TarName;
            contTemp.TarAddress = blkCurrentAddress.Text;
            contTemp.Destination = Destination;
            contTemp.Message = GlobalVariables.GetUIString("Content_ExractingFile") + " " + TarName;
            grdMessages.Children.Add(contTemp);
        }

        private void ribBtnHexEditing_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem selectedFile = (ListBoxItem)treeDirectoryMap.SelectedItem;
            // Runs on the UI thread. The dump is made on the device, a Temp folder is created, and
            // "hexDump" is pulled from there. The local copy at PullDirectory/hexDump/hexDump is
            // then opened in the editor named in the call, and a failed launch is ignored.
            adb.getHexDump(blkCurrentAddress.Text, selectedFile.Tag.ToString());
            adb.CreateFolder("Temp", "/sdcard/Droid_Manager/");
            adb.pullFiles("/sdcard/Droid_Manager/Temp/", "hexDump", false);
            try
            {
                Process.Start("notepad++", Path.Combine(AppSettings.Default.PullDirectory, "hexDump", "hexDump"));
            }
            catch (Exception) { }
        }

        private void ribBtnEditFile_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem selectedFile = (ListBoxItem)treeDirectoryMap.SelectedItem;
            // FinalString runs on the UI thread before anything is queued. The directory and name
            // are captured now, so the worker does not read controls.
            adb.FinalString(blkCurrentAddress.Text, selectedFile.Tag.ToString());
            AddEditingMessage();
            ThreadPool.QueueUserWorkItem(new WaitCallback(EditFile), new string[] { blkCurrentAddress.Text, selectedFile.Tag.ToString() });
        }

        /// <summary>
        /// adb.EditFile blocks this pool thread until it returns. The message text is updated after
        /// it, and the flag is reset only then, so the wait ends after the editing control sets it.
        /// </summary>
        private void EditFile(Object obj)
        {
            this.Dispatcher.BeginInvoke((Action)(() => BeginStoryboard((Storyboard)Resources["ShowMessage"])));

            string[] Apparatus = (string[])obj;
            adb.EditFile(Apparatus[0], Apparatus[1]);
            this.Dispatcher.BeginInvoke((Action)(() => eControl.Message = GlobalVariables.GetUIString("Content_FileModifiedAndPushedBack")));
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            while (!AppSettings.Default.isInitDone) { System.Threading.Thread.Sleep(500); }
            this.Dispatcher.BeginInvoke((Action)(() => BeginStoryboard((Storyboard)Resources["HideMessage"])));

        }
        private void AddEditingMessage()
        {
            // Stores the control in the eControl field so EditFile can update its message. It must
            // be created before EditFile is queued.
            if (grdMessages.Children.Count > 0) { grdMessages.Children.RemoveAt(0); }
            eControl = new EditFilesControl();
            grdMessages.Children.Add(eControl);
        }

        private void ribBtnLogCat_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(GoToLogFolder), 0);
        }

        private void GoToLogFolder(Object obj)
        {
            // The argument is parsed from its text: 0 extracts logcat and 1 extracts the kernel
            // log. Any other value extracts nothing, but may still navigate.
            int Type = int.Parse(obj.ToString());
            switch (Type)
            {
                case 0:
                    adb.ExtractLogCat();
                    break;
                case 1:
                    adb.ExtractKernelLog();
                    break;
            }
            if (AppSettings.Default.NavigateToLogFolder)
            {
                // Pushes the current address onto ParentDirs so Back returns there. The three
                // calls are queued at the same priority and run in order.
                this.Dispatcher.BeginInvoke((Action)(() => ParentDirs.Add(blkCurrentAddress.Text)));
                this.Dispatcher.BeginInvoke((Action)(() => blkCurrentAddress.Text = "/sdcard/Droid_Manager/Logs/"));
                this.Dispatcher.BeginInvoke((Action)(() => startNavigation(treeDirectoryMap, "", "/sdcard/Droid_Manager/Logs/")));
            }
        }

        private void ribBtnKernelLog_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(GoToLogFolder), 1);
        }
        
        private void ribBtnViewFile_Click(object sender, RoutedEventArgs e)
        {
            // The list of installed programs is filled from the registry only once, the first time
            // it is empty.
            if (lstViewApps.Count == 0) { getInstalledApps(); }
            if (lstViewApps.Contains("Notepad++") || lstViewApps.Contains("notepad++"))
            {
                // The directory and name are read on the UI thread before queueing, because the
                // worker runs off the UI thread.
                string fileDir = blkCurrentAddress.Text;
                string filetitle = ((ListBoxItem)treeDirectoryMap.SelectedItem).Tag.ToString();
                ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object Method1)
                {
                    adb.ViewFile(fileDir, filetitle);
                }));
            }
            else
            {
                MessageBox.Show(GlobalVariables.GetUIString("Error_NotPadRequired"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void getInstalledApps()
        {
            string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            // Reads every subkey under the machine-wide Uninstall key. Subkeys without DisplayName
            // throw on ToString and are skipped.
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(uninstallKey))
            {
                foreach (string skName in rk.GetSubKeyNames())
                {
                    using (RegistryKey sk = rk.OpenSubKey(skName))
                    {
                        try
                        {
                            lstViewApps.Add(sk.GetValue("DisplayName").ToString());
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        private void ribBtnExecuteAdb_Click(object sender, RoutedEventArgs e)
        {
            // Opened modelessly with an empty string and 0.
            CustomCommands exeCommands = new CustomCommands("", 0);
            exeCommands.Show();
        }

        private void CreateShortcut(string shortcutName, string Dir)
        {
            // CodeBase is a file URI. After GetDirectoryName, the Replace removes the "file:\"
            // prefix that remains, leaving a local folder for both the icon and the exe path.
            string shortcutLocation = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).Replace("file:\\", ""), "Icons", "shortcutIcon.ico");
            string targetFile = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).Replace("file:\\", ""), "DroidManager.exe");
            object shDesktop = "Desktop";
            WshShell shell = new WshShell();
            string shortcutAddress = (string)shell.SpecialFolders.Item(ref shDesktop) + "\\" + shortcutName + ".lnk";
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutAddress);
            shortcut.Description = "Shortcut of " + shortcutName;
            shortcut.IconLocation = shortcutLocation;
            // The shortcut starts this program with -o and the quoted device directory.
            shortcut.Arguments = "-o \"" + Dir + "\"";
            shortcut.TargetPath = targetFile;
            shortcut.Save();
        }

        private void contCreateShortcut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListBoxItem li = (ListBoxItem)this.treeDirectoryMap.SelectedItem;
                // Example: "/sdcard/" + "Music/" gives Dir "/sdcard/Music/". The shortcut name
                // strips every "/" from the Tag, so it becomes "Music.lnk".
                String Dir = String.Format("{0}{1}", blkCurrentAddress.Text, li.Tag.ToString());
                CreateShortcut(li.Tag.ToString().Replace("/", ""), Dir);
            }
            catch (Exception ex) { monitor.TrackException(ex); }
        }
    }
}
