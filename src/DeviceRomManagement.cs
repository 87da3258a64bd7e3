/*
 * Runs the device file explorer and tool actions of the ROM management window. It lists device
 * folders through the adb wrapper and moves up and down them with a stack of parent addresses. It
 * deletes, creates, copies, cuts and pastes items, takes screenshots, reboots the device into
 * several modes, and installs BusyBox and APKs. Slow adb calls mostly run as thread-pool work
 * items, which reach controls through the window's Dispatcher, mostly with BeginInvoke so the
 * worker does not wait. The current device folder lives in blkCurrentAddress.Text and list items
 * carry names relative to it, so full device paths are built as that text plus an item's Tag or
 * Content, and most device writes sit between RemountSystemRW and RemountSystemRO.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.Concurrent;
using Ionic.Zip;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for DeviceRomManagement.xaml
    /// </summary>
    public partial class DeviceRomManagement : Window
    {
        #region Device File Properties & Navigation
        #region Device File Properties & Navigation Options

        #region Options
        /// <summary>
        /// Sets WipeFlag to 1, then hands the localized wiping header to ShowMessage on a pool
        /// thread, so the click returns at once.
        /// </summary>
        private void btnWipeCache_Click(object sender, RoutedEventArgs e)
        {
            WipeFlag = 1;
            ThreadPool.QueueUserWorkItem(new WaitCallback(ShowMessage), Core.Classes.Base.GlobalVariables.GetUIString("Header_WipingCache"));
        }

        private void btnRestoreViewLog_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnRestoreSystem_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Each of these focus handlers switches tabControl1 to a fixed index: tabApkMan to 3,
        /// tabBuildMan to 4 and tabInitMan to 5. The numbers depend on the order of the tabs in
        /// tabControl1.
        /// </summary>
        private void tabApkMan_GotFocus(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 3;
        }

        private void tabBuildMan_GotFocus(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 4;
        }

        private void tabInitMan_GotFocus(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 5;
        }

        #endregion

        #region Delete Item

        /// <summary>
        /// Builds the full device path of every selected entry on the UI thread, starts the loading
        /// animation, then lets doDelete do the adb work on a pool thread.
        /// </summary>
        private void DeleteSelectedItem_Click2(object sender, RoutedEventArgs e)
        {
            // this delete the currrently selected tag off the device
            var selectedItems = this.treeDirectoryMap.SelectedItems;

            List<string> sort = new List<string>();


            // turn on the loading image
            this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFiles"]);


            for (int i = 0; i < selectedItems.Count; i++)
            {
                // Content is used here where other handlers use Tag; startNavigation sets both to
                // the same listed name, so /system/app/ plus Foo.apk gives /system/app/Foo.apk
                // either way.
                sort.Add(blkCurrentAddress.Text + ((ListBoxItem)selectedItems[i]).Content.ToString());
            }

            ThreadPool.QueueUserWorkItem(new WaitCallback(doDelete), sort);
        }

        /// <summary>
        /// Runs on a pool thread. DeleteFile does its own RW and RO remount around each path, so
        /// the outer pair wraps those. Once all deletes end, it queues three UI actions in order:
        /// clear the list, stop the animation, and list the current folder again.
        /// </summary>
        void doDelete(object obj)
        {
            adb.RemountSystemRW(); // remount system as R/W
            // Delete the file
            foreach (string file in ((List<string>)obj))
            {
                // The foreach variable is scoped to each iteration, so each queued status update
                // shows its own path, not the last one.
                this.blkStatus.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_DeletingItem") + " " + file;
                }));
                DeleteFile(file);
            }

            adb.RemountSystemRO(); // remount the system as R/O (read only)
            // this clears the displayed list everytime we navigate up though files
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ClearDirectoryList();
            }));
            // turn off the loading image
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFilesDone"]);
            }));

            // blkCurrentAddress.Text is read when this queued action runs, not when it is queued.
            // Because the action runs on the UI thread, the listing call inside startNavigation
            // holds the window until adb returns.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // to refresh file explorer with parent directory
                startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text);
            }));
        }

        /// <summary>
        /// Wraps a single adb delete in its own remount pair, so it can be called alone; a caller
        /// looping over many paths pays two remounts per path.
        /// </summary>
        private void DeleteFile(string file)
        {
            adb.RemountSystemRW(); // remount system as R/W
            // Delete the file
            adb.DeleteItem(file);
            adb.RemountSystemRO(); // remount the system as R/O (read only)
        }
        
        #endregion

        #region File Explorer
        /// <summary>
        /// Lists CurrentDir + ItemTag through adb.getDirectoryMap and adds one ListBoxItem per
        /// entry, with Content and Tag both set to the entry name. Callers pass either an empty
        /// ItemTag with a full folder address, or the old address with the entered folder name.
        /// Clearing and the animation are queued with BeginInvoke, so it can be called from the UI
        /// thread or a pool thread.
        /// </summary>
        public void startNavigation(ListBox DirectoryTree, string ItemTag, string CurrentDir)
        {
            // this clears the displayed list everytime we navigate up though files
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ClearDirectoryList();
            }));

            DirectoryTree.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // turn on the loading image
                this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFiles"]);
            }));
            // For example CurrentDir /system/ and ItemTag app/ give /system/app/.
            string add = CurrentDir + ItemTag;
            List<string> entries = adb.getDirectoryMap(add);
            foreach (string directory in entries)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = directory;
                item.Tag = directory;
                item.FontWeight = FontWeights.Normal;
                
                // Each item is added through Dispatcher.Invoke at Background priority with a 500
                // ms timeout, so a pool-thread caller waits on each add, up to that limit, before
                // building the next item.
                DirectoryTree.Dispatcher.Invoke(new Action<ListBox, ListBoxItem>(AddPhoneDirectories), TimeSpan.FromMilliseconds(500), DispatcherPriority.Background, DirectoryTree, item);
            }

            // turn off the loading image
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFilesDone"]);
            }));
            isStartUp = false;
        }

        /// <summary>
        /// Target of the Invoke above; it touches Items, so it has to run on the list's own thread.
        /// </summary>
        private void AddPhoneDirectories(ListBox item, ListBoxItem lstItem)
        {
            item.Items.Add(lstItem);
        }

        /// <summary>
        /// The Count check skips Clear on an empty list. This touches the control, so pool threads
        /// reach it only through the Dispatcher.
        /// </summary>
        private void ClearDirectoryList()
        {
            if (treeDirectoryMap.Items.Count > 0)
            {
                treeDirectoryMap.Items.Clear();
            }
        }
        #endregion
        #region File Navigations


        private void treeDirectoryMap_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DeviceNavigation();
        }

        /// <summary>
        /// Acts on the selected entry by its Tag. ".." goes back to the popped parent. A name
        /// ending in "/" enters that folder. A .tar or .gz name opens the tar viewer. Anything else
        /// is pulled to the PC on a pool thread. With nothing selected nothing happens.
        /// </summary>
        void DeviceNavigation()
        {
            ListBoxItem SelectedItem = (ListBoxItem)treeDirectoryMap.SelectedItem;
            if (SelectedItem != null)
            {
                if (SelectedItem.Tag.ToString() == "..")
                {
                    // ParentDirs is a stack of earlier addresses, pushed on entering a folder and
                    // popped here. The root lists no "..", so the stack holds a parent here.
                    string direction = ParentDirs[ParentDirs.Count - 1];
                    blkCurrentAddress.Text += SelectedItem.Tag.ToString();
                    blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_LoadingDirectory") + " " + direction;
                    // do navigation
                    ParentDirs.RemoveAt(ParentDirs.Count - 1);
                    blkCurrentAddress.Text = direction;
                    startNavigation(treeDirectoryMap, "", direction);
                }
                // enter if it ends with a slash..
                else if (SelectedItem.Tag.ToString().EndsWith("/"))
                {
                    // Keeps the index clicked in the folder being left.
                    lastSelectedItem = treeDirectoryMap.SelectedIndex;
                    // Pushes the address before entering, so ".." can come back to it. For
                    // example, at /system/ entering app/ pushes /system/ and the address becomes
                    // /system/app/.
                    ParentDirs.Add(blkCurrentAddress.Text);
                    // wd keeps the old address because startNavigation joins it with the tag
                    // itself; passing the updated text would repeat the folder name, as in
                    // /system/app/app/.
                    string wd = blkCurrentAddress.Text;
                    blkCurrentAddress.Text += SelectedItem.Tag.ToString();
                    blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_LoadingDirectory") + " " + blkCurrentAddress.Text;
                    // do navigation
                    startNavigation(treeDirectoryMap, SelectedItem.Tag.ToString(), wd);
                }
                else if (SelectedItem.Tag.ToString().EndsWith(".tar") || SelectedItem.Tag.ToString().EndsWith(".gz"))
                {
                    // Archives go to the tar viewer, with the list as sender and a blank
                    // RoutedEventArgs.
                    btnViewTar_Click(treeDirectoryMap, new RoutedEventArgs());
                }
                else
                {
                    // passArray[0] is the full device path and passArray[1] the bare name;
                    // /sdcard/ and a.txt give /sdcard/a.txt and a.txt, and doPull passes both to
                    // adb.pullFiles.
                    string[] passArray = new string[2];
                    passArray[0] = blkCurrentAddress.Text + SelectedItem.Tag.ToString();
                    passArray[1] = SelectedItem.Tag.ToString();
                    ThreadPool.QueueUserWorkItem(new WaitCallback(doPull), passArray);
                }
            }
        }


        #endregion

        /// <summary>
        /// Runs on a pool thread: it queues the animation start and a status line naming
        /// AppSettings.Default.PullDirectory, pulls the one item, then queues the animation stop.
        /// </summary>
        private void doPull(object obj)
        {
            string[] s = (string[])obj;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFiles"]);
            }));

            this.blkStatus.Dispatcher.BeginInvoke(new System.Action(()=> {
                this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_CopyingTo") + " " + AppSettings.Default.PullDirectory;
            }));

            adb.pullFiles(s[0], s[1], false);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFilesDone"]);
            }));
        }

        /// <summary>
        /// Opens ItemProperties for the selected entry in the current folder. With no selection,
        /// reading SelectedItem.Tag throws; the exception is tracked and the dialog opens for "/"
        /// instead.
        /// </summary>
        private void Properties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListBoxItem SelectedItem = (ListBoxItem)treeDirectoryMap.SelectedItem;
                ItemProperties itemProps = new ItemProperties(blkCurrentAddress.Text, SelectedItem.Tag.ToString(), adb);
                itemProps.ShowDialog();
            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
                ItemProperties itemProps = new ItemProperties(blkCurrentAddress.Text, "/", adb);
                itemProps.ShowDialog();
            }

        }

        #region Toolbar options(Delete, New File, New Folder)

        /// <summary>
        /// Does nothing when SelectedIndex is -1, that is, when no entry is selected.
        /// </summary>
        private void bntDeleteItem_Click(object sender, RoutedEventArgs e)
        {

            // launch delete process for selected items
            if (treeDirectoryMap.SelectedIndex != -1)
            {
                // Full paths are built here, before queuing, so a later change of CurrentAddress
                // cannot change which paths are deleted.
                this.CurrentAddress = this.blkCurrentAddress.Text;
                // return selected items content
                List<string> sort = new List<string>();
                // Tag gives the listed name, so /system/app/ with Foo.apk selected yields
                // /system/app/Foo.apk.
                foreach (ListBoxItem lvi in treeDirectoryMap.SelectedItems)
                {
                    sort.Add(this.CurrentAddress + lvi.Tag.ToString());
                }
                // One pool work item deletes them one after another between a single RW and RO
                // remount, so no delete meets a read-only system. No list refresh follows.
                ThreadPool.QueueUserWorkItem(new WaitCallback(DeleteItem), sort);
            }
        }

        /// <summary>
        /// Calls adb.DeleteItem directly rather than DeleteFile, so the whole list shares one
        /// remount pair. It neither updates blkStatus nor touches the loading animation.
        /// </summary>
        void DeleteItem(object obj)
        {
            adb.RemountSystemRW(); // remount system as R/W
            foreach (string file in (List<string>)obj)
            {
                adb.DeleteItem(file);
            }
            adb.RemountSystemRO(); // remount the system as R/O (read only)
            
        }
        private void btnNewFile_Click(object sender, RoutedEventArgs e)
        {
            CreateFile_Folder(0);
        }

        // new directory
        private void bntNewFolder_Click(object sender, RoutedEventArgs e)
        {
            CreateFile_Folder(1);
        }

        /// <summary>
        /// Runs wholly on the UI thread. flag 0 creates a file and flag 1 a folder, named by the
        /// title typed into ItemManager, in the current device folder. Creation errors are tracked
        /// and shown in a message box. Any other flag value only remounts and lists the folder
        /// again.
        /// </summary>
        private void CreateFile_Folder(int flag)
        {
            Addressing deviceConn = new Addressing();
            ItemManager setTitle = new ItemManager(deviceConn);
            setTitle.ShowDialog();
            // ShowDialog blocks until the dialog closes, so NewFolderTitle is read only after the
            // dialog is done.
            string objTitle = deviceConn.NewFolderTitle;

            ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;

            string DirectLocat = blkCurrentAddress.Text;
            // An empty title creates nothing and leaves /system as it was.
            if (!deviceConn.NewFolderTitle.Trim().Length.Equals(0))
            {
                adb.RemountSystemRW(); // remount system as R/W
                try
                {
                    switch (flag)
                    {
                        case 0://Files.
                            adb.CreateFile(objTitle, DirectLocat);

                            break;
                        case 1://Folder:
                            adb.CreateFolder(objTitle, DirectLocat);

                            break;
                    }
                }
                catch (Exception ex)
                {
                    monitor.TrackException(ex);
                    // The message joins the localized error text and the exception message, split
                    // by a colon and a line break.
                    MessageBox.Show(Core.Classes.Base.GlobalVariables.GetUIString("Error_CreatingFolderOnDevice") + ":" + " \n " + ex.Message
                     , "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                deviceConn.DirectoryListAddress = blkCurrentAddress.Text;
                if (AppSettings.Default.EnableAnimation)
                {
                    // This start depends on EnableAnimation, while startNavigation below queues
                    // loadPhoneFiles and loadPhoneFilesDone regardless of that setting.
                    this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFiles"]);
                }


                // The catch does not return, so the remount back to read-only and the refresh
                // happen after a failed create as well.
                adb.RemountSystemRO(); // remount the system as R/O (read only)
                startNavigation(treeDirectoryMap, "", DirectLocat);

            }




        }

        #region Copy Methods
        #region Copy To PC
        #region Copy To PC methods
        /// <summary>
        /// Stores the current folder in CurrentAddress, shows the target PC folder and starts the
        /// animation, then queues one pool work item per selected entry with its Tag.
        /// </summary>
        private void CopyToPC2_Click(object sender, RoutedEventArgs e)
        {
            var selectedItems = treeDirectoryMap.SelectedItems;
            CurrentAddress = blkCurrentAddress.Text;

            // update UI.. maybe account for files & folders
            this.blkStatus.Dispatcher.BeginInvoke(new System.Action(()=> {
                this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_CopyingTo") + " " + AppSettings.Default.PullDirectory;
            }));

            // turn on the loading image
            
            this.Dispatcher.BeginInvoke(new System.Action(()=> {
                this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFiles"]);
            }));

            foreach (ListBoxItem item in selectedItems)
            {
                // The pulls run as separate pool work items, and each one plays loadPhoneFilesDone
                // when its own pull ends.
                ThreadPool.QueueUserWorkItem(new WaitCallback(pullFiles), item.Tag.ToString());
            }
        }
        /// <summary>
        /// Joins the shared CurrentAddress with the tag when the work item runs, not when it was
        /// queued; the boxed tag is turned into a string by the concatenation.
        /// </summary>
        void pullFiles(object ItemTag)
        {
            adb.pullFiles(CurrentAddress + ItemTag, ItemTag.ToString(), false);
            // turn off the loading image
            
            this.Dispatcher.BeginInvoke(new System.Action(()=> {
                this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFilesDone"]);
            }));
        }
        #endregion
        
        #endregion

        #region Copy To Device
        /// <summary>
        /// Flag 1 pushes the chosen PC files into the current device folder, which is listed again
        /// after the push.
        /// </summary>
        private void copyToCurrent2_Click(object sender, RoutedEventArgs e)
        {
            CurrentAddress = blkCurrentAddress.Text;
            doCopyFromPc(1);
        }
        // this method copy files to the selectedItems containing folder. otherwise, just the current folder.
        private void CopyFromPC2_Click(object sender, RoutedEventArgs e)
        {
            CurrentAddress = blkCurrentAddress.Text;
            doCopyFromPc(0);
        }

        /// <summary>
        /// Packs the chosen local paths, the device target folder and a refresh flag into a
        /// three-element list for doPush. For example, with CurrentAddress /sdcard/, Music/
        /// selected and flag 0, the target is /sdcard/Music/ and the flag stays 0.
        /// </summary>
        void doCopyFromPc(int toDirFlag)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Multiselect = true;
            ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;

            // On cancel FileNames is an empty array, which doPush passes over without pushing.
            openFile.ShowDialog();
            string[] resources = openFile.FileNames;
            List<object> list = new List<object>();

            // doPush reads index 0, 1 and 2 in this order, so the Adds here and below must keep
            // it.
            list.Add(resources);

            // Flag 0 targets the selected folder inside the current folder. With nothing or a file
            // selected, the files go to the current folder, which is then refreshed, instead of
            // over the selected file.
            if (toDirFlag == 0 && item != null && item.Tag.ToString().EndsWith("/")) // copy to dir
            {
                try
                {
                    list.Add(CurrentAddress + item.Tag.ToString());
                    // toDirFlag is 0 here, so doPush skips the refresh: the files land in a
                    // subfolder, not the listed one.
                    list.Add(toDirFlag);
                }
                catch (Exception ex)
                {
                    monitor.TrackException(ex);
                }
            }
            else // else we just copy it to the "as of now" current directory
            {
                // get current dir on device.. for the device.
                try
                {
                    list.Add(CurrentAddress);
                    // 1 makes doPush list the current folder again after pushing.
                    list.Add(1);
                }
                catch (Exception ex)
                {
                    monitor.TrackException(ex);
                }
            }

            ThreadPool.QueueUserWorkItem(new WaitCallback(doPush), list);
        }
        // {0} is directory, {1} is fileName, {2} is toDir flag
        private void doPush(object t)
        {
            // Unpacks the list from doCopyFromPc: index 0 is the array of local file paths, 1 the
            // device folder and 2 the refresh flag. The casts throw if that order changes.
            List<object> av = (List<object>)t;
            string[] fromDir = (string[])av[0];

            string toDir = (string)av[1];
            int flag = (int)av[2];
            // The remount to RW comes before the empty check, so even an empty pick remounts and
            // later goes back to RO.
            adb.RemountSystemRW();
            if (fromDir.Count() != 0)
            {
                if (AppSettings.Default.EnableAnimation)
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFiles"]);
                    }));
                }

                for (int i = 0; i < fromDir.Count(); i++)
                {
                    // current is declared inside the loop so each queued status message keeps its
                    // own file; a lambda using i would read the shared loop counter when it runs.
                    string current = fromDir[i];
                    this.blkStatus.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_CopyingItem") + " " + current;
                    }));

                    // Pushes run one after another on this pool thread, all into the same toDir.
                    adb.pushFiles(fromDir[i], toDir);
                }
            }

            this.blkStatus.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_DoneCopying");
            }));

            // The refresh is queued with BeginInvoke, so it may run after the RO remount below and
            // reads CurrentAddress when it runs.
            if (flag == 1)
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // refresh files
                    startNavigation(treeDirectoryMap, "", CurrentAddress);
                }));
            }
            adb.RemountSystemRO();

            if (AppSettings.Default.EnableAnimation)
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFilesDone"]);
                }));
            }
        }


        #endregion
        #endregion

        #region Ribbon.DropDownOpened
        /// <summary>
        /// Shows the current folder in both copy headers. Properties, copy-to-PC and delete are
        /// enabled only while an entry is selected.
        /// </summary>
        private void RibbonSplitButton_DropDownOpened(object sender, EventArgs e)
        {
            contCopyToCurrent.Header = ribCopyToCurrent.Header = Core.Classes.Base.GlobalVariables.GetUIString("Header_CopyTo") + " " + blkCurrentAddress.Text;
            if (treeDirectoryMap.SelectedItem == null)
            {
                contProperites.IsEnabled = contCopyToPC.IsEnabled = ribCopyToPC.IsEnabled = contDeleteApp.IsEnabled = false;

            }
            else
            {
                contProperites.IsEnabled = contCopyToPC.IsEnabled = ribCopyToPC.IsEnabled = contDeleteApp.IsEnabled = true;
            }
        }
        #endregion

        #region Cut & Paste
        /// <summary>
        /// Adds the full paths of the selected entries to clip.MoveItems and dims them to half
        /// opacity. It then labels the clipboard with the one path or with a count, and rebuilds
        /// and shows the list of pending moves. MoveItems grows across cuts until a paste clears
        /// it.
        /// </summary>
        private void moveItem_Click(object sender, RoutedEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["startCut"]);


            // animation for this.. up button and what not.
            if (treeDirectoryMap.SelectedItems.Count == 1)
            {
                ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;
                // String.Join with an empty separator is plain joining, so /sdcard/ and a.txt give
                // /sdcard/a.txt. The label then shows MoveItems[0], the oldest entry, which is
                // this item only when the list was empty.
                clip.MoveItems.Add(String.Join("", blkCurrentAddress.Text, item.Tag.ToString()));
                clip.DoCut = true;

                // turn item opacity to .5 out of one
                // update clipboard to reflect that the item has been copied
                item.Opacity = .5;
                blkclipBoard.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_ItemsToMove") + " " + clip.MoveItems[0];

            }
            else
            {
                foreach (ListBoxItem item in treeDirectoryMap.SelectedItems)
                {
                    clip.MoveItems.Add(blkCurrentAddress.Text + item.Tag.ToString());
                    item.Opacity = .5;
                }
                // The count covers every pending entry, including earlier cuts, not just this
                // selection.
                blkclipBoard.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_ItemsToMove") + " " + clip.MoveItems.Count + " " + Core.Classes.Base.GlobalVariables.GetUIString("Label_ItemsToMove2");
             
            }
             // Called directly with a null event so the move list is rebuilt now; the handler does
             // not read its arguments.
             blkclipBoard_MouseDown(this, null);
             this.BeginStoryboard((Storyboard)this.Resources["ShowItemsToMove"]);
        }

        /// <summary>
        /// Does nothing while blkclipBoard is fully transparent.
        /// </summary>
        private void blkclipBoard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!blkclipBoard.Opacity.Equals(0))
            {
                // Refills the list from MoveItems when their counts differ, so each item shows once
                // and its index matches MoveItems.
                if (!ListItemsToMove.Items.Count.Equals(clip.MoveItems.Count()))
                {
                    ListItemsToMove.Items.Clear();
                    foreach (string toAdd in clip.MoveItems)
                    {
                        ListItemsToMove.Items.Add(toAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Captures the current folder as the destination on the UI thread before Move runs on a
        /// pool thread.
        /// </summary>
        private void pasteItem_Click(object sender, RoutedEventArgs e)
        {
            blkclipBoard.Text = Core.Classes.Base.GlobalVariables.GetUIString("Header_MovingFiles");
            ThreadPool.QueueUserWorkItem(new WaitCallback(Move), blkCurrentAddress.Text);
        }

        private void Move(object obj)
        {
            // The entries are copied on the UI thread, where cuts add to MoveItems, so a cut made
            // while this runs does not change the list being enumerated.
            List<string> items = null;
            this.Dispatcher.Invoke(new System.Action(() => { items = clip.MoveItems.ToList(); }));
            foreach (string file in items)
            {
                // adb.MoveFile gets each full source path and the destination address captured
                // when Paste was clicked.
                adb.MoveFile(file, obj.ToString());
            }
            this.Dispatcher.BeginInvoke(new System.Action(()=> {
                startNavigation(treeDirectoryMap, "", blkCurrentAddress.Text);
            }));
            // startPaste and HideItemsToMove are queued after the refresh, and ClearItemsToMove
            // after both, so the pending list empties once the panel is told to hide.
            treeDirectoryMap.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["startPaste"]);
                this.BeginStoryboard((Storyboard)this.Resources["HideItemsToMove"]);
            }));
            try
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    ClearItemsToMove();
                }));
            }
            catch (Exception ex) {
                monitor.TrackException(ex);
            }
        }

        /// <summary>
        /// Empties both the pending paths and their displayed list. Since it touches
        /// ListItemsToMove and MoveItems, it runs on the UI thread, the same thread where cuts add
        /// to MoveItems.
        /// </summary>
        private void ClearItemsToMove()
        {
            if (clip.MoveItems.Count > 0)
            {
                clip.MoveItems.Clear();
            }
            if (ListItemsToMove.Items.Count > 0)
            {
                ListItemsToMove.Items.Clear();
            }
        }
        #endregion

        #region ScreenShot Methods
        /// <summary>
        /// Has the device take a screenshot and pulls it to the PC. It then opens it in a
        /// ShowScreenshot dialog from the Screenshots folder under PullDirectory. Any failure is
        /// tracked and no dialog opens.
        /// </summary>
        private void btnSnapScreenshot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int randomInt = adb.SnapScreenshot();
                // SnapScreenshot's number names both files. With 42, the device file is
                // Screenshot42.png, and the local name is Screenshot, the short date, "..", 42 and
                // .png.
                string ScreenshotName = "Screenshot" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".." + randomInt + ".png";
                
                // The handler already runs on the UI thread, so this Invoke finishes the pull
                // before the next line. The image path below expects the pulled file in the
                // Screenshots folder under PullDirectory.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    adb.pullScreenshot("/sdcard/Droid_Manager/Screenshot/Screenshot" + randomInt + ".png", ScreenshotName);
                }));

                // The dialog gets the file path, and its img control gets a BitmapImage loaded
                // from the same path.
                ShowScreenshot screen = new ShowScreenshot(Path.Combine(AppSettings.Default.PullDirectory, "Screenshots", ScreenshotName));
                screen.img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(AppSettings.Default.PullDirectory, "Screenshots", ScreenshotName)));
                screen.ShowDialog();
            }
            catch (Exception ex) { 
                monitor.TrackException(ex);
            }
        }

        /// <summary>
        /// Opens the local Screenshots folder in the shell. If that fails, the error is tracked and
        /// the user is told there is no screenshot folder.
        /// </summary>
        private void btnViewScreenshots_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(Path.Combine(AppSettings.Default.PullDirectory, "Screenshots"));
            }
            catch (Exception ex)
            {
                monitor.TrackException(ex);
                MessageBox.Show(Core.Classes.Base.GlobalVariables.GetUIString("Error_NoScreenShotFolder"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        #endregion

        #region Reboot
        /// <summary>
        /// Process.Start with a web address hands it to the shell, which opens it in the default
        /// browser.
        /// </summary>
        private void viewOfficialWebsite_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://project-site.example/");
        }

        private void viewXdaThread_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://forum.example/showthread.php?p=1000#post1000");
        }

        /// <summary>
        /// Each reboot button queues Reboot with its mode number, so the adb call does not block
        /// the window.
        /// </summary>
        private void reboot_recovery_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(Reboot), 1);
        }

        private void reboot_bootLoader_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(Reboot), 2);
        }

        private void reboot_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(Reboot), 0);
        }

        /// <summary>
        /// The mode arrives boxed and is parsed back through its string form; any value outside 0
        /// to 2 falls through the switch and does nothing.
        /// </summary>
        private void Reboot(object obj)
        {
            int flag = int.Parse(obj.ToString());
            switch (flag)
            {
                //System Boot
                case 0:
                    adb.RebootDevice();
                    break;
                //System Recovery
                case 1:
                    adb.SystemToRecovery();
                    break;
                //System Fastboot
                case 2:
                    adb.SystemToFastboot();
                    break;
            }
        }
        #endregion

        #region BusyBox Methods

        /// <summary>
        /// Sets the status and starts the loading animation on the UI thread, then asks for a
        /// BusyBox binary; the filter accepts any file. A chosen path goes to UpdateBusyBox on a
        /// pool thread.
        /// </summary>
        private void installBusyBox_Click(object sender, RoutedEventArgs e)
        {
            this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Header_InstallingBusyBox");
            this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFiles"]);

            // Request Files
            OpenFileDialog bbchooser = new OpenFileDialog();
            bbchooser.Filter = "BusyBox|*.*";
            bbchooser.ShowDialog();
            bbchooser.Multiselect = false;
            string filepath = bbchooser.FileName;

            // A cancelled dialog leaves FileName empty, which ends the install here.
            if (filepath.Length == 0)
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Header_ProcessCanceled");
                }));
                return;
            }

            this.Dispatcher.BeginInvoke(new System.Action(()=> {
                this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Header_UpdatingBusyBox");
            }));
            
            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateBusyBox), filepath);
        }

        /// <summary>
        /// Installs the chosen binary with /system remounted RW, then goes back to RO. HasBusyBox
        /// is called inside the queued action, so that check runs on the UI thread.
        /// </summary>
        void UpdateBusyBox(object obj)
        {
            adb.RemountSystemRW(); // remount system as R/W
            adb.InstallBusyBox(obj.ToString());
            adb.RemountSystemRO(); // remount the system as R/O (read only)

            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
               this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_ChcekingIfBusyboxInstalled") + " " + adb.HasBusyBox();
            }));
        }

        /// <summary>
        /// Installs with the parameterless InstallBusyBox, then queues the status check and the
        /// animation stop.
        /// </summary>
        void installBusyBox(object obj)
        {
            adb.InstallBusyBox();

            this.Dispatcher.BeginInvoke(new System.Action(()=> {
                this.blkStatus.Text = Core.Classes.Base.GlobalVariables.GetUIString("Label_ChcekingIfBusyboxInstalled") + " " + adb.HasBusyBox();
            }));

            // turn off the loading image
            this.Dispatcher.BeginInvoke(new System.Action(()=> {
                this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFilesDone"]);
            }));
        }
        #endregion

        #region Remount System
        /// <summary>
        /// These buttons call adb on the UI thread, so the window waits until the remount returns.
        /// </summary>
        private void btnRemountSystemRW_Click(object sender, RoutedEventArgs e)
        {
            adb.RemountSystemRW();
        }

        private void btnRemountSystemRO_Click(object sender, RoutedEventArgs e)
        {
            adb.RemountSystemRO();
        }
        #endregion
        #endregion

        #endregion

        #region APK Manager
        /// <summary>
        /// Enables install only when the selected local entry ends with .apk and a device is
        /// connected. With no selection, reading the Tag throws, and the empty catch leaves
        /// IsEnabled as it was.
        /// </summary>
        private void continstallAPK_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ListBoxItem selecteditem = lstLocalFiles.SelectedItem as ListBoxItem;
                if (selecteditem.Tag.ToString().EndsWith(".apk") && adb.HasConnectedDevices)
                {
                    installSelectedFiles.IsEnabled = true;
                }
                else
                {
                    installSelectedFiles.IsEnabled = false;
                }

            }
            catch (Exception)
            {

            }
        }

        // install selected apk
        private void installSelectedFiles_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds a local path; FileInfo splits it into the bare name for the progress
            // text and the full path for the install.
            ListBoxItem selecteditem = lstLocalFiles.SelectedItem as ListBoxItem;
            // With no selected item nothing is installed.
            if (selecteditem != null && selecteditem.Tag.ToString().EndsWith(".apk"))
            {
                FileInfo fi = new FileInfo(selecteditem.Tag.ToString());
                List<string> lst = new List<string>();
                lst.Add(fi.Name);
                lst.Add(fi.FullName);
                ThreadPool.QueueUserWorkItem(new WaitCallback(InstallFileAPK), lst);
            }
        }
        /// <summary>
        /// Runs on a pool thread. It shows progress with the file name, installs from the full
        /// path, then shows the done text and stops the progress animation.
        /// </summary>
        void InstallFileAPK(object obj)
        {
            List<string> lst = (List<string>)obj;
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["SearchProgress"]);
            }));

            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                blkProgress.Text = Core.Classes.Base.GlobalVariables.GetUIString("Header_Installing") + " " + lst[0];
            }));

            adb.InstallAPK(lst[1], "", 1, "");
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                blkProgress.Text = Core.Classes.Base.GlobalVariables.GetUIString("Header_DoneInstalling") + " " + lst[0];
            }));
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["SearchDone"]);
            }));
        }

        /// <summary>
        /// Enables install on any selection change, including one that removes the selection.
        /// </summary>
        private void lstBoxAvailableAPKs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnInstallAPK.IsEnabled = true;
        }

        /// <summary>
        /// Empties the list of available APKs and queues doingFixing with no state, so it receives
        /// null.
        /// </summary>
        private void fixAllAPKNames_Click(object sender, RoutedEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["SearchProgress"]);
            lstBoxAvailableAPKs.Items.Clear();

            ThreadPool.QueueUserWorkItem(new WaitCallback(doingFixing));

            this.BeginStoryboard((Storyboard)this.Resources["SearchDone"]);
        }
        #region APK Manager Search Methods
        /// <summary>
        /// Turns each of \ / ? &gt; &lt; * : | and " into "-" and leaves every other character as
        /// it is, so A/B:C? becomes A-B-C-. A null input throws at the first Replace.
        /// </summary>
        public string FinalString(string stringToFix)
        {
            string fixer = stringToFix;

            fixer = (fixer.Replace(@"\", "-"));
            fixer = (fixer.Replace("/", "-"));
            fixer = (fixer.Replace("?", "-"));
            fixer = (fixer.Replace(">", "-"));
            fixer = (fixer.Replace("<", "-"));
            fixer = (fixer.Replace("*", "-"));
            fixer = (fixer.Replace(":", "-"));
            fixer = (fixer.Replace("|", "-"));
            fixer = (fixer.Replace("\"", "-"));

            return fixer;

        }
        #endregion
        #endregion
    }
}
