/*
 * Lets the user pick a local .tgz backup and restores it to an Android device through the
 * AdbManager passed in. The browse handler stores the chosen path and bare file name, and the
 * restore button queues StartRestore on the thread pool with that path. StartRestore pushes the
 * archive to the device's BackUp folder, restores it, then restores the extras found there that
 * the checkboxes allow. It ends by deleting the device copies and hiding the progress message on
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;
using System.IO;

namespace DroidManager.RestoreMan
{
    /// <summary>
    /// Interaction logic for RestoreManager.xaml
    /// </summary>
    public partial class RestoreManager : Window
    {
        /// <summary>
        /// Device helper supplied by the constructor and used for every device step in
        /// StartRestore.
        /// </summary>
        private AdbManager adb;

        public RestoreManager(AdbManager adbMan)
        {
            InitializeComponent();
            this.adb = adbMan;
        }

        /// <summary>
        /// Set by the checkbox handlers and Window_Loaded on the UI thread, and read by
        /// StartRestore on a worker thread.
        /// </summary>
        public bool restoreInitScripts { get; set; }
        public bool restoreBoot { get; set; }
        public bool restoreBuild { get; set; }

        private string FileTitle;
        /// <summary>
        /// File name without its directory, so "C:\b\full.tgz" gives "full.tgz"; StartRestore uses
        /// it as the name of the pushed copy to restore and later delete.
        /// </summary>
        private string backupFileName;
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog FileDialog = new OpenFileDialog();
            FileDialog.Filter = "Tar Files|*.tgz";
            FileDialog.Multiselect = false;
            FileDialog.ShowDialog();
            FileTitle = FileDialog.FileName;
            // Only a non-empty path updates backupFileName and the text box.
            if(FileTitle.Length != 0)
            {
                backupFileName = FileDialog.SafeFileName;
                textBox1.Text = FileTitle;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; obj is the local archive path passed in by
        /// btnRestore_Click.
        /// </summary>
        private void StartRestore(object obj)
        {
            string localFile = obj.ToString();
            adb.CreateFolder("BackUp", "/mnt/sdcard/Droid_Manager/");
            adb.pushFiles(localFile, "/mnt/sdcard/Droid_Manager/BackUp/");
            adb.RestoreBackUp(backupFileName);
            // Each extra below is restored only if the listing of the device folder contains its
            // name and its checkbox flag is set.
            List<String> belist = adb.getDirectoryMap("/mnt/sdcard/Droid_Manager/BackUp/");
            if (belist.Contains("bootanimation.tgz") && restoreBoot == true)
            {
                adb.RestoreBackUp("bootanimation.tgz");
            }
            if (belist.Contains("InitdScripts.tgz") && restoreInitScripts == true)
            {
                adb.RestoreBackUp("InitdScripts.tgz");
            }
            // RestoreBackUp leaves /system read-only, so it is made writable for build.prop here.
            adb.RemountSystemRW();
            // A full build.prop replaces /system/build.prop directly; failing that, a 3.tmp file
            // is merged into the device's current build.prop.
            if (belist.Contains("build.prop") && restoreBuild == true)
            {
                adb.CustomAdbCommandNoReturn("shell su -c \"cp /mnt/sdcard/Droid_Manager/BackUp/build.prop /system/build.prop\"");
                // The value 644 is stored in the settings and saved before setPermissions, which
                // receives only the device and the path.
                AppSettings.Default.Permissions = "644";
                AppSettings.Default.Save();
                adb.setPermissions(adb.AndroidDevice(), "/system/build.prop");
            }
            else if (belist.Contains("3.tmp") && restoreBuild == true)
            {
                List<String> _3List = new List<String>();
                // The reads below expect these pulls to have written 3.tmp and build.prop into
                // AppSettings.Default.PullDirectory.
                adb.pullFiles("/mnt/sdcard/Droid_Manager/BackUp/3.tmp", "3.tmp", false);
                adb.pullFiles("/system/build.prop", "build.prop", false);
                using (FileStream fs = new FileStream(System.IO.Path.Combine(AppSettings.Default.PullDirectory, "3.tmp"), FileMode.Open, FileAccess.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            _3List.Add(line);
                        }
                    }
                }

                using (FileStream fs = new FileStream(System.IO.Path.Combine(AppSettings.Default.PullDirectory, "build.prop"), FileMode.Append, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        // Each line from 3.tmp is appended in order after the device's build.prop.
                        for (int i = 0; i < _3List.Count; i++)
                        {
                            sw.WriteLine(_3List[i]);
                        }
                        sw.Flush();
                    }
                }
                // The merged file goes back to the BackUp folder first, and su then copies it over
                // /system/build.prop.
                adb.pushFiles(System.IO.Path.Combine(AppSettings.Default.PullDirectory, "build.prop"), "/mnt/sdcard/Droid_Manager/BackUp/build.prop");
                adb.CustomAdbCommandNoReturn("shell su -c \"cp /mnt/sdcard/Droid_Manager/BackUp/build.prop /system/build.prop\"");
                AppSettings.Default.Permissions = "644";
                AppSettings.Default.Save();
                adb.setPermissions(adb.AndroidDevice(), "/system/build.prop");
            }
            // Runs after either branch, even when no build.prop was written.
            adb.RemountSystemRO();

            // Each known name is deleted whether or not it was present in the backup.
            adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/bootanimation.tgz");
            adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/InitdScripts.tgz");
            adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/build.prop");
            adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/3.tmp");
            adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/" + backupFileName);
            // This method is not on the UI thread, so the storyboard is started through the
            // window's Dispatcher.
            this.Dispatcher.BeginInvoke(new Action(delegate()
            {
                BeginStoryboard(Resources["HideMessage"] as Storyboard);
            }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // If the main window is not an InitializationWindow, the cast gives null and the
            // resulting exception is swallowed.
            try
            {
                (Application.Current.MainWindow as InitializationWindow).WindowState = WindowState.Normal;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Each checkbox handler keeps its restore flag in step with the box's state.
        /// </summary>
        private void chkInit_Checked(object sender, RoutedEventArgs e)
        {
            restoreInitScripts = true;
        }

        private void chkBoot_Checked(object sender, RoutedEventArgs e)
        {
            restoreBoot = true;
        }

        private void chkBuild_Checked(object sender, RoutedEventArgs e)
        {
            restoreBuild = true;
        }

        private void chkInit_Unchecked(object sender, RoutedEventArgs e)
        {
            restoreInitScripts = false;
        }

        private void chkBoot_Unchecked(object sender, RoutedEventArgs e)
        {
            restoreBoot = false;
        }

        private void chkBuild_Unchecked(object sender, RoutedEventArgs e)
        {
            restoreBuild = false;
        }

        /// <summary>
        /// All three extras are restored by default unless a checkbox is cleared.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            restoreBuild = true;
            restoreInitScripts = true;
            restoreBoot = true;
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Restore stays disabled while the path box is empty.
            if(textBox1.Text.Length == 0)
            {
                btnRestore.IsEnabled = false;
                return;
            }
            btnRestore.IsEnabled = true;
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // Adds the progress control and shows it before the restore is queued, so the window
            // keeps responding during the device work.
            grdMessages.Children.Add(new RestoreProcess { VerticalAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center });
            BeginStoryboard(Resources["ShowMessage"] as Storyboard);
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartRestore), FileTitle);
        }
    }
}
