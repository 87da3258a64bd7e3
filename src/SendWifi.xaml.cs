using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using DroidManager.Core;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Sends device files and folders to a PC whose WiFi window (MainWindow) is receiving. Each item
    /// is pulled into GlobalVariables.Folder_Temp, then every file of it goes by SendFiles; the
    /// receiver keeps file names only, so a folder arrives as its files.
    /// </summary>
    public partial class SendWifi : Window
    {
        List<string> DevicePaths;
        AdbManager adb;

        public SendWifi(List<string> devicePaths, AdbManager adbMan)
        {
            InitializeComponent();
            DevicePaths = devicePaths;
            adb = adbMan;
            lstItems.ItemsSource = DevicePaths;
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            btnSend.IsEnabled = false;
            txtStatus.Text = "";
            ThreadPool.QueueUserWorkItem(Send, txtAddress.Text.Trim());
        }

        /// <summary>
        /// Runs on a pool thread. A failed item is reported and the next one is sent.
        /// </summary>
        private void Send(object address)
        {
            bool changeBack = Utils.PreventPullDirFromOpenining();
            foreach (string devicePath in DevicePaths)
            {
                try
                {
                    string name = devicePath.TrimEnd('/').Substring(devicePath.TrimEnd('/').LastIndexOf('/') + 1);
                    string local = Path.Combine(GlobalVariables.Folder_Temp, name);
                    // A folder left by an earlier send would be pulled into, and its old files sent again.
                    if (Directory.Exists(local))
                        Directory.Delete(local, true);
                    PrintStatus("Pulling " + devicePath);
                    adb.pullFiles(devicePath, name, true);
                    IEnumerable<string> files = Directory.Exists(local) ? Directory.EnumerateFiles(local, "*", SearchOption.AllDirectories) : new[] { local };
                    foreach (string file in files)
                    {
                        long size = new FileInfo(file).Length;
                        PrintStatus("Sending " + Path.GetFileName(file));
                        SendFiles.SendFile(address.ToString(), file, sent => blkProgress.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            blkProgress.Text = "Sent: " + sent + " of " + size + " bytes";
                        })));
                    }
                }
                catch (Exception ex)
                {
                    PrintStatus(ex.Message);
                }
            }
            Utils.UndoSettings(changeBack);
            PrintStatus(GlobalVariables.GetUIString("Header_Done"));
            btnSend.Dispatcher.BeginInvoke(new Action(() => { btnSend.IsEnabled = true; }));
        }

        private void PrintStatus(string Message)
        {
            txtStatus.Dispatcher.BeginInvoke(new Action(() => { txtStatus.Text += "-- " + Message + "\n"; }));
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
