/*
 * Undoes the tweak screen's changes on the device. It deletes /system/etc/init.d/ and, when a
 * backup folder exists for the device serial under PullDirectory\BackUp, pushes the saved
 * build.prop back with 644 permissions. Restore runs on a pool thread queued from Loaded and posts
 * each progress line through blkProgess's dispatcher. Dismiss sets isInitDone and saves the
 * settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.IO;

namespace DroidManager.Logs
{
    /// <summary>
    /// Interaction logic for RestoreDefaultState.xaml
    /// </summary>
    public partial class RestoreDefaultState : System.Windows.Controls.UserControl
    {
        AdbManager adb;

        public RestoreDefaultState(AdbManager adbMan)
        {
            InitializeComponent();
            adb = adbMan;
        }

        private void btnDismiss_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        private void Restore(object obj)
        {
            // The first post assigns Text instead of appending, so any earlier contents are
            // cleared before the progress lines are added.
            blkProgess.Dispatcher.BeginInvoke(new Action(() => { blkProgess.Text = "-- Removing Init.d Scripts ...\n"; }));
            adb.RemountSystemRW();
            // The scripts folder is deleted whether or not a backup exists, so without a backup
            // only the scripts are removed.
            adb.DeleteItem("/system/etc/init.d/");
            blkProgess.Dispatcher.BeginInvoke(new Action(() => { blkProgess.Text += "-- Init.d Scripts Removed ...\n-- Checking For Old Build.prop File ...\n"; }));
            // Whether build.prop is replaced depends on the serial's folder existing, not on the
            // file inside it.
            if (Directory.Exists(Path.Combine(AppSettings.Default.PullDirectory, "BackUp", adb.AndroidDevice().SerialNumber)))
            {
                blkProgess.Dispatcher.BeginInvoke(new Action(() => { blkProgess.Text += "-- Old Build.prop File Found ...\n-- Restoring Build.prop File ...\n"; }));
                // The current build.prop is kept on the device as build.prop.old before the backup
                // is pushed over it; the rename leaves /system read-only, so it is made writable again.
                adb.RenameItem("/system/build.prop", "build.prop.old");
                adb.RemountSystemRW();
                adb.pushFiles(Path.Combine(AppSettings.Default.PullDirectory, "BackUp", adb.AndroidDevice().SerialNumber, "build.prop"), "/system/build.prop");
                adb.setPermissionsByDigit(adb.AndroidDevice(), "/system/build.prop", 644);
            }
            // Reached on both paths, so /system ends read-only whether or not build.prop was
            // restored.
            adb.RemountSystemRO();
            blkProgess.Dispatcher.BeginInvoke(new Action(() => { blkProgess.Text += "-- Restore Process Done, Please Reboot Device For Changes To Take Effect ..."; }));
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(Restore);
        }

        private void btnRebootDevice_Click_1(object sender, RoutedEventArgs e)
        {
            blkProgess.Text += "-- Rebooting Device ...";
            adb.RebootDevice();
        }
    }
}
