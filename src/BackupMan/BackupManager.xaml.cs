/*
 * Runs a wizard that collects which init.d scripts, boot animation and build.prop values to back
 * up from a device, then builds the backup off the UI thread. The constructor pulls the device's
 * build.prop into a local temp file and hands its lines to the build.prop page. The step pages are
 * created once and shown or hidden inside grd as currentStep moves between 0 and 4. Next copies
 * each page's choices into the window's fields. Once step 3 passes, StartBackingUp reads those
 * fields on a pool thread, drives the AdbManager calls and hands the finish back through the
 * Dispatcher. Closing the window deletes the local temp files.
 */
namespace DroidManager.BackupMan {
    
    
    /// <summary>
    /// BackupManager
    /// </summary>
    public partial class BackupManager : System.Windows.Window {
        /// <summary>
        /// Index of the visible page: 0 welcome, 1 init.d scripts, 2 boot animation, 3 build.prop,
        /// 4 backup queued or finished. It starts at 0 as the int default.
        /// </summary>
        private int currentStep;
        private AdbManager adb;
        private InitdScripts init;
        private WelcomPage wel;
        private BootAnimation boot;
        private Buildprop build;
        private DoneBackup doneBack;
        /// <summary>
        /// These flags and values are written by btnNext_Click on the UI thread before the backup
        /// is queued, and StartBackingUp reads them afterwards.
        /// </summary>
        private bool backupInitFiles;
        private System.Collections.Generic.List<string> lstInitFiles;
        private string bootDir;
        private bool backupBootAnimation;
        private System.Collections.Generic.List<string> lstBuildValues;
        private bool backupBuild;
        /// <summary>
        /// Name passed for the build.prop part to both backupBuildProp and mergeBackUpFiles. It
        /// stays 3.tmp unless the user picks all build values, in which case step 3 switches it to
        /// build.prop. Window_Closed deletes local files under both names.
        /// </summary>
        private string buildTitle = "3.tmp";

        public BackupManager(AdbManager adbMan) {
            this.InitializeComponent();
            this.adb = adbMan;
            this.init = new InitdScripts(adb);
            this.wel = new WelcomPage();
            this.boot = new BootAnimation();
            this.build = new Buildprop();
            // Pulls and parses build.prop synchronously during construction, before the window is
            // shown.
            this.getbuildValues();
        }

        private void getbuildValues() {
            try {
                // OpenPullDirectory is inverted and saved just for this pull, then flipped back
                // and saved again, so the stored value ends where it started once the pull
                // returns.
                AppSettings.Default.OpenPullDirectory = (!(AppSettings.Default.OpenPullDirectory));
                AppSettings.Default.Save();
                adb.pullFiles("/system/build.prop", "1.tmp", false);
                AppSettings.Default.OpenPullDirectory = (!(AppSettings.Default.OpenPullDirectory));
                AppSettings.Default.Save();
                System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
                // Reads the pulled copy from PullDirectory. A missing file throws, which the empty
                // catch absorbs, leaving build.lstValues unassigned.
                using (System.IO.FileStream fs = new System.IO.FileStream(System.IO.Path.Combine(AppSettings.Default.PullDirectory, "1.tmp"), System.IO.FileMode.Open)) {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(fs)) {
                        // The whole file is read, then split with StringReader.ReadLine, which
                        // accepts \n, \r or \r\n endings. Blank lines are kept as empty strings,
                        // in file order.
                        System.IO.StringReader sReader = new System.IO.StringReader(reader.ReadToEnd());
                        string line = null;
                        while (((line = sReader.ReadLine()) != null)) {
                            lst.Add(line);
                        }
                    }
                }
                this.build.lstValues = lst;
            }
            catch (System.Exception) {
            }
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // Only the welcome page is in grd at first; each other page is added the first time
            // Next reaches it.
            this.grd.Children.Add(wel);
        }

        /// <summary>
        /// A step advances only once its checks pass. An early return keeps currentStep unchanged, so the
        /// user stays on the same page.
        /// </summary>
        private void btnNext_Click(object sender, System.Windows.RoutedEventArgs e) {
            switch (this.currentStep) {
                case 0:
                    // The init page is added on the first pass and only re-shown after a Back,
                    // because WPF throws when an element that already has a parent is added again.
                    if (!(this.grd.Children.Contains(init))) {
                        this.grd.Children.Add(init);
                    }
                    else {
                        init.Visibility = System.Windows.Visibility.Visible;
                    }
                    this.wel.Visibility = System.Windows.Visibility.Hidden;
                    if ((init.IsVisible == false)) {
                        init.Visibility = System.Windows.Visibility.Visible;
                    }
                    this.currentStep = (this.currentStep + 1);
                    this.btnBack.IsEnabled = true;
                    break;
                case 1:
                    if (init.BackupInitScripts) {
                        this.backupInitFiles = true;
                        // Choosing to back up scripts with none selected keeps the user on this
                        // page.
                        if ((init.lstSelected.Count == 0)) {
                            System.Windows.MessageBox.Show("Please select init.d scripts you would like to backup", "Droid Manager", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            return;
                        }
                        // Stores a reference to the page's list, not a copy.
                        this.lstInitFiles = init.lstSelected;
                        this.currentStep = (this.currentStep + 1);
                        if (init.IsVisible) {
                            init.Visibility = System.Windows.Visibility.Hidden;
                        }
                        if (!(this.grd.Children.Contains(boot))) {
                            this.grd.Children.Add(boot);
                            // currentStep has already been incremented, so this return still
                            // advances the step. A freshly added page shows with WPF's default
                            // Visible state.
                            return;
                        }
                        this.boot.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                    else {
                        // Back does not clear these flags; each one is set again here whenever the
                        // step is passed.
                        this.backupInitFiles = false;
                        this.currentStep = (this.currentStep + 1);
                        if (init.IsVisible) {
                            init.Visibility = System.Windows.Visibility.Hidden;
                        }
                        if (!(this.grd.Children.Contains(boot))) {
                            this.grd.Children.Add(boot);
                            return;
                        }
                        this.boot.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case 2:
                    if (boot.BackUpBoot) {
                        this.backupBootAnimation = true;
                        // Only a local boot animation needs a path. With LocalBoot set and a
                        // BootAnimatoinDir of only spaces, Trim leaves length 0 and the user stays
                        // on step 2.
                        if ((boot.LocalBoot && boot.BootAnimatoinDir.Trim().Length == 0)) {
                            System.Windows.MessageBox.Show("Please select boot animation file from your hard disk", "Droid Manager", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            return;
                        }
                        // Copied even when LocalBoot is false, in which case it may be empty.
                        this.bootDir = boot.BootAnimatoinDir;
                        this.currentStep = (this.currentStep + 1);
                        boot.Visibility = System.Windows.Visibility.Hidden;
                        // Re-shows the build page after a Back from step 3 had hidden it.
                        if ((this.build.Visibility == System.Windows.Visibility.Hidden)) {
                            build.Visibility = System.Windows.Visibility.Visible;
                        }
                        if (!(this.grd.Children.Contains(build))) {
                            this.grd.Children.Add(build);
                            return;
                        }
                        this.build.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                    else {
                        this.backupBootAnimation = false;
                        this.currentStep = (this.currentStep + 1);
                        boot.Visibility = System.Windows.Visibility.Hidden;
                        if ((this.build.Visibility == System.Windows.Visibility.Hidden)) {
                            build.Visibility = System.Windows.Visibility.Visible;
                        }
                        if (!(this.grd.Children.Contains(build))) {
                            this.grd.Children.Add(build);
                            return;
                        }
                        this.build.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case 3:
                    if (this.build.BackUpBuild) {
                        this.backupBuild = true;
                        // A null FinalValues means no values were chosen, and the step is not
                        // advanced.
                        if ((this.build.FinalValues != null)) {
                            if (this.build.AllBuildValues) {
                                this.buildTitle = "build.prop";
                            }
                            this.lstBuildValues = this.build.FinalValues;
                            btnNext.Content = "Finish";
                            // Everything the worker reads is set before QueueUserWorkItem. Back is
                            // disabled so the step cannot be revisited while the backup runs.
                            this.grdMessages.Children.Add(new startBackup() {
                                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center});
                            this.BeginStoryboard(((System.Windows.Media.Animation.Storyboard)(this.Resources["ShowMessage"])));
                            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(StartBackingUp));
                            this.btnBack.IsEnabled = false;
                            this.currentStep = (this.currentStep + 1);
                            break;
                        }
                        else {
                            System.Windows.MessageBox.Show("Please select build.prop values you would like to backup", "Droid Manager", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                            return;
                        }
                    }
                    else {
                        // buildTitle keeps 3.tmp here and is still passed to mergeBackUpFiles.
                        this.backupBuild = false;
                        this.btnNext.Content = "Finish";
                        this.grdMessages.Children.Add(new startBackup() {
                                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center});
                        this.BeginStoryboard(((System.Windows.Media.Animation.Storyboard)(this.Resources["ShowMessage"])));
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(StartBackingUp));
                        this.btnBack.IsEnabled = false;
                        this.currentStep = (this.currentStep + 1);
                        break;
                    }
                case 4:
                    this.Close();
                    // The cast throws InvalidCastException if the application's main window is not
                    // an InitializationWindow.
                    InitializationWindow window = (InitializationWindow)(System.Windows.Application.Current.MainWindow);
                    window.WindowState = System.Windows.WindowState.Normal;
                    break;
            }
        }
        
        
        /// <summary>
        /// Runs on a thread-pool thread, so it touches no WPF element directly. The order is
        /// per-part backups on the device, the merge, removal of the intermediate files, the pull
        /// of the archive, removal of its device copy, then the UI updates.
        /// </summary>
        private void StartBackingUp(object obj) {
            if (this.backupInitFiles) {
                this.adb.backupInitdScripts(this.lstInitFiles);
            }
            if (this.backupBootAnimation) {
                this.adb.backupBootAnimation(this.bootDir);
            }
            if (this.backupBuild) {
                this.adb.backupBuildProp(this.lstBuildValues, this.buildTitle);
            }
            
            // Day, month, year and second are joined unpadded with no separators. Day 5, month 3
            // and second 7 put 5, 3, the four-digit year and 7 in a row before .tgz.
            string backuptitle = string.Format("RootTweaks_{0}{1}{2}{3}.tgz", System.DateTime.Now.Day, System.DateTime.Now.Month, System.DateTime.Now.Year, System.DateTime.Now.Second);
            this.adb.mergeBackUpFiles(backuptitle, this.buildTitle);
            // All four intermediate paths are deleted whether or not that part was backed up.
            this.adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/bootanimation.tgz");
            this.adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/InitdScripts.tgz");
            this.adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/build.prop");
            this.adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/3.tmp");
            this.adb.pullFiles(("/mnt/sdcard/Droid_Manager/BackUp/" 
                            + backuptitle), backuptitle, false);
            this.adb.DeleteItem(("/mnt/sdcard/Droid_Manager/BackUp/" + backuptitle));
            // Both calls are queued to the UI thread in order, so the hide animation starts before
            // the ending page is added.
            this.Dispatcher.BeginInvoke(new System.Action(() => this.BeginStoryboard(((System.Windows.Media.Animation.Storyboard)(this.Resources["HideMessage"])))));
            this.Dispatcher.BeginInvoke(new System.Action(() => this.AddEnding(backuptitle)));
        }
        
        /// <summary>
        /// Shows the final page for the archive at path. Back stays disabled, as it has been since
        /// the backup was queued, so the user can no longer step back once the backup is done.
        /// </summary>
        private void AddEnding(string path) {
            // path is the archive file name built in StartBackingUp, the same name given to
            // pullFiles.
            this.doneBack = new DoneBackup(path);
            // The build page is still visible after step 3, so it is hidden beneath the new page.
            build.Visibility = System.Windows.Visibility.Hidden;
            this.doneBack.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.doneBack.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            this.btnBack.IsEnabled = false;
            this.grd.Children.Add(doneBack);
        }
        
        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e) {
            switch (this.currentStep) {
                // Step 0 has no earlier page, so Back is disabled there.
                case 1:
                    init.Visibility = System.Windows.Visibility.Hidden;
                    this.wel.Visibility = System.Windows.Visibility.Visible;
                    this.currentStep = (this.currentStep - 1);
                    this.btnBack.IsEnabled = false;
                    break;
                case 2:
                    this.boot.Visibility = System.Windows.Visibility.Hidden;
                    init.Visibility = System.Windows.Visibility.Visible;
                    this.currentStep = (this.currentStep - 1);
                    break;
                case 3:
                    this.boot.Visibility = System.Windows.Visibility.Visible;
                    this.build.Visibility = System.Windows.Visibility.Hidden;
                    this.currentStep = (this.currentStep - 1);
                    break;
                // Step 4 only resets the button text. Back is disabled once the backup is queued,
                // so a running backup is never stepped back from and queued a second time.
                case 4:
                    this.btnNext.Content = "Next";
                    this.currentStep = (this.currentStep - 1);
                    break;
            }
        }
        
        /// <summary>
        /// Each delete has its own try, so a failure on one file still lets the others run.
        /// File.Delete does not throw for a file that does not exist.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e) {
            try {
                System.IO.File.Delete(System.IO.Path.Combine(AppSettings.Default.PullDirectory, "build.prop"));
            }
            catch (System.Exception) {
            }
            try {
                System.IO.File.Delete(System.IO.Path.Combine(AppSettings.Default.PullDirectory, "1.tmp"));
            }
            catch (System.Exception) {
            }
            try {
                System.IO.File.Delete(System.IO.Path.Combine(AppSettings.Default.PullDirectory, "3.tmp"));
            }
            catch (System.Exception) {
            }
        }
    }
}
