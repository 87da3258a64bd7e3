/*
 * Reboots the connected device, waits for it to come back and then reports whether a file named
 * Test.log is listed in /data/, which the on-screen text treats as proof that init.d scripts run.
 * The work runs on a thread-pool thread started from Loaded. Every progress line is posted back to
 * the UI through Dispatcher.BeginInvoke, and the Done button is enabled only after the check
 * finishes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Security.Cryptography;
using Ionic.Zip;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DroidManager.Core.Classes.Base;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDrop = System.Windows.DragDrop;
using DragDropEffects = System.Windows.DragDropEffects;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace DroidManager.Logs
{
    /// <summary>
    /// Interaction logic for NandroidBackupLog.xaml
    /// </summary>
    public partial class NandroidBackupLog : UserControl
    {
        AdbManager adb;

        public NandroidBackupLog(AdbManager adbMan)
        {
            InitializeComponent();
            adb = adbMan;
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            blkProgress.Text = "Check For Init.d Support Started ...";
            // Queued to the pool so the reboot and WaitForDevice block a worker thread instead of
            // the UI.
            ThreadPool.QueueUserWorkItem(check);
        }

        private void check(object obj)
        {
            // BeginInvoke calls made from this one thread are queued in order, so the progress
            // lines appear in the order they are posted.
            Dispatcher.BeginInvoke(new Action(() => { blkProgress.AppendText("\nRebooting Device ..."); }));
            adb.RebootDevice();
            Thread.Sleep(500);
            adb.RefreshDeviceList();
            adb.a_Device = null;
            Dispatcher.BeginInvoke(new Action(() => { blkProgress.AppendText("\nWaiting For Device ..."); }));
            Dispatcher.BeginInvoke(new Action(() => { blkProgress.AppendText("\nIf Device Finishes Booting And This Message Is Still Here\nPlease Disconnect Then Reconnect The Device ..."); }));
            // Nothing after this call runs until WaitForDevice returns, so until then the Done
            // button stays disabled.
            adb.WaitForDevice();
            Dispatcher.BeginInvoke(new Action(() => { blkProgress.AppendText("\nConnected To Device, Checking Support ..."); }));
            if (adb.getDirectoryMap("/data/").Contains("Test.log"))
                Dispatcher.BeginInvoke(new Action(() => { blkProgress.AppendText("\nKernel Now Support Init.d Scripts"); }));
            else
                Dispatcher.BeginInvoke(new Action(() => { blkProgress.AppendText("\nKernel Doesn't Support Init.d Scripts :("); }));
            Dispatcher.BeginInvoke(new Action(() => { btnDone.IsEnabled = true; }));
        }

        private void btnDone_Click_1(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }
    }
}
