/*
 * Pushes a file named on the command line to a connected Android device over adb, reports progress
 * through tray balloon tips, and then shuts the application down. A "StartFlags" file in a temp
 * folder coordinates transfers: when no AdbManager is supplied, a thread-pool thread waits until
 * that file is gone, creates it, and then starts its own transfer. Transfers run on the UI thread
 * through the Dispatcher. The success and error paths queue Sleep, which deletes the flag and
 * exits after a delay.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DroidManager.Core;
using DroidManager.Core.Classes.Base;
using System.Windows.Controls;
using System.Timers;
using System.Windows.Media;

namespace DroidManager.Hidden
{
    public partial class SendTo : Window
    {
        /// <summary>
        /// Created in Window_Loaded. ShowBaloon and ExitDroidManager dereference it, so they must
        /// not run before the window has loaded.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon;
        string[] Args { get; set; }
        private int _Files_Left = 0;
        private int Files_Left
        {
            get { return _Files_Left; }
            set { _Files_Left = value; }
        }
        /// <summary>
        /// If this is null at load, WaitForTransfer builds its own AdbManager once the flag file is
        /// gone.
        /// </summary>
        AdbManager adb;
        public SendTo(string[] args, AdbManager adbMan)
        {
            InitializeComponent();
            Args = args;
            adb = adbMan;
        }
        
        /// <summary>
        /// A zero timeout leaves it to the system how long the tip stays visible.
        /// </summary>
        public void ShowBaloon(string Message, string Title = "Droid Manager")
        {
            notifyIcon.BalloonTipText = Message;
            notifyIcon.BalloonTipTitle = Title;
            notifyIcon.ShowBalloonTip(0);
        }

        
        
        /// <summary>
        /// Runs on a thread-pool thread and polls every 500 ms while the flag file exists. Balloon
        /// and transfer calls are sent through the Dispatcher because the NotifyIcon and the window
        /// belong to the UI thread.
        /// </summary>
        private void WaitForTransfer(object obj)
        {
            try
            {
                while (File.Exists(Path.Combine(GlobalVariables.Folder_Temp, "StartFlags")))
                {
                    Thread.Sleep(500);
                }
                this.Dispatcher.BeginInvoke((Action)(() => ShowBaloon("Transfer Started", "Droid Manager")));
                // Create a file with the start flag; the folder goes with every exit (App.OnExit)
                Directory.CreateDirectory(GlobalVariables.Folder_Temp);
                // OpenOrCreate with shared access creates or reuses the flag file. The waiting
                // loop above only checks that the file exists, not what it contains.
                using (FileStream fs = new FileStream(Path.Combine(GlobalVariables.Folder_Temp, "StartFlags"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("-s");
                }

                // The AdbManager is built here on the background thread, before the transfer is
                // handed to the UI thread.
                adb = new AdbManager(true);
                this.Dispatcher.BeginInvoke((Action)(() => TransferFilesToDevice()));
            }
            catch (Exception ex)
            {
                LogWriter.WriteError(ex.Message, "Waiting", ex.StackTrace);
                // After a failure the shutdown is still scheduled, so the process does not stay
                // open.
                System.Threading.ThreadPool.QueueUserWorkItem(Sleep);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Icon = new System.Drawing.Icon(Path.Combine(AppSettings.Default.Executable_Path, "Icons", "trayIcon.ico"));
            notifyIcon.Visible = true;
            notifyIcon.Text = "Droid Manager";

            // Without an adb instance, the rest is deferred to WaitForTransfer and this handler
            // returns at once.
            if (adb == null)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(WaitForTransfer);
                return;
            }
            try
            {
                // Create a file with the start flag; the folder goes with every exit (App.OnExit)
                Directory.CreateDirectory(GlobalVariables.Folder_Temp);
                using (FileStream fs = new FileStream(Path.Combine(AppSettings.Default.PullDirectory, "Temp", "StartFlags"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("-s");
                }

                ShowBaloon("Transferring Files", "Droid Manager");
                // If adb is not running, a message box points to the error log. If no device is
                // connected, a balloon tip is shown. Both cases then schedule the exit.
                if (adb.isAdbOn)
                {
                    if (adb.HasConnectedDevices)
                    {
                        TransferFilesToDevice();
                    }
                    else
                    {
                        ShowBaloon("No connected device found, please connect a device and try again", "Droid Manager");
                        System.Threading.ThreadPool.QueueUserWorkItem(Sleep);
                    }
                }
                else
                {
                    MessageBox.Show("An error prevented adb server from starting up, error log can be found at: " + System.IO.Path.Combine(AppSettings.Default.PullDirectory, "Logs", "Error.txt"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Hand);
                    System.Threading.ThreadPool.QueueUserWorkItem(Sleep);
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteError(ex.Message, "First send to", ex.StackTrace);
                System.Threading.ThreadPool.QueueUserWorkItem(Sleep);
            }
        }

        /// <summary>
        /// Remounts system read-write, asks the device for $EXTERNAL_STORAGE through su, and pushes
        /// the file to the root of that storage under the same name. For example, a reply of
        /// "/sdcard\n" trims to "/sdcard", so C:\a\b.txt is pushed to "/sdcard/b.txt".
        /// </summary>
        private void TransferFilesToDevice()
        {
            try
            {
                adb.RemountSystemRW();
                string device_esd = adb.CustomAdbCommand("shell su -c \"echo $EXTERNAL_STORAGE\"");
                string esd_path = device_esd.Trim() + "/";
                
                // The second command-line argument holds the source path. FileInfo is used only to
                // get its file name.
                var toprocess = new FileInfo(Args[1]);
                
                adb.pushFiles(Args[1], esd_path + toprocess.Name);

                
                ShowBaloon("Transferring files done. Exiting Droid Manager", "Droid Manager");
                adb.RemountSystemRO();

                System.Threading.ThreadPool.QueueUserWorkItem(Sleep);
            }
            catch (Exception ex)
            {
                LogWriter.WriteError(ex.Message, "Sending Files To Phone via Send To Menu Item", "Stack Trace: ", ex.StackTrace);
                System.Threading.ThreadPool.QueueUserWorkItem(Sleep);
            }
        }


        /// <summary>
        /// The 5-second delay gives the last balloon time to show. The flag file is deleted before
        /// ExitDroidManager runs, because both are queued on the same Dispatcher in that order.
        /// </summary>
        private void Sleep(object obj)
        {
            Thread.Sleep(5000);
            try
            {
                this.Dispatcher.BeginInvoke((Action)(() => { File.Delete(Path.Combine(AppSettings.Default.PullDirectory, "Temp", "StartFlags")); }));
                this.Dispatcher.BeginInvoke((Action)(() => ExitDroidManager()));
            }
            catch (Exception ex)
            {
                LogWriter.WriteError(ex.Message, "Terminating Droid Manager", "Stack Trace:", ex.StackTrace);
            }
        }

        private void ExitDroidManager()
        {
            // The adb server is killed only when no other process with this process's name is
            // running. With two or more such processes, it is left running.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Count() <= 1)
            {
                this.Dispatcher.BeginInvoke((Action)(() => adb.KillAdbServer()));
            }

            // The tray icon is hidden before shutdown so that it does not linger in the
            // notification area.
            notifyIcon.Visible = false;
            App.Current.Shutdown();
        }
    }
}
