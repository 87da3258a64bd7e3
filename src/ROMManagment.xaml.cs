/*
 * Code-behind for the window that edits an unpacked ROM project kept under
 * AppSettings.Default.WorkingDirectory: it browses its files, lists system and user APKs, edits
 * init.d scripts, build.prop, the updater script and a change log, swaps sounds, kernel and boot
 * animation, and zips or restores backups into and from PullDirectory. AppSettings.Default is the
 * shared state: several of its string settings use "-1" to mean "not set", and its isInitDone flag
 * is what background threads wait on while an overlay control sits in grdMessages. Slow work runs
 * on ThreadPool threads and returns to the UI through Dispatcher.BeginInvoke. Window_Loaded calls
 * LoadFiles first, which creates fileBrowsing; most later handlers use that object, and unzip,
 * restore and add-on imports end by calling LoadFiles again.
 */
using DroidManager.Core;
using DroidManager.Core.Classes.Base;
using DroidManager.Custom_Rom_Studio;
using DroidManager.Custom_Rom_Studio.Core.BuildProp;
using BuildpropManager = DroidManager.Custom_Rom_Studio.Core.BuildProp.BuildpropManager;
using DroidManager.Custom_Rom_Studio.Core.Navigation;
using RegawMOD.Android;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DroidManager.WPF_Explorer_Tree;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for ROMManagment.xaml
    /// </summary>
    public partial class ROMManagment
    {
        #region Local Variables

        /// <summary>
        /// ROM path given to the constructor; a non-blank value makes Window_Loaded start UnZip,
        /// which hands it to the UnzipRom overlay.
        /// </summary>
        private string Address;
        /// <summary>
        /// Addressing instance passed to the FileBrowser dialogs opened from this window.
        /// </summary>
        private Addressing addz = new Addressing();
        /// <summary>
        /// Notices about missing project folders or files, gathered by the loaders; Window_Loaded
        /// shows a banner when any exist, and clicking the banner opens them in the Errors dialog.
        /// </summary>
        private List<ListBoxItem> lstErrors = new List<ListBoxItem>();
        /// <summary>
        /// Working directory as it was before the folder browser opened; browse_Closed and
        /// MoveProjectFiles compare it with the new setting and rewrite paths that start with it.
        /// </summary>
        private string oldWorkingDir;
        /// <summary>
        /// Folder shown in the local file list when the working directory changed, rewritten onto
        /// the new root by MoveProjectFiles and shown again afterwards.
        /// </summary>
        private string currentDirectoryPosition;
        /// <summary>
        /// Fills lstLocalFiles, lstSystemAPKs and lstUserApps and keeps the back and forward
        /// stacks; it is created by LoadFiles, so handlers that use it need LoadFiles to have run.
        /// </summary>
        private CustomRomFileBrowsing fileBrowsing;
        /// <summary>
        /// build.prop path last computed by LoadingBuildProp.
        /// </summary>
        private string filePath;
        /// <summary>
        /// init.d file last opened by previewInitFile; btnSaveChanges_Click writes txtInitD back to
        /// it and fails while it is still null.
        /// </summary>
        private string currentFilePath;
        /// <summary>
        /// True after the change log was written by btnSaveChangeLog_Click; any later edit sets it
        /// back to false.
        /// </summary>
        private bool isSaved;
        /// <summary>
        /// True once txtChangeLog has been edited since the last save; together with isSaved it
        /// decides whether CloseWindow asks to save.
        /// </summary>
        private bool isChanged;
        /// <summary>
        /// Updater-script text as last read by button2_Click.
        /// </summary>
        private string text;
        /// <summary>
        /// Updater-script path set by button2_Click; button3_Click_1 saves to it only while the
        /// file exists.
        /// </summary>
        private string path;
        /// <summary>
        /// Mode of the build value panel: 0 adds a new key, 1 edits the key selected in lstBuilds.
        /// </summary>
        private int buildPropFlag;
        /// <summary>
        /// Created on a pool thread in Window_Loaded, so it stays null for a short time after the
        /// window opens.
        /// </summary>
        private BuildpropManager buildpropManager;

        /// <summary>
        /// File names in init.d, index-aligned with initFilesPath; both are rebuilt together by
        /// loadInitFiles.
        /// </summary>
        private List<string> initFiles = new List<string>();
        private List<string> initFilesPath = new List<string>();
        #endregion

        #region Constructor
        /// <summary>
        /// An empty RomAddress opens the existing project as it is; any other value makes
        /// Window_Loaded unzip that ROM first.
        /// </summary>
        public ROMManagment(string RomAddress = "")
        {
            this.InitializeComponent();
            Address = RomAddress;
        }
        #endregion

        #region Methods
        #region UnZipping

        /// <summary>
        /// Refills every panel from the current working directory; it runs on the UI thread at load
        /// time and again after an unzip, a restore or an add-on import.
        /// </summary>
        private void LoadFiles(object obj = null)
        {
            //File Browsing
            fileBrowsing = new CustomRomFileBrowsing(lstLocalFiles, lstSystemAPKs, lstUserApps);
            fileBrowsing.showLocalFiles(AppSettings.Default.WorkingDirectory);
            // The address box must match the folder just listed, because back, forward, refresh
            // and new-item actions read the current folder from it.
            txtLocalFilesAdd.Text = AppSettings.Default.WorkingDirectory; ;
            //Ringtones
            btnLoadAlarms_Click(this, new RoutedEventArgs());
            btnLoadNotifications_Click(this, new RoutedEventArgs());
            btnLoadUISounds_Click(this, new RoutedEventArgs());
            btnLoadRingTones_Click(this, new RoutedEventArgs());
            //New Build.Prop Value
            button2_Click(this, new RoutedEventArgs());


            //Init.d
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            loadInitFiles();

            // build.prop is read last; a missing file adds a notice that Window_Loaded can still
            // count.
            LoadingBuildProp();
        }
        /// <summary>
        /// Runs on a pool thread: it posts the UnzipRom overlay and its show animation to the UI
        /// thread, then spins until isInitDone is true, then posts the hide animation and a full
        /// reload. BeginInvoke posts run in the order posted, so the overlay exists before it is
        /// shown and the reload comes after it is hidden. The loop has no sleep and only ends when
        /// isInitDone turns true; this window only ever sets that flag to false.
        /// </summary>
        private void UnZip(object obj)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                AddUnzipRomControl();

            }));

            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
            }));

            // The flag is cleared before the wait so a true value left from an earlier overlay
            // cannot end it at once.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            do
            {
            } while (!AppSettings.Default.isInitDone);


            Dispatcher.BeginInvoke(new Action(() =>
            {

                this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);
            }));

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Reloading after the hide animation lists the files that the unzip left in the
                // working directory.
                this.LoadFiles();
            }));



        }

        /// <summary>
        /// grdMessages holds one overlay at a time: the first child is removed before the new one
        /// is added.
        /// </summary>
        private void AddUnzipRomControl()
        {

            if (this.grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            // The overlay gets the ROM path held in Address.
            UnzipRom _imControl = new UnzipRom(Address);

            _imControl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            _imControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            _imControl.Background = Brushes.White;
            grdMessages.Children.Add(_imControl);




        }
        #endregion

        #region Local Files

        /// <summary>
        /// A double-click on a folder opens it and records the old location on the back stack; a
        /// file, a missing path or no selection does nothing, since the exception from a null item
        /// is swallowed. For example, at C:\Proj a double-click on its system folder pushes
        /// C:\Proj, shows C:\Proj\system and empties the forward stack.
        /// </summary>
        private void lstLocalFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Load selected folder from Local Files
                var selectedItem = (ListBoxItem)lstLocalFiles.SelectedItem;
                var ProjectDir = selectedItem.Tag.ToString();

                if (Directory.Exists(ProjectDir))
                {

                    // The list is emptied here because the refill runs later on a pool thread and
                    // must not be mixed with the old entries.
                    if (lstLocalFiles.Items.Count > 0)
                    {
                        lstLocalFiles.Items.Clear();
                    }
                    ThreadPool.QueueUserWorkItem((obj) =>
                    {
                        fileBrowsing.showLocalFiles(ProjectDir);
                    });

                    fileBrowsing.PreviouseDirectory.Add(txtLocalFilesAdd.Text);
                    txtLocalFilesAdd.Text = ProjectDir;

                    // Opening a new folder makes the forward history meaningless, as in a web
                    // browser.
                    fileBrowsing.NextDirectory.Clear();

                    btnLocalBack.IsEnabled = true;
                    btnLocalForward.IsEnabled = false;
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// PreviouseDirectory is used as a stack whose top is its last element. Going back shows
        /// that entry, pushes the current address onto NextDirectory and pops the entry; for
        /// example, with [A, B] while at C it shows B, leaving [A] and a forward stack ending in C.
        /// A "My Computer" entry shows the drive roots when no working directory is set ("-1") and
        /// the working directory otherwise.
        /// </summary>
        private void btnLocalBack_Click(object sender, RoutedEventArgs e)
        {
            int indexer = fileBrowsing.PreviouseDirectory.Count - 1;
            if (fileBrowsing.PreviouseDirectory.Count > 0)
            {
                string currentPos = txtLocalFilesAdd.Text;
                string PrevString = fileBrowsing.PreviouseDirectory[indexer];

                lstLocalFiles.Items.Clear();
                if (PrevString.Equals("My Computer") && AppSettings.Default.WorkingDirectory == "-1")
                {
                    fileBrowsing.getRoot();
                    txtLocalFilesAdd.Text = PrevString;
                }
                else if (PrevString.Equals("My Computer") && AppSettings.Default.WorkingDirectory != "-1")
                {
                    fileBrowsing.showLocalFiles(AppSettings.Default.WorkingDirectory);
                    txtLocalFilesAdd.Text = AppSettings.Default.WorkingDirectory;
                }
                else
                {
                    fileBrowsing.showLocalFiles(PrevString);
                    txtLocalFilesAdd.Text = PrevString;
                }

                fileBrowsing.NextDirectory.Add(currentPos);
                fileBrowsing.PreviouseDirectory.RemoveAt(indexer);
                btnLocalForward.IsEnabled = true;
            }

            // With nothing left to go back to the button is disabled.
            if (fileBrowsing.PreviouseDirectory.Count == 0)
            {
                btnLocalBack.IsEnabled = false;
            }

            if (lstLocalFiles.Items.Count > 0)
            {
                lstLocalFiles.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Mirror of btnLocalBack_Click: the top of NextDirectory is shown and the current address
        /// goes onto the back stack. The address text and both stacks are updated before the
        /// listing is refreshed.
        /// </summary>
        private void btnLocalForward_Click(object sender, RoutedEventArgs e)
        {
            int indexer = fileBrowsing.NextDirectory.Count - 1;
            if (fileBrowsing.NextDirectory.Count > 0)
            {
                string currentPos = txtLocalFilesAdd.Text;
                string NextString = fileBrowsing.NextDirectory[indexer];

                lstLocalFiles.Items.Clear();

                txtLocalFilesAdd.Text = NextString;
                fileBrowsing.PreviouseDirectory.Add(currentPos);
                fileBrowsing.NextDirectory.RemoveAt(indexer);

                btnLocalBack.IsEnabled = true;

                fileBrowsing.showLocalFiles(NextString);
            }

            if (fileBrowsing.NextDirectory.Count == 0)
            {
                btnLocalForward.IsEnabled = false;
            }


            if (lstLocalFiles.Items.Count > 0)
            {
                lstLocalFiles.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The current working directory is saved first so that browse_Closed can tell after the
        /// FileBrowser closes whether the setting changed.
        /// </summary>
        private void setWorkingFolder_Click(object sender, RoutedEventArgs e)
        {
            oldWorkingDir = AppSettings.Default.WorkingDirectory;
            FileBrowser browse = new FileBrowser(addz, 3);
            browse.Closed += new EventHandler(browse_Closed);
            browse.ShowDialog();

        }

        private void browse_Closed(object sender, EventArgs e)
        {
            // Nothing chosen, the same folder again, or no earlier folder ("-1"): there is nothing
            // to move.
            if (AppSettings.Default.WorkingDirectory == oldWorkingDir || !Directory.Exists(oldWorkingDir))
                return;
            // The position is taken on the UI thread, before the move starts, so MoveProjectFiles
            // can rewrite it onto the new root.
            currentDirectoryPosition = txtLocalFilesAdd.Text;

            // Moving can take long, so it runs on a pool thread.
            ThreadPool.QueueUserWorkItem(MoveProjectFiles);
        }

        /// <summary>
        /// Moves each top-level folder and file from the old working directory into the new one by
        /// replacing the old root in its path, for example C:\A\system to D:\B\system when the root
        /// changes from C:\A to D:\B. An entry that fails to move is reported in a message box and
        /// does not advance its counter; the old root folder itself is left in place. Afterwards
        /// the back and forward stacks and the saved position are rewritten the same way and the
        /// list is shown again on the UI thread.
        /// </summary>
        private void MoveProjectFiles(object obj)
        {
            List<string> DirsIncluded = Directory.EnumerateDirectories(oldWorkingDir).ToList();
            List<string> FilesIncluded = Directory.EnumerateFiles(oldWorkingDir).ToList();


            int i = 1;
            int j = 1;
            //Move All the folders and files under Directory
            foreach (string entryDir in DirsIncluded)
            {

                try
                {
                    blkMoveStatus.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        blkMoveStatus.Text = string.Format("Moving Directory {0} from {1}", i, DirsIncluded.Count);
                    }));
                    Directory.Move(entryDir, entryDir.Replace(oldWorkingDir, AppSettings.Default.WorkingDirectory));
                    i++;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            foreach (string entryFile in FilesIncluded)
            {
                try
                {
                    blkMoveStatus.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        blkMoveStatus.Text = string.Format("Moving File {0} from {1}", j, FilesIncluded.Count);
                    }));
                    File.Move(entryFile, entryFile.Replace(oldWorkingDir, AppSettings.Default.WorkingDirectory));
                    j++;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            #region Replace Previous 
            // History entries under the old root would otherwise lead to folders that no longer
            // exist.
            for (int jj = 0; jj < fileBrowsing.PreviouseDirectory.Count; jj++)
            {
                fileBrowsing.PreviouseDirectory[jj] = fileBrowsing.PreviouseDirectory[jj].Replace(oldWorkingDir, AppSettings.Default.WorkingDirectory);
            }
            #endregion

            #region Replace Next Directory 
            for (int jj = 0; jj < fileBrowsing.NextDirectory.Count; jj++)
            {
                fileBrowsing.NextDirectory[jj] = fileBrowsing.NextDirectory[jj].Replace(oldWorkingDir, AppSettings.Default.WorkingDirectory);
            }
            #endregion

            currentDirectoryPosition = currentDirectoryPosition.Replace(oldWorkingDir, AppSettings.Default.WorkingDirectory);

            blkMoveStatus.Dispatcher.BeginInvoke(new Action(() =>
            {
                blkMoveStatus.Text = "";
            }));

            txtLocalFilesAdd.Dispatcher.BeginInvoke(new Action(() =>
            {
                txtLocalFilesAdd.Text = currentDirectoryPosition;
            }));

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                //Reload the current position under the new path
                fileBrowsing.showLocalFiles(currentDirectoryPosition);
            }));

        }


        private void showLocalFiles_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region CreateBackUp

        /// <summary>
        /// Zipping runs on a pool thread so the window stays responsive; progress is shown in the
        /// title.
        /// </summary>
        private void createBackUp_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(CreateBack));
        }

        /// <summary>
        /// Zips the whole working directory, recursing into subfolders, into PullDirectory: every
        /// file, also those without an extension. Nothing is done when no working directory is set
        /// ("-1").
        /// </summary>
        private void CreateBack(object obj)
        {
            using (var zip = new Ionic.Zip.ZipFile())
            {
                if (AppSettings.Default.WorkingDirectory != "-1")
                {
                    // Built from the short time with ':' replaced by '-', followed by day, month
                    // and year joined by '-', so the name has no colon, which Windows file names
                    // cannot contain.
                    var UniqueNumber = DateTime.Now.ToShortTimeString().Replace(":", "-") +  "-"+ DateTime.Now.Day + "-" + DateTime.Now.Month + "-" + DateTime.Now.Year;

                    // Only Name is used: the last folder of the working directory, so
                    // C:\Roms\MyRom gives a backup named "MyRombackup - <time-and-date>.zip".
                    var workingDirInfo = new FileInfo(AppSettings.Default.WorkingDirectory);
                    zip.AddSelectedFiles("*", AppSettings.Default.WorkingDirectory, "", true);
                    // The handler is attached before Save, which is the call that raises the
                    // progress events.
                    zip.SaveProgress += new EventHandler<Ionic.Zip.SaveProgressEventArgs>(zip_SaveProgress);
                    zip.Save(Path.Combine(AppSettings.Default.PullDirectory, workingDirInfo.Name + "backup - " + UniqueNumber + ".zip"));

                    // Title changes must run on the UI thread; the message box is shown from the
                    // pool thread.
                    this.Dispatcher.BeginInvoke(new Action(() => { this.Title = "Custom ROM Managment"; }));
                    MessageBox.Show("Backup " + zip.Name + ".zip Successfully Created.", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Raised by DotNetZip on the saving thread: the transferred and total byte counts are
        /// turned into value and unit pairs by RepeatedFunctions, side by side, and only the title
        /// update goes through the dispatcher.
        /// </summary>
        void zip_SaveProgress(object sender, Ionic.Zip.SaveProgressEventArgs e)
        {
            string Unit = "";
            string Unit2 = "";
            long TotalSize = 0;
            long TotalSaved = 0;
            Parallel.Invoke(
                () =>
                {
                    RepeatedFunctions.FileTotalSaved(out Unit2, out TotalSaved, e.BytesTransferred.ToString());
                }, () =>
                {
                    RepeatedFunctions.FileTotalSize(out Unit, out TotalSize, e.TotalBytesToTransfer.ToString());
                });
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {

                    this.Title = "Creating BackUp. " + e.CurrentEntry + " :: Progress: " + TotalSaved + Unit2 + TotalSize + Unit;

                }));
        }
        #endregion

        #region RestoreBackUp

        /// <summary>
        /// Restoring needs a working directory: when none is set ("-1") the user is warned, picks
        /// the backup zip and then the working directory through a FileBrowser. Cancelling the zip
        /// dialog leaves FileNames empty, so RestoreBackUpZip does nothing.
        /// </summary>
        private void restoreBackUp_Click(object sender, RoutedEventArgs e)
        {
            if (AppSettings.Default.WorkingDirectory == "-1")
            {
                MessageBox.Show("No working directory selected, please select one", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                FileBrowser browse = new FileBrowser(addz, 3);
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "Zip Files|*.zip";
                //Find the backup to restore
                dialog.ShowDialog();
                //Find the working directory
                browse.ShowDialog();

                ThreadPool.QueueUserWorkItem(new WaitCallback(RestoreBackUpZip), dialog.FileNames.ToList());

            }
            else
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "Zip Files|*.zip";
                dialog.ShowDialog();

                ThreadPool.QueueUserWorkItem(new WaitCallback(RestoreBackUpZip), dialog.FileNames.ToList());
            }

        }

        /// <summary>
        /// Uses only the first chosen zip. After confirmation the whole working directory is
        /// deleted and created again, then the zip is extracted into it; an exception at any step
        /// shows its message, and anything already deleted or extracted stays that way. Answering
        /// No changes nothing.
        /// </summary>
        private void RestoreBackUpZip(object obj)
        {
            var zipFiles = (List<string>)obj;

            if (zipFiles.Count > 0)
            {
                try
                {
                    // The archive is opened before the question, so an unreadable zip is reported
                    // without the user being asked.
                    var zip = new Ionic.Zip.ZipFile(zipFiles[0]);
                    var result = MessageBox.Show("Restoring BackUp Will Replace All Existing Files In Working Directory, Do You Want To Continue?", "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            {
                                Directory.Delete(AppSettings.Default.WorkingDirectory, true);
                                Directory.CreateDirectory(AppSettings.Default.WorkingDirectory);
                                zip.ExtractProgress += new EventHandler<Ionic.Zip.ExtractProgressEventArgs>(zip_ExtractProgress);
                                zip.ExtractAll(AppSettings.Default.WorkingDirectory);


                                // The dialog gives an absolute path, and Path.Combine returns an
                                // absolute second argument unchanged, so the message names the zip
                                // file itself.
                                MessageBox.Show("Backup " + Path.Combine(AppSettings.Default.WorkingDirectory, zipFiles[0]) + " Successfully Restored.", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);

                                // The panels are reloaded on the UI thread because this runs on a
                                // pool thread.
                                this.Dispatcher.BeginInvoke(new Action(() => { LoadFiles(); }));
                                this.Dispatcher.BeginInvoke(new Action(() => { this.Title = "Project Title: " + AppSettings.Default.ProjectTitle + " - Droid Manager"; }));
                            }
                            break;
                        case MessageBoxResult.No:
                            {

                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A backup that cannot be read or restored is reported.
                    MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }

        /// <summary>
        /// Same conversion as zip_SaveProgress, for extraction; it runs on the restoring thread.
        /// </summary>
        void zip_ExtractProgress(object sender, Ionic.Zip.ExtractProgressEventArgs e)
        {
            string Unit = "";
            string Unit2 = "";
            long TotalSize = 0;
            long TotalSaved = 0;
            Parallel.Invoke(
                () =>
                {
                    RepeatedFunctions.FileTotalSaved(out Unit2, out TotalSaved, e.BytesTransferred.ToString());
                },
                () =>
                {
                    RepeatedFunctions.FileTotalSize(out Unit, out TotalSize, e.TotalBytesToTransfer.ToString());
                });
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {

                    this.Title = "Restoring BackUp. " + e.CurrentEntry + " :: Progress: " + TotalSaved + Unit2 + TotalSize + Unit;

                }));

        }
        #endregion




        private void writeChangeLog_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 5;
        }
        /// <summary>
        /// Process.Start on a folder path opens it in the shell; a path that is not a folder, such
        /// as "-1", is reported as an error.
        /// </summary>
        private void openWorkingDirectory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(AppSettings.Default.WorkingDirectory);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// CloseWindow asks about unsaved change log edits; Close then raises Window_Closing, which
        /// calls CloseWindow again.
        /// </summary>
        private void backToMainWindow_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
            Close();
        }
        #region Build Prop

        private void loadBuildProperties_Click(object sender, RoutedEventArgs e)
        {
            LoadingBuildProp();
        }
        /// <summary>
        /// Load Build.Prop File
        /// </summary>
        void LoadingBuildProp()
        {
            // Reading starts from an empty box. Without a system folder nothing is read and no
            // notice is added; with the folder but no build.prop a notice with Tag 1 goes into
            // lstErrors.
            filePath = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "build.prop");
            txtBuildProp.Text = "";

            if (Directory.Exists(Path.Combine(AppSettings.Default.WorkingDirectory, "system")))
            {
                if (File.Exists(filePath))
                {
                    //Stream openes up the file and read contents first
                    using (FileStream fs = new FileStream(filePath, FileMode.Open)) // Open file
                    using (StreamReader fileStream = new System.IO.StreamReader(fs)) // Read file
                    {
                        string line;
                        while ((line = fileStream.ReadLine()) != null)
                        {
                            // Lines are appended with "\n" whatever their original line endings
                            // were.
                            txtBuildProp.Text += line + "\n";
                        }
                    }

                }
                else
                {
                    lstErrors.Add(new ListBoxItem() { Tag = 1, Content = "No Build.Prop File Found" });
                }
            }
        }
        /// <summary>
        /// Overwrites system\build.prop with the whole text of txtBuildProp; a missing system
        /// folder makes File.Create throw, and the message is shown.
        /// </summary>
        private void saveBuildProperties_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(txtBuildProp.Text);
                // This local variable hides the filePath field, which keeps the value from
                // LoadingBuildProp.
                string filePath = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "build.prop");
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                }

                using (StreamWriter outfile = new StreamWriter(filePath, false))
                {
                    outfile.Write(sb.ToString());
                    outfile.Flush();
                }

                MessageBox.Show("Saved", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region APK's

        /// <summary>
        /// The list is emptied before loadSystemAPKs so the refill does not add to old entries.
        /// </summary>
        private void loadSystemApps_Click(object sender, RoutedEventArgs e)
        {
            //Load System App Listing
            if (lstSystemAPKs.Items.Count > 0)
            {
                lstSystemAPKs.Items.Clear();
            }
            loadSystemAPKs(null);
        }

        /// <summary>
        /// Lists system\app through fileBrowsing after a one-second delay on a pool thread. The
        /// second argument to showLocalFiles is 0 here and 1 in loadUserAPKs; it is the only
        /// difference between the two listing calls. A missing folder adds a notice with Tag "0"
        /// through the dispatcher, because this method is also queued on a pool thread.
        /// </summary>
        void loadSystemAPKs(object obj)
        {
            string SystemApps = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "app");
            if (Directory.Exists(SystemApps))
            {

                ThreadPool.QueueUserWorkItem((obj1) =>
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    this.fileBrowsing.showLocalFiles(SystemApps, 0);
                });

            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lstErrors.Add(new ListBoxItem() { Tag = "0", Content = "No System Apps Folder Was Found." });
                }));
            }
        }

        private void loadUserApps_Click(object sender, RoutedEventArgs e)
        {
            //Load User App Listing
            if (lstUserApps.Items.Count > 0)
            {
                lstUserApps.Items.Clear();
            }
            loadUserAPKs(null);
        }

        /// <summary>
        /// Lists data\app the same way as loadSystemAPKs, with 1 as the second argument and without
        /// first checking that the folder exists.
        /// </summary>
        void loadUserAPKs(object obj)
        {
            try
            {
                string UserApp = Path.Combine(AppSettings.Default.WorkingDirectory, "data", "app");
                ThreadPool.QueueUserWorkItem((obj1) =>
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    this.fileBrowsing.showLocalFiles(UserApp, 1);
                });
            }
            catch (Exception)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lstErrors.Add(new ListBoxItem() { Tag = "2", Content = "No User Apps Folder Found" });
                }));

            }
        }

        #endregion

        #region Init.d

        private void initDLoad_Click(object sender, RoutedEventArgs e)
        {
            if (lstinitD.Items.Count > 0)
            {
                lstinitD.Items.Clear();
            }
            loadInitFiles();
        }

        /// <summary>
        /// Rebuilds initFiles, initFilesPath and lstinitD from the files directly in
        /// system\etc\init.d, subfolders excluded; each list item shows the file name and keeps the
        /// full path in Tag. A missing folder adds a notice with Tag "3"; any other exception is
        /// shown in a message box.
        /// </summary>
        void loadInitFiles()
        {
            try
            {
                string initFilePath = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "etc", "init.d");
                if (lstinitD.Items.Count > 0)
                {
                    lstinitD.Items.Clear();
                }
                // Both lists are cleared together so their indexes stay aligned with each other.
                initFiles.Clear();
                initFilesPath.Clear();
                if (Directory.Exists(initFilePath))
                {
                    foreach (var item in Directory.EnumerateFiles(initFilePath))
                    {
                        FileInfo file = new FileInfo(item);
                        initFiles.Add(file.Name);
                        initFilesPath.Add(item);
                    }
                    if (initFiles.Count > 0)
                    {
                        for (int i = 0; i < initFiles.Count; i++)
                        {
                            lstinitD.Items.Add(new ListBoxItem() { Tag = initFilesPath[i], Content = initFiles[i] });
                        }
                    }
                }
                else
                {
                    lstErrors.Add(new ListBoxItem() { Tag = "3", Content = "No Init.d Folder Found" });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// An item whose Tag is "-1" is not previewed; the items added in this window keep a file
        /// path in Tag.
        /// </summary>
        private void lstinitD_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            ListBoxItem InitPath = lstinitD.SelectedItem as ListBoxItem;
            if (InitPath.Tag.ToString() != "-1")
            {
                previewInitFile();
            }

        }

        /// <summary>
        /// currentFilePath is set before the file is read, so after a failed read a later save
        /// still goes to the file just selected.
        /// </summary>
        void previewInitFile()
        {
            try
            {
                string filePath;
                ListBoxItem initFile = (ListBoxItem)lstinitD.SelectedItem; //to get selected Item
                currentFilePath = filePath = initFile.Tag.ToString(); // to get The path saved under Tag Property
                using (StreamReader s = new StreamReader(filePath))
                {
                    txtInitD.Text = s.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void btnPreviewFile_Click(object sender, RoutedEventArgs e)
        {
            previewInitFile();


        }

        /// <summary>
        /// The file is deleted first and the list is then rebuilt from disk; with no selection the
        /// null item throws and the message is shown.
        /// </summary>
        private void btnDeleteFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedItem = lstinitD.SelectedItem as ListBoxItem;
                File.Delete(selectedItem.Tag.ToString());
                LoadInitChanges();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the chosen files into init.d under their own names. File.Copy does not overwrite,
        /// so a name already there, or a missing init.d folder, makes that file be skipped without
        /// notice. The list is rebuilt only when at least one file was chosen.
        /// </summary>
        private void btnAddMoreFiles_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.Multiselect = true;
            dlg.ShowDialog();

            var filesToAdd = dlg.FileNames.ToList();
            if (filesToAdd.Count != 0)
            {
                FileInfo info = null;
                string initd = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "etc", "init.d");
                for (int i = 0; i < filesToAdd.Count; i++)
                {
                    info = new FileInfo(filesToAdd[i]);
                    try
                    {
                        File.Copy(filesToAdd[i], initd + @"\" + info.Name);
                    }
                    catch (Exception) { }
                }
                if (lstinitD.Items.Count > 0)
                {
                    lstinitD.Items.Clear();
                }
                loadInitFiles();
            }

        }
        /// <summary>
        /// Overwrites the file last opened by previewInitFile; before any preview currentFilePath
        /// is null, the writer throws and the message is shown.
        /// </summary>
        private void btnSaveChanges_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (StreamWriter outfile = new StreamWriter(currentFilePath, false))
                {
                    outfile.Write(txtInitD.Text);
                }

                MessageBox.Show("Saved", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region User Apps

        /// <summary>
        /// Reads the APK named by the selected item's Tag with AAPT's badging dump, writes label,
        /// package, versions and SDK levels into txtUserAPKInfo and one permission per line into
        /// txtUserAPKPermissions. Clearing the list also raises this event with no selection; the
        /// exception from the null item is swallowed and both boxes stay empty.
        /// </summary>
        private void lstUserApps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                txtUserAPKInfo.Text = "";
                txtUserAPKPermissions.Text = "";

                AAPT aapt = new AAPT();


                var currApp = lstUserApps.SelectedItem as ListBoxItem;

                FileInfo x = new FileInfo(currApp.Tag.ToString());

                AAPT.Badging badge = aapt.DumpBadging(x);

                var APKInfo = new StringBuilder();

                APKInfo.AppendLine("Application: " + badge.Application.Label);
                APKInfo.AppendLine("Package Name: " + badge.Package.Name);
                APKInfo.AppendLine("Package Version Code: " + badge.Package.VersionCode);
                APKInfo.AppendLine("Package Version Name: " + badge.Package.VersionName);
                APKInfo.AppendLine("SDK Version: " + badge.SdkVersion);
                APKInfo.AppendLine("Target SDK Version: " + badge.TargetSdkVersion);

                txtUserAPKInfo.Text = APKInfo.ToString();

                for (int i = 0; i < badge.Permissions.Count; i++)
                {
                    txtUserAPKPermissions.Text += badge.Permissions[i] + "\n";
                }



            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Copies chosen APKs into data\app, each renamed to its package name from AAPT, so a
        /// package a.b.c becomes a.b.c.apk. When the folder is missing the user may create it,
        /// which also opens FixUpdateScript; if they decline, the copies fail and are skipped
        /// without notice, as are an existing name or an unreadable APK. The list is always emptied
        /// and refilled on a pool thread.
        /// </summary>
        private void btnAddAPKFiles_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            string AddSysAppDir = Path.Combine(AppSettings.Default.WorkingDirectory, "data", "app");
            if (!Directory.Exists(AddSysAppDir))
            {

                MessageBoxResult mr = MessageBox.Show("No User Apps Folder Found, Create one?", "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                switch (mr)
                {
                    case MessageBoxResult.Yes:
                        {
                            var dirPath = Path.Combine(AppSettings.Default.WorkingDirectory, "data", "app");
                            Directory.CreateDirectory(dirPath);
                            MessageBox.Show("Created User Apps Folder: " + dirPath, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);

                            FixUpdateScript script = new FixUpdateScript();
                            script.Show();
                        }
                        break;
                }

            }
            dlg.Filter = "APK File|*.apk";
            dlg.Multiselect = true;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.ShowDialog();

            var filesToAdd = dlg.FileNames.ToList();
            AAPT APKInfo = new AAPT();
            if (filesToAdd.Count > 0)
            {
                for (int i = 0; i < filesToAdd.Count; i++)
                {
                    FileInfo info = new FileInfo(filesToAdd[i]);
                    try
                    {
                        FileInfo x = new FileInfo(filesToAdd[i]);
                        File.Copy(filesToAdd[i], AddSysAppDir + @"\" + APKInfo.DumpBadging(x).Package.Name + ".apk");
                    }
                    catch (Exception) { }
                }
            }

            if (lstUserApps.Items.Count > 0)
            {
                lstUserApps.Items.Clear();
            }

            ThreadPool.QueueUserWorkItem(new WaitCallback(loadUserAPKs));

        }

        private void btnDeleteAPKFiles_Click(object sender, RoutedEventArgs e)
        {
            DeleteUserAPKMethod();
        }
        /// <summary>
        /// Deletes the selected APK file, moves the selection and then removes the item. An index
        /// above 1 moves one up, so deleting item 3 selects item 2; index 0 or 1 selects item 0. No
        /// selection throws on the null item, and the exception is swallowed.
        /// </summary>
        void DeleteUserAPKMethod()
        {
            try
            {
                var selectedItem = lstUserApps.SelectedItem as ListBoxItem;
                File.Delete(selectedItem.Tag.ToString());

                if (lstUserApps.SelectedIndex > 1)
                {
                    lstUserApps.SelectedIndex -= 1;
                }
                else if (lstUserApps.Items.Count > 0)
                {
                    lstUserApps.SelectedIndex = 0;
                }
                else
                {
                    lstUserApps.SelectedIndex = -1;
                }
                lstUserApps.Items.Remove(selectedItem);
            }
            catch (Exception) { }
        }

        #endregion

        #region System Apps

        /// <summary>
        /// Same flow as btnAddAPKFiles_Click for system\app, except that each file keeps its own
        /// name and no FixUpdateScript window opens.
        /// </summary>
        private void btnAddSystemAPK_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            string AddSysAppDir = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "app");
            FileInfo info = null;
            if (!Directory.Exists(AddSysAppDir))
            {

                MessageBoxResult mr = MessageBox.Show("No System Apps Folder Found, Create one?", "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                switch (mr)
                {
                    case MessageBoxResult.Yes:
                        {
                            var dirPath = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "app");
                            Directory.CreateDirectory(dirPath);
                            MessageBox.Show("Created System Apps Folder: " + dirPath, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);

                        }
                        break;
                }

            }

            dlg.Filter = "APK File|*.apk";
            dlg.Multiselect = true;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.ShowDialog();

            var filesToAdd = dlg.FileNames.ToList();
            if (filesToAdd.Count > 0)
            {
                for (int i = 0; i < filesToAdd.Count; i++)
                {
                    info = new FileInfo(filesToAdd[i]);
                    try
                    {
                        File.Copy(filesToAdd[i], AddSysAppDir + @"\" + info.Name);
                    }
                    catch (Exception) { }
                }

            }

            if (lstSystemAPKs.Items.Count > 0)
            {
                lstSystemAPKs.Items.Clear();
            }

            ThreadPool.QueueUserWorkItem(new WaitCallback(loadSystemAPKs));

        }

        private void btnDeleteSystemAPK_Click(object sender, RoutedEventArgs e)
        {
            DeleteSystemAPKMethod();
        }

        /// <summary>
        /// Same selection handling as DeleteUserAPKMethod, applied to lstSystemAPKs.
        /// </summary>
        private void DeleteSystemAPKMethod()
        {
            try
            {
                var selectedItem = lstSystemAPKs.SelectedItem as ListBoxItem;
                File.Delete(selectedItem.Tag.ToString());

                if (lstSystemAPKs.SelectedIndex > 1)
                {
                    lstSystemAPKs.SelectedIndex -= 1;
                }
                else if (lstSystemAPKs.Items.Count > 0)
                {
                    lstSystemAPKs.SelectedIndex = 0;
                }
                else
                {
                    lstSystemAPKs.SelectedIndex = -1;
                }
                lstSystemAPKs.Items.Remove(selectedItem);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same badging display as lstUserApps_SelectionChanged, for the selected system APK.
        /// </summary>
        private void lstSystemAPKs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                txtSystemAPKInfo.Text = "";
                txtSystemAPKPermission.Text = "";
                AAPT aapt = new AAPT();

                var currApp = lstSystemAPKs.SelectedItem as ListBoxItem;

                FileInfo x = new FileInfo(currApp.Tag.ToString());

                AAPT.Badging badge = aapt.DumpBadging(x);

                var APKInfo = new StringBuilder();

                APKInfo.AppendLine("Application: " + badge.Application.Label);
                APKInfo.AppendLine("Package Name: " + badge.Package.Name);
                APKInfo.AppendLine("Package Version Code: " + badge.Package.VersionCode);
                APKInfo.AppendLine("Package Version Name: " + badge.Package.VersionName);
                APKInfo.AppendLine("SDK Version: " + badge.SdkVersion);
                APKInfo.AppendLine("Target SDK Version: " + badge.TargetSdkVersion);

                txtSystemAPKInfo.Text = APKInfo.ToString();

                for (int i = 0; i < badge.Permissions.Count; i++)
                {
                    txtSystemAPKPermission.Text += badge.Permissions[i] + "\n";
                }



            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        /// <summary>
        /// File.Create empties a file that already has this name, and the new item is added to the
        /// list without a reload, so such a name then appears twice. A missing init.d folder is
        /// reported in a message box.
        /// </summary>
        private void btnCreateInitDFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string initFilePath = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "etc", "init.d");

                File.Create(initFilePath + @"\" + txtInitFileName.Text).Dispose();

                lstinitD.Items.Add(
                    new ListBoxItem() { Tag = initFilePath + @"\" + txtInitFileName.Text, Content = txtInitFileName.Text });

                MessageBox.Show("New file created, please select the file from the list on the left to start edting file", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// "-1" means no change log file is set. On Yes the old file is deleted before the save
        /// dialog opens, so cancelling that dialog leaves the setting pointing at a deleted file;
        /// No and closing the box change nothing.
        /// </summary>
        private void btnSetChangeLogFile_Click(object sender, RoutedEventArgs e)
        {
            if (AppSettings.Default.ChangeLogFile != "-1")
            {
                var result = MessageBox.Show("Change Log file already created and loaded: " + AppSettings.Default.ChangeLogFile + ", Do you want to dispose old file and create new one?", "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        {
                            File.Delete(AppSettings.Default.ChangeLogFile);
                            CreateNewChangeLogFile();
                        }
                        break;
                    case MessageBoxResult.No:
                        {

                        }
                        break;
                    default:
                        {

                        }
                        break;
                }
            }
            else
            {
                CreateNewChangeLogFile();
            }

        }

        /// <summary>
        /// A cancelled dialog returns an empty FileName and nothing changes. Otherwise the empty
        /// file is created and the path is stored in AppSettings.Default, without calling Save
        /// here.
        /// </summary>
        private static void CreateNewChangeLogFile()
        {
            Microsoft.Win32.SaveFileDialog save = new Microsoft.Win32.SaveFileDialog();
            save.Filter = "WordPad File|*.rtf";
            save.ShowDialog();

            string SelectedName = save.FileName;
            if (SelectedName.Trim().Length > 0)
            {
                AppSettings.Default.ChangeLogFile = SelectedName;
                File.Create(SelectedName).Dispose();
            }
        }

        private void btnLoadChangeLog_Click(object sender, RoutedEventArgs e)
        {
            // "-1" means no change log file has been set; a file deleted for a new one that was
            // then not chosen is not there either.
            if (File.Exists(AppSettings.Default.ChangeLogFile))
            {
                using (StreamReader strRead = new StreamReader(AppSettings.Default.ChangeLogFile))
                {
                    // Setting Text raises txtChangeLog_TextChanged, so a freshly loaded log
                    // already counts as changed.
                    txtChangeLog.Text = strRead.ReadToEnd();
                }
            }
            else
            {
                txtChangeLog.Text = "Change Log File Is Not Yet Created, Please Click On ''Set Change Log File'' Button First";
                // The notice also raises TextChanged; clearing isChanged after it keeps the notice
                // from counting as an unsaved edit.
                isChanged = false;
            }
        }

        private void btnSaveChangeLog_Click(object sender, RoutedEventArgs e)
        {
            // "-1" means no change log file has been set: there is no file to save to.
            if (AppSettings.Default.ChangeLogFile == "-1")
            {
                MessageBox.Show("Change Log File Is Not Yet Created, Please Click On ''Set Change Log File'' Button First", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try
            {
                using (StreamWriter outfile = new StreamWriter(AppSettings.Default.ChangeLogFile, false))
                {
                    outfile.Write(txtChangeLog.Text);
                }
                // Both flags are set so that CloseWindow does not ask about this text again.
                isSaved = true;
                isChanged = false;
                blkActivity.Text = "Status: Last Saved At: " + DateTime.Now.ToLongTimeString();
                MessageBox.Show("Saved", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Every change marks the log as edited and not saved, also when the text is set from code.
        /// </summary>
        private void txtChangeLog_TextChanged(object sender, TextChangedEventArgs e)
        {
            isChanged = true;
            if (isSaved)
                isSaved = false;
        }

        /// <summary>
        /// The save prompt cannot stop the window from closing, because Cancel is never set. The
        /// main window is restored afterwards; an exception from the cast or the restore is
        /// swallowed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            CloseWindow();
            try
            {
                //Bring Main Window Back To Normal
                InitializationWindow main = (InitializationWindow)Application.Current.MainWindow;
                main.WindowState = WindowState.Normal;
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Asks only when the log was changed and not saved since. Yes writes txtChangeLog to the
        /// change log file, unless no file is set ("-1"); No does nothing. The isSaved and
        /// isChanged flags are not updated here.
        /// </summary>
        private void CloseWindow()
        {
            if (isChanged && !isSaved)
            {
                MessageBoxResult result = MessageBox.Show("Change Log Changes Were Not Saved, Do You Want To Save Changes?", "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        {
                            if (AppSettings.Default.ChangeLogFile == "-1")
                            {
                                MessageBox.Show("Change Log File Is Not Yet Created, Please Click On ''Set Change Log File'' Button First", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                            try
                            {
                                using (StreamWriter outfile = new StreamWriter(AppSettings.Default.ChangeLogFile, false))
                                {
                                    outfile.Write(txtChangeLog.Text);
                                }
                                MessageBox.Show("Saved", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        break;
                }
            }
        }

        private void deleteSystemAPK_Click(object sender, RoutedEventArgs e)
        {
            DeleteSystemAPKMethod();
        }

        private void deleteUserAPK_Click(object sender, RoutedEventArgs e)
        {
            DeleteUserAPKMethod();
        }

        /// <summary>
        /// Checking the box selects every build value and unchecking clears the selection.
        /// </summary>
        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            lstBuilds.SelectAll();
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            lstBuilds.SelectedIndex = -1;
        }

        /// <summary>
        /// Appends preset build.prop lines for each selected item whose Tag is "0" to "13"; other
        /// tags add nothing. The leading "\n" keeps the first appended line off the end of the
        /// existing last line.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            txtBuildProp.Text += "\n";
            foreach (ListBoxItem lbItem in lstBuilds.SelectedItems)
            {
                switch (lbItem.Tag.ToString())
                {
                    case "0":
                        txtBuildProp.Text += "debug.sf.hw=1\ndalvik.vm.heapsize=48m\n";
                        break;
                    case "1":
                        txtBuildProp.Text += "ro.ril.disable.power.collapse=1\npm.sleep_mode=2\nwindowsmgr.max_events_per_sec=60\nwifi.supplicant_scan_interval=180\n";
                        break;
                    case "2":
                        txtBuildProp.Text += "ro.media.enc.jpeg.quality=90\nro.media.dec.jpeg.memcap=8000000\nro.media.enc.hprof.vid.bps=8000000\n";
                        break;
                    case "3":
                        txtBuildProp.Text += "media.stagefright.enable-player=true\nmedia.stagefright.enable-meta=true\nmedia.stagefright.enable-scan=true\nmedia.stagefright.enable-http=true\nnet.tcp.buffersize.default=4096,87380,256960,4096, 16384,256960 net.tcp.buffersize.wifi=4096,87380,256960,4096,163 84,256960\nnet.tcp.buffersize.umts=4096,87380,256960,4096,163 84,256960\nnet.tcp.buffersize.gprs=4096,87380,256960,4096,163 84,256960\nnet.tcp.buffersize.edge=4096,87380,256960,4096,163 84,256960\n";
                        break;
                    case "4":
                        txtBuildProp.Text += "ro.kernel.android.checkjni=0\nro.kernel.checkjni=0\n";
                        break;
                    case "5":
                        txtBuildProp.Text += "ro.config.nocheckin=1\n";
                        break;
                    case "6":
                        txtBuildProp.Text += "ro.telephony.call_ring.delay=0\n";
                        break;
                    case "7":
                        txtBuildProp.Text += "ro.lge.proximity.delay=150\nmot.proximity.delay=150\n";
                        break;
                    case "8":
                        txtBuildProp.Text += "persist.adb.notify=0\n";
                        break;
                    case "9":
                        txtBuildProp.Text += "ro.ril.enable.dtm=1\nro.ril.gprsclass=12\nro.ril.enable.3g.prefix=1\nro.ril.hsdpa.category=20\nro.ril.hsupa.category=6\nro.ril.hsxpa=3\n";
                        break;
                    case "10":
                        txtBuildProp.Text += "ro.HOME_APP_ADJ=1\n";
                        break;
                    case "11":
                        txtBuildProp.Text += "dalvik.vm.execution-mode=int:jit\n";
                        break;
                    case "12":
                        txtBuildProp.Text += "persist.sys.purgeable_assets=1\n";
                        break;
                    case "13":
                        txtBuildProp.Text += "debug.sf.nobootanimation=1\n";
                        break;
                }

            }
        }

        /// <summary>
        /// The kernel is boot.img at the root of the working directory. An existing one is replaced
        /// only after confirmation; otherwise the chosen image is copied in. The local list is
        /// refreshed with the working directory only when btnLocalBack is disabled, that is, when
        /// there is no back history.
        /// </summary>
        private void AddNewKernel_Click(object sender, RoutedEventArgs e)
        {
            var addPath = AppSettings.Default.WorkingDirectory + @"\boot.img";
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Kernel Image Files|*.img";
            dlg.ShowDialog();
            var files = dlg.FileNames.ToList();
            if (files.Count > 0)
            {
                if (File.Exists(addPath))
                {
                    if (MessageBox.Show("Rom already inlcudes kernel, replace exisiting kernel?", "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        File.Delete(addPath);
                        File.Copy(files[0], addPath);
                    }
                }
                else
                    File.Copy(dlg.FileName, addPath);
            }
            if (!btnLocalBack.IsEnabled)
            {
                fileBrowsing.showLocalFiles(AppSettings.Default.WorkingDirectory);
            }
        }

        /// <summary>
        /// Deletes boot.img from the working directory root, or says there is none, and then
        /// refreshes like AddNewKernel_Click.
        /// </summary>
        private void removeCurrentKernel_Click(object sender, RoutedEventArgs e)
        {
            var addPath = AppSettings.Default.WorkingDirectory + @"\boot.img";
            if (File.Exists(addPath))
            {
                File.Delete(addPath);
            }
            else
            {
                MessageBox.Show("No kernel included in Rom", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            if (!btnLocalBack.IsEnabled)
            {
                fileBrowsing.showLocalFiles(AppSettings.Default.WorkingDirectory);
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            path = Path.Combine(AppSettings.Default.WorkingDirectory, @"META-INF\com\google\android\updater-script");
            if (File.Exists(path))
            {
                text = File.ReadAllText(path);
                richTextBox1.Text = text;
            }
            else
            {
                richTextBox1.Text = "No Update script was found.";
            }
        }
        void button3_Click_1(object sender, RoutedEventArgs e)
        {
            // Without a script in the ROM the box holds only the notice: there is nothing to save.
            if (!File.Exists(path))
            {
                MessageBox.Show("No Update script was found.", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Line ends are turned into "\n" and the text is written as UTF-8 without a byte order
            // mark, so "a\r\nb" is saved as "a\nb".
            File.WriteAllText(path, richTextBox1.Text.Replace("\r\n", "\n"), new UTF8Encoding(false));
        }

        /// <summary>
        /// The CustomMessage dialog leaves its result in AppSettings.Default. When a message was
        /// set, a ui_print line is put before the script, so Hello becomes ui_print("Hello"); on
        /// the first line. The flag is then cleared and saved so the next dialog starts unset.
        /// </summary>
        private void button5_Click(object sender, RoutedEventArgs e)
        {
            var CustMessage = new CustomMessage();
            CustMessage.ShowDialog();
            if (AppSettings.Default.isCustomMessageSet)
            {
                richTextBox1.Text = "ui_print(\"" + AppSettings.Default.CustomMessage + "\");\n" + richTextBox1.Text;
                AppSettings.Default.isCustomMessageSet = false;
                AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Same as button5_Click, but the ui_print line goes after the script on a new line.
        /// </summary>
        private void button6_Click(object sender, RoutedEventArgs e)
        {
            var CustMessage = new CustomMessage();
            CustMessage.ShowDialog();
            if (AppSettings.Default.isCustomMessageSet)
            {
                richTextBox1.Text += "\nui_print(\"" + AppSettings.Default.CustomMessage + "\");";
                AppSettings.Default.isCustomMessageSet = false;
                AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// The current system\media\bootanimation.zip is moved, not copied, into
        /// PullDirectory\BackUp\Rom Management\BootAnimation, named with day-month--time, which
        /// frees the target for File.Copy, since that does not overwrite. When there is no current
        /// animation the move throws FileNotFoundException, the user is told, and the new file is
        /// still copied in.
        /// </summary>
        private void btnChangeBootAnimation_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            var uniqueNumber = DateTime.Now.Day + "-" + DateTime.Now.Month + "--" + DateTime.Now.ToShortTimeString().Replace(":", "-");
            dlg.Filter = "Zip Files|*.zip";
            dlg.ShowDialog();
            var bootAnimation = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "media", "bootanimation.zip");
            var filesToAdd = dlg.FileNames.ToList();
            var bootBackupPath = Path.Combine(AppSettings.Default.PullDirectory, "BackUp", "Rom Management", "BootAnimation");
            if (filesToAdd.Count > 0)
            {
                txtBootAnimationDir.Text = filesToAdd[0];
                if (!Directory.Exists(bootBackupPath))
                    Directory.CreateDirectory(bootBackupPath);
                try
                {
                    File.Move(bootAnimation, bootBackupPath + @"\" + "bootanimation(BackUp)" + uniqueNumber + ".zip");
                }
                catch (FileNotFoundException) { MessageBox.Show("No Boot Animiation found in current ROM, no backup will be created for current Boot Animiation", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error); }

                File.Copy(filesToAdd[0], bootAnimation);
                blkBootAnimationStatus.Text = "Status: Boot Animation Successfully Changed";
                MessageBox.Show("New Boot Animation have been set, old Boot Animation was copied to: " + bootBackupPath + @"\" + "bootanimation(BackUp)" + uniqueNumber + ".zip", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Each sound category maps to a folder under system\media\audio: alarms, notifications, ui
        /// and ringtones.
        /// </summary>
        private void btnLoadAlarms_Click(object sender, RoutedEventArgs e)
        {
            string LoadPath = Path.Combine(AppSettings.Default.WorkingDirectory, @"system\media\audio\alarms");
            LoadRingTones(LoadPath, lstAlarmsList);
        }
        /// <summary>
        /// Fills the list with one item per file in RingPath, with the full path in Tag. A missing
        /// folder leaves the list empty.
        /// </summary>
        void LoadRingTones(string RingPath, ListBox lstRingType)
        {
            try
            {
                // The list is emptied first, so a reload does not duplicate entries and a missing
                // folder leaves it empty.
                lstRingType.Items.Clear();
                var RingTonesFiles = Directory.EnumerateFiles(RingPath).ToList();
                FileInfo info;
                for (int i = 0; i < RingTonesFiles.Count; i++)
                {
                    info = new FileInfo(RingTonesFiles[i]);
                    lstRingType.Items.Add(new ListBoxItem() { Tag = info.FullName, Content = info.Name });
                }

            }
            catch (Exception ex)
            {
            }

        }

        private void btnViewAlarm_Click(object sender, RoutedEventArgs e)
        {
            PlayAlarm(lstAlarmsList);
        }

        /// <summary>
        /// Used for every sound list: Process.Start opens the file in Tag with the program the
        /// shell associates with it. With no selection the null item throws and the message is
        /// shown.
        /// </summary>
        void PlayAlarm(ListBox lstRingType)
        {
            try
            {

                var listBoxItem = lstRingType.SelectedItem as ListBoxItem;
                System.Diagnostics.Process.Start(listBoxItem.Tag.ToString());

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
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
        /// Remove Specific File
        /// </summary>
        /// <param name="lstRingType">Listbox to remove item from</param>
        void DeleteRingTone(ListBox lstRingType)
        {
            try
            {
                var selectedItem = lstRingType.SelectedItem as ListBoxItem;
                // The file is deleted before the item is removed, so a failed delete keeps the
                // entry in the list.
                File.Delete(selectedItem.Tag.ToString());

                lstRingType.Items.Remove(selectedItem);

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnAddAlarms_Click(object sender, RoutedEventArgs e)
        {
            AddRingTones(lstAlarmsList, "alarms");
        }
        /// <summary>
        /// Copies the chosen .ogg file into system\media\audio\ToDir and adds an item for each copy
        /// that succeeds; each failure is shown in its own message box.
        /// </summary>
        void AddRingTones(ListBox lstRingType, string ToDir)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Ringtone File|*.ogg";
            dlg.ShowDialog();

            var RingToneFiles = dlg.FileNames.ToList();
            FileInfo info;
            foreach (var item in RingToneFiles)
            {
                try
                {
                    info = new FileInfo(item);
                    // The list item holds the project's copy, which Delete removes; a sound that
                    // could not be copied (the name is taken, the folder is missing) gets none.
                    string copy = Path.Combine(AppSettings.Default.WorkingDirectory, "system", "media", "audio", ToDir, info.Name);
                    File.Copy(item, copy);
                    lstRingType.Items.Add(new ListBoxItem() { Tag = copy, Content = info.Name });
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }

        /// <summary>
        /// The notification, UI sound and ringtone handlers below use the same load, play, delete
        /// and add helpers as the alarms, each with its own list and folder.
        /// </summary>
        private void btnLoadNotifications_Click(object sender, RoutedEventArgs e)
        {
            string LoadPath = Path.Combine(AppSettings.Default.WorkingDirectory, @"system\media\audio\notifications");
            LoadRingTones(LoadPath, lstNotifiacationsList);
        }

        private void btnViewNotification_Click(object sender, RoutedEventArgs e)
        {
            PlayAlarm(lstNotifiacationsList);
        }

        private void btnDeleteNotification_Click(object sender, RoutedEventArgs e)
        {
            DeleteRingTone(lstNotifiacationsList);
        }

        private void btnAddNotification_Click(object sender, RoutedEventArgs e)
        {
            AddRingTones(lstNotifiacationsList, "notifications");
        }

        private void lstNotifiacationsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlayAlarm(lstNotifiacationsList);
        }

        private void btnAddUISound_Click(object sender, RoutedEventArgs e)
        {
            AddRingTones(lstUISoundsList, "ui");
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
            string LoadPath = Path.Combine(AppSettings.Default.WorkingDirectory, @"system\media\audio\ui");
            LoadRingTones(LoadPath, lstUISoundsList);
        }

        private void lstUISoundsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlayAlarm(lstUISoundsList);
        }

        private void btnAddRingTones_Click(object sender, RoutedEventArgs e)
        {
            AddRingTones(lstRingTonesList, "ringtones");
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
            string LoadPath = Path.Combine(AppSettings.Default.WorkingDirectory, @"system\media\audio\ringtones");
            LoadRingTones(LoadPath, lstRingTonesList);
        }

        private void lstRingTonesList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlayAlarm(lstRingTonesList);
        }
        /// <summary>
        /// The selected entry goes to the Recycle Bin through the Visual Basic file system helpers,
        /// which show only error dialogs; the Directory attribute decides whether the folder or the
        /// file call is used.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            #region DeleteFile
            var selectedItem = lstLocalFiles.SelectedItem as ListBoxItem;

            FileInfo inf = new FileInfo(selectedItem.Tag.ToString());
            if ((File.GetAttributes(inf.FullName) & FileAttributes.Directory) == FileAttributes.Directory)
            {
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(selectedItem.Tag.ToString(), Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
            }
            else
            {
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(selectedItem.Tag.ToString(), Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
            }
            lstLocalFiles.Items.Remove(selectedItem);
            #endregion
        }
        /// <summary>
        /// Only works while the banner has text; after the Errors dialog closes the current folder
        /// is listed again.
        /// </summary>
        private void blkErrors_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (blkErrors.Text.Trim().Length > 0)
            {
                Errors errZ = new Errors(lstErrors);
                errZ.ShowDialog();
                fileBrowsing.showLocalFiles(txtLocalFilesAdd.Text);
            }
        }

        /// <summary>
        /// ItemManager leaves the typed name in ItemTitle, or "-1" when none was given. The folder
        /// is created inside the folder shown in the address box and the list is refreshed either
        /// way. ItemTitle is set back to "-1" and saved so the next dialog starts unset.
        /// </summary>
        private void createNewFolder_Click(object sender, RoutedEventArgs e)
        {
            ItemManager itemManager = new ItemManager(0, "Create New Folder");
            itemManager.ShowDialog();
            if (AppSettings.Default.ItemTitle != "-1")
            {
                Directory.CreateDirectory(Path.Combine(txtLocalFilesAdd.Text, AppSettings.Default.ItemTitle));
                lstLocalFiles.Items.Add(new ListBoxItem()
                {
                    Tag = Path.Combine(AppSettings.Default.WorkingDirectory, AppSettings.Default.ItemTitle),
                    Content = AppSettings.Default.ItemTitle
                });
                AppSettings.Default.ItemTitle = "-1";
                AppSettings.Default.Save();
            }
            fileBrowsing.showLocalFiles(txtLocalFilesAdd.Text);
        }

        /// <summary>
        /// Delete and rename need a selected entry; creating a folder is always allowed.
        /// </summary>
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            if (lstLocalFiles.SelectedIndex == -1)
            {
                DeleteItem.IsEnabled = false;

                createNewFolder.IsEnabled = true;

                rename.IsEnabled = false;
            }
            else
            {
                DeleteItem.IsEnabled = true;

                createNewFolder.IsEnabled = true;

                rename.IsEnabled = true;
            }
        }

        /// <summary>
        /// Renames the selected file or folder through ItemManager. Tag and Content are updated in
        /// place, so the list shows the new name without a reload, and ItemTitle is set back to
        /// "-1". Any failure, including no selection, is shown in a message box.
        /// </summary>
        private void rename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var LocalItem = lstLocalFiles.SelectedItem as ListBoxItem;
                FileInfo inf = new FileInfo(LocalItem.Tag.ToString());
                ItemManager itemManager = new ItemManager(0, "Rename Item");
                itemManager.ShowDialog();
                if (AppSettings.Default.ItemTitle != "-1")
                {
                    // The new name replaces the last segment only, in the item's own folder.
                    string newPath = Path.Combine(inf.DirectoryName, AppSettings.Default.ItemTitle);
                    if ((File.GetAttributes(inf.FullName) & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        Directory.Move(inf.FullName, newPath);
                    }
                    else
                    {
                        File.Move(inf.FullName, newPath);
                    }
                    LocalItem.Tag = newPath;
                    LocalItem.Content = AppSettings.Default.ItemTitle;
                    AppSettings.Default.ItemTitle = "-1";
                    AppSettings.Default.Save();

                }
            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// The wait for the samples overlay blocks its thread, so it runs on a pool thread.
        /// </summary>
        private void btnViewInitSamples_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(viewSamples));
        }

        /// <summary>
        /// Same overlay pattern as UnZip, with the ScriptSamples control; once it closes, the
        /// init.d list is reloaded and the flag is cleared again.
        /// </summary>
        void viewSamples(object obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                AddScriptSamplesControl();
            }));

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
            }));

            // Same wait as in UnZip: the flag is reset first so that a true value left over from
            // an earlier run cannot skip the wait.
            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            do
            {
            } while (!AppSettings.Default.isInitDone);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);

            }));

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LoadInitChanges();
            }));

            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();

            // Files left in PullDirectory\TempFiles by the samples overlay are removed after it
            // closes; without that folder there is nothing to remove.
            if (!Directory.Exists(Path.Combine(AppSettings.Default.PullDirectory, "TempFiles")))
                return;
            foreach (var file in Directory.EnumerateFiles(Path.Combine(AppSettings.Default.PullDirectory, "TempFiles")))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Same single-overlay rule as AddUnzipRomControl.
        /// </summary>
        private void AddScriptSamplesControl()
        {
            if (this.grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            ScriptSamples _imControl = new ScriptSamples();

            _imControl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            _imControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            _imControl.Background = Brushes.White;
            grdMessages.Children.Add(_imControl);
        }

        /// <summary>
        /// Reloads the init.d list from disk after files were deleted or samples were added.
        /// </summary>
        void LoadInitChanges()
        {
            loadInitFiles();
        }

        /// <summary>
        /// Shows the Change overlay for the current ChangeFlag, waits for isInitDone like UnZip,
        /// then reloads the init.d list. With flag 0 the title becomes the plain ProjectTitle; with
        /// flag 1 the address box and local list move to the new working directory; other values
        /// change nothing more.
        /// </summary>
        private void ChangeSettings(object obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                AddChangeControl();
            }));


            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
            }));

            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            do
            {
            } while (!AppSettings.Default.isInitDone);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);
            }));
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LoadInitChanges();
            }));
            switch (ChangeFlag)
            {
                case 0:
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Title = AppSettings.Default.ProjectTitle;
                    }));
                    break;
                case 1:
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        txtLocalFilesAdd.Text = AppSettings.Default.WorkingDirectory;
                    }));
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        fileBrowsing.showLocalFiles(AppSettings.Default.WorkingDirectory);
                    }));
                    break;
                default: break;

            }



        }

        /// <summary>
        /// The overlay gets ChangeFlag so it knows which setting to change.
        /// </summary>
        private void AddChangeControl()
        {
            if (this.grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            Change _imControl = new Change(ChangeFlag);

            _imControl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            _imControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            _imControl.Background = Brushes.White;
            grdMessages.Children.Add(_imControl);

        }
        #endregion

        #region New From Import Wizard

        /// <summary>
        /// 0 changes the project title, 1 the project directory; it is set by the two buttons below
        /// before ChangeSettings is queued.
        /// </summary>
        private int ChangeFlag = 0;
        private void btnChangeProjectTitle_Click(object sender, RoutedEventArgs e)
        {
            ChangeFlag = 0;

            ThreadPool.QueueUserWorkItem(new WaitCallback(ChangeSettings));
        }

        private void btnChangeProjectDirectory_Click(object sender, RoutedEventArgs e)
        {
            ChangeFlag = 1;

            ThreadPool.QueueUserWorkItem(new WaitCallback(ChangeSettings));
        }

        /// <summary>
        /// ExportProject is opened with 0 here and with 1 in btnPublishWizard_Click.
        /// </summary>
        private void btnPublishNow_Click(object sender, RoutedEventArgs e)
        {
            ExportProject exP = new ExportProject(0);
            exP.ShowDialog();
        }

        private void btnPublishWizard_Click(object sender, RoutedEventArgs e)
        {
            ExportProject exP = new ExportProject(1);
            exP.ShowDialog();
        }

        /// <summary>
        /// The wizard opens before this window closes; closing runs Window_Closing with its save
        /// prompt.
        /// </summary>
        private void btnCreateNewProject_Click(object sender, RoutedEventArgs e)
        {
            ROMWizard newProj = new ROMWizard();

            newProj.Show();
            this.Close();
        }

        /// <summary>
        /// Close raises Window_Closing first; the main window is then restored without the guard
        /// that Window_Closing uses.
        /// </summary>
        private void btnExitProj_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            InitializationWindow main = (InitializationWindow)Application.Current.MainWindow;
            main.WindowState = WindowState.Normal;
        }

        private void btnOpenProjFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(AppSettings.Default.WorkingDirectory);
        }


        private void btnOpenProject_Click(object sender, RoutedEventArgs e)
        {
            FileBrowser backUpFolder = new FileBrowser(new Addressing(), 6);
            // A chosen project is now the working directory: the studio reopens on it.
            if (backUpFolder.ShowDialog() == true) new ROMManagment("").Show();

            // This window closes whether or not a project was chosen.
            this.Close();
        }


        /// <summary>
        /// Several zips may be chosen; they are passed as a list to UnZipAddOns on a pool thread,
        /// and nothing happens when the dialog is cancelled.
        /// </summary>
        private void btnIncludeTheme_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "Zip Files|*.zip";
            dlg.Multiselect = true;
            dlg.ShowDialog();

            var filesToAdd = dlg.FileNames.ToList();

            if (filesToAdd.Count > 0)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(UnZipAddOns), filesToAdd);
            }
        }

        /// <summary>
        /// Same overlay pattern as UnZip, with the AddFiles control built from the chosen zips; a
        /// full reload follows once it closes.
        /// </summary>
        private void UnZipAddOns(object obj)
        {

            Dispatcher.BeginInvoke(new Action(() =>
            {
                AddFilesControl(obj);

            }));

            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["ShowMessage"]);
            }));

            AppSettings.Default.isInitDone = false;
            AppSettings.Default.Save();
            do
            {
            } while (!AppSettings.Default.isInitDone);


            Dispatcher.BeginInvoke(new Action(() =>
            {

                this.BeginStoryboard((Storyboard)this.Resources["HideMessage"]);
            }));

            Dispatcher.BeginInvoke(new Action(() =>
            {
                LoadFiles();
            }));
        }

        /// <summary>
        /// Unlike the other overlays, this one gets no white background.
        /// </summary>
        private void AddFilesControl(object obj)
        {
            var files = (List<string>)obj;
            if (this.grdMessages.Children.Count > 0)
            {
                grdMessages.Children.RemoveAt(0);
            }

            AddFiles _imControl = new AddFiles(files);

            _imControl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            _imControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            grdMessages.Children.Add(_imControl);
        }

        /// <summary>
        /// Copies the chosen file into the folder shown in the address box. File.Copy does not
        /// overwrite, so a name already there throws, and that exception is not caught here.
        /// </summary>
        private void contextAddNewItem_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "All Files|*.*";
            dlg.ShowDialog();

            var filesToAdd = dlg.FileNames.ToList();
            FileInfo file = null;
            if (filesToAdd.Count > 0)
            {
                foreach (var item in filesToAdd)
                {
                    file = new FileInfo(item);
                    File.Copy(item, Path.Combine(txtLocalFilesAdd.Text, file.Name));
                }

                fileBrowsing.showLocalFiles(txtLocalFilesAdd.Text);
            }

        }

        private void contextRefresh_Click(object sender, RoutedEventArgs e)
        {
            fileBrowsing.showLocalFiles(txtLocalFilesAdd.Text);
        }

        /// <summary>
        /// With a selection, Tag holds a full path, and Path.Combine returns a rooted second
        /// argument unchanged, so the folder test and the recursive size sum use that path; a file
        /// reports its own length. Without a selection the whole current folder is summed, and its
        /// parent is shown by removing "\" plus its name, so C:\Roms\MyRom shows title MyRom and
        /// directory C:\Roms.
        /// </summary>
        private void contextProperties_Click(object sender, RoutedEventArgs e)
        {
            var item = (ListBoxItem)lstLocalFiles.SelectedItem;
            if (item != null)
            {
                var files = new List<string>();
                FileInfo info;
                long size = 0;
                if (Directory.Exists(Path.Combine(txtLocalFilesAdd.Text, item.Tag.ToString())))
                {
                    foreach (var file in Directory.EnumerateFiles(Path.Combine(txtLocalFilesAdd.Text, item.Tag.ToString()), "*.*", SearchOption.AllDirectories).ToList())
                    {
                        info = new FileInfo(file);
                        size += info.Length;
                    }
                    var DirName = item.Tag.ToString();
                    var sizeString = getSizeInMB(size);

                    MessageBox.Show(string.Format("Folder {0} Info:\nSize: {1}", DirName, sizeString), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    var SelectedFile = new FileInfo(item.Tag.ToString());
                    var DirName = item.Tag.ToString();
                    var sizeString = getSizeInMB(SelectedFile.Length);

                    MessageBox.Show(string.Format("File {0} Info:\nSize: {1}", DirName, sizeString), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                var projDir = new DirectoryInfo(txtLocalFilesAdd.Text);
                var foldTitle = projDir.Name;
                FileInfo info = null;
                long size = 0;
                foreach (var file in Directory.EnumerateFiles(txtLocalFilesAdd.Text, "*.*", SearchOption.AllDirectories).ToList())
                {
                    info = new FileInfo(file);
                    size += info.Length;
                }
                var ProjSize = getSizeInMB(size);

                MessageBox.Show(string.Format("Project Directory Info:\nFolder Title: {0}\nSize: {1}\nDirectory: {2}", foldTitle, ProjSize, txtLocalFilesAdd.Text.Replace(@"\" + projDir.Name, "")), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);

            }
        }

        /// <summary>
        /// The unit is chosen by the number of decimal digits: 4 to 6 gives KB, 7 to 9 gives MB, 10
        /// to 12 gives GB, and anything else, including 0 to 999 bytes, gives the failure text. The
        /// part after the point is the first two digits of the remainder: 1536 gives remainder 512
        /// and "1.51 KB", and 2621440 gives remainder 524288 and "2.52 MB".
        /// </summary>
        string getSizeInMB(long size)
        {
            string returnString;
            long modSize;
            if (size.ToString().Length > 3 && size.ToString().Length < 7)
            {
                modSize = size % 1024;
                size = size / 1024;
                returnString = String.Format("{0}.{1}{2}", size.ToString(), modSize.ToString().PadLeft(2, '0').Substring(0, 2), " KB");
            }
            else if (size.ToString().Length > 6 && size.ToString().Length < 10)
            {
                modSize = size % 1048576;
                size = size / 1024 / 1024;
                returnString = String.Format("{0}.{1}{2}", size.ToString(), modSize.ToString().PadLeft(2, '0').Substring(0, 2), " MB");
            }
            else if (size.ToString().Length > 9 && size.ToString().Length < 13)
            {
                modSize = size % 1073741824;
                size = size / 1024 / 1024 / 1024;
                returnString = string.Format("{0}.{1}{2}", size.ToString(), modSize.ToString().PadLeft(2, '0').Substring(0, 2), " GB");
            }
            else
            {
                returnString = "Failed to get item size";
            }
            return returnString;
        }

        #region Build.Prop
        /// <summary>
        /// Silver text marks placeholder text; on first focus it is removed and the normal style
        /// restored, and the save button is enabled.
        /// </summary>
        private void txtNewBuildValue_GotFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = (TextBox)sender;
            if (txtBox.Foreground == Brushes.Silver)
            {
                txtBox.Foreground = Brushes.Black;
                txtBox.FontStyle = FontStyles.Normal;
                txtBox.Text = "";
            }
            btnSaveNewBuildValue.IsEnabled = true;
        }

        /// <summary>
        /// Shared by both entry boxes: an empty box gets its placeholder back in silver italics,
        /// sample lines for txtNewBuildValue and "General Performance" for the title box.
        /// </summary>
        private void txtNewBuildValue_LostFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = (TextBox)sender;
            if (txtBox.Text.Trim() == "")
            {
                txtBox.Foreground = Brushes.Silver;
                txtBox.FontStyle = FontStyles.Italic;
                if (txtBox.Name == "txtNewBuildValue")
                    txtBox.Text = "debug.sf.hw=1\ndalvik.vm.heapsize=48m";
                else
                    txtBox.Text = "General Performance";
            }
        }

        /// <summary>
        /// The panel closes first. In add mode a key that already exists is refused, the panel
        /// stays closed and the fields keep their text; otherwise the pair is saved. In edit mode
        /// the value is replaced and everything is saved. In both cases the key list is refreshed
        /// and the fields are emptied.
        /// </summary>
        private void btnSaveNewBuildValue_Click(object sender, RoutedEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["DoneAddingNewBuildValue"]);
            switch (buildPropFlag)
            {
                case 0:
                    if (buildpropManager.KeyExists(txtNewBuildTitle.Text))
                    {
                        MessageBox.Show(GlobalVariables.GetUIString("Error_BuildKeyIncluded"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    buildpropManager.SaveValues(txtNewBuildTitle.Text, txtNewBuildValue.Text);
                    buildpropManager.getKeys(lstBuilds);
                    txtNewBuildTitle.Text = "";
                    txtNewBuildValue.Text = "";
                    break;
                case 1:
                    buildpropManager.EditExisting(txtNewBuildTitle.Text, txtNewBuildValue.Text);
                    buildpropManager.SaveValues();
                    buildpropManager.getKeys(lstBuilds);
                    txtNewBuildTitle.Text = "";
                    txtNewBuildValue.Text = "";
                    break;
            }

        }

        /// <summary>
        /// The order matters: LoadFiles creates fileBrowsing and collects notices before the banner
        /// is checked, the unzip wait is queued only for a ROM path, and the build key list fills
        /// once BuildpropManager is built on a pool thread.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Project Title
            this.Title = "Project Title: " + AppSettings.Default.ProjectTitle + " - Droid Manager";
            // The backup, export and samples clean-up write under PullDirectory.
            GlobalVariables.CreateDefaultDirs();

            LoadFiles();

            //After Loading Files
            if (lstErrors.Count > 0)
            {
                blkErrors.Text = "Missing Folders / Files were found. Click here for more info.";
            }

            if (Address.Trim().Length != 0)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(UnZip));
            }

            ThreadPool.QueueUserWorkItem((obj) =>
            {
                buildpropManager = new BuildpropManager();

                // getKeys fills a WPF list, so it is posted to the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    buildpropManager.getKeys(lstBuilds);
                }));
            });

        }

        /// <summary>
        /// Opens the panel in add mode.
        /// </summary>
        private void btnNewBuildValue_Click_1(object sender, RoutedEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["AddNewBuildValue"]);
            buildPropFlag = 0;
        }

        private void btnCancelNewBuild_Click(object sender, RoutedEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["DoneAddingNewBuildValue"]);
            txtNewBuildTitle.Text = "";
            txtNewBuildValue.Text = "";
        }

        /// <summary>
        /// Works only with exactly one selected key. Both boxes are set to black first so
        /// txtNewBuildValue_GotFocus does not take the loaded text for a placeholder and clear it;
        /// then edit mode is set and the key and its current value are filled in.
        /// </summary>
        private void btnEditBuildValue_Click_1(object sender, RoutedEventArgs e)
        {
            if (lstBuilds.SelectedItems.Count <= 1 && lstBuilds.SelectedItems.Count != 0)
            {
                var selected = (ListBoxItem)lstBuilds.SelectedItem;
                txtNewBuildTitle.Foreground = Brushes.Black;
                txtNewBuildTitle.FontStyle = FontStyles.Normal;

                txtNewBuildValue.Foreground = Brushes.Black;
                txtNewBuildValue.FontStyle = FontStyles.Normal;
                this.BeginStoryboard((Storyboard)this.Resources["AddNewBuildValue"]);
                buildPropFlag = 1;
                txtNewBuildTitle.Text = selected.Content.ToString();
                txtNewBuildValue.Text = buildpropManager.getSpecificValue(txtNewBuildTitle.Text);
            }
            else
            {
                MessageBox.Show(GlobalVariables.GetUIString("Error_SelectItemToEdit"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }


        /// <summary>
        /// Deletes exactly one selected key and refreshes the list; none or several show a warning.
        /// </summary>
        private void btnDeleteBuildValue_Click_1(object sender, RoutedEventArgs e)
        {
            if (lstBuilds.SelectedItems.Count <= 1 && lstBuilds.SelectedItems.Count!=0)
            {
                var selected = (ListBoxItem)lstBuilds.SelectedItem;
                buildpropManager.DeleteKey(selected.Content.ToString());
                buildpropManager.getKeys(lstBuilds);
            }
            else
            {
                MessageBox.Show(GlobalVariables.GetUIString("Error_OneItemAtaTime"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);

            }
        }

        /// <summary>
        /// Puts both boxes back into placeholder state and disables saving; a failure is written to
        /// the log rather than shown.
        /// </summary>
        private void btnResetBuildFields_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtNewBuildValue.Foreground = Brushes.Silver;
                txtNewBuildValue.FontStyle = FontStyles.Italic;

                txtNewBuildTitle.Foreground = Brushes.Silver;
                txtNewBuildTitle.FontStyle = FontStyles.Italic;

                txtNewBuildValue.Text = "debug.sf.hw=1\ndalvik.vm.heapsize=48m";
                txtNewBuildTitle.Text = "General Performance";

                btnSaveNewBuildValue.IsEnabled = false;
            }
            catch (Exception ex)
            {
                LogWriter.WriteError(ex.Message, "Resetting Build.prop Value Editing", "Stack Trace:", ex.StackTrace);
            }
        }

        /// <summary>
        /// A double-click or Enter in lstBuilds appends the selected keys to the build.prop text.
        /// </summary>
        private void lstBuilds_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            btnAddBuildKey_Click(this, new RoutedEventArgs());
        }

        private void lstBuilds_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnAddBuildKey_Click(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Each selected item's Tag is appended on its own line after a leading newline, so Tags
        /// "a=1" and "b=2" add "\na=1\nb=2\n".
        /// </summary>
        private void btnAddBuildKey_Click(object sender, RoutedEventArgs e)
        {
            txtBuildProp.Text += "\n";
            foreach (ListBoxItem lbItem in lstBuilds.SelectedItems)
            {
                txtBuildProp.Text += lbItem.Tag.ToString()+"\n";
            }
        }

        /// <summary>
        /// Saving is possible only while the build.prop text has non-blank characters.
        /// </summary>
        private void txtBuildProp_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtBuildProp.Text.Trim().Length.Equals(0))
            {
                ribBtnSaveBuildChanges.IsEnabled = false;
            }
            else
            {
                ribBtnSaveBuildChanges.IsEnabled = true;
            }
        }

        /// <summary>
        /// The add, delete and edit ribbon buttons are enabled only while a key is selected.
        /// </summary>
        private void lstBuilds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstBuilds.SelectedIndex == -1)
            {
                ribBtnAddNewBuildValue.IsEnabled = ribBtnDeleteBuildValue.IsEnabled = ribBtnEditBuildValue.IsEnabled = false;
            }
            else
            {
                ribBtnAddNewBuildValue.IsEnabled = ribBtnDeleteBuildValue.IsEnabled = ribBtnEditBuildValue.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clears the selection when the press is not inside the list's mouse capture.
        /// </summary>
        private void lstBuilds_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!lstBuilds.IsMouseCaptureWithin)
            {
                lstBuilds.SelectedIndex = -1;
            }
        }


        /// <summary>
        /// Select-all is enabled only if the list holds items at the moment it is loaded.
        /// </summary>
        private void lstBuilds_Loaded(object sender, RoutedEventArgs e)
        {
            if (lstBuilds.Items.Count > 0)
            {
                ribChkSelectAllBuildValues.IsEnabled = true;
            }
            else
            {
                ribChkSelectAllBuildValues.IsEnabled = false;
            }
        }

        private void tabBuildMan_GotFocus(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 3;
        }


        /// <summary>
        /// Loads system APKs half a second after the tab gains focus while the list is empty; the
        /// DispatcherTimer runs on the UI thread and stops itself after its first tick.
        /// </summary>
        private void TabItem_GotFocus(object sender, RoutedEventArgs e)
        {
            if (lstSystemAPKs.Items.Count.Equals(0))
            {
                var dt = new System.Windows.Threading.DispatcherTimer();
                dt.Interval = TimeSpan.FromSeconds(0.5);
                dt.Tick += (s, e1) =>
                {
                    loadSystemAPKs(null);
                    dt.Stop();
                };
                dt.Start();
            }
        }

        /// <summary>
        /// Same delayed one-shot load for user APKs; the list is emptied again before loading.
        /// </summary>
        private void tab_userApps_GotFocus(object sender, RoutedEventArgs e)
        {
            if (lstUserApps.Items.Count.Equals(0))
            {
                var dt = new System.Windows.Threading.DispatcherTimer();
                dt.Interval = TimeSpan.FromSeconds(0.5);
                dt.Tick += (s, e1) =>
                {
                    lstUserApps.Items.Clear();

                    loadUserAPKs(null);
                    dt.Stop();
                };
                dt.Start();
            }
        }
        #endregion

        #endregion

    }
}
