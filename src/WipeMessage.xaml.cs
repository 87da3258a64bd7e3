using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Overlay of the device manager's wipe buttons. It shows the message and wipes only when Wipe
    /// is clicked: flag 0 the dalvik-cache, 1 the cache partition, 2 the data partition (all of
    /// /data but media, the phone's internal storage, as a recovery wipe leaves it). Dismiss sets
    /// isInitDone, which ends the owner's ShowMessage wait.
    /// </summary>
    public partial class WipeMessage : UserControl
    {
        AdbManager adb;
        int WipeFlag;

        public WipeMessage(string Message, AdbManager adbMan, int wipeFlag)
        {
            InitializeComponent();
            blkMessage.Text = Message;
            adb = adbMan;
            WipeFlag = wipeFlag;
            // The owner also shows plain messages through this control, so the button says what it wipes.
            btnWipe.Content = new[] { "Wipe Dalvik Cache", "Wipe Cache", "Wipe Data" }[wipeFlag];
        }

        private void btnWipe_Click(object sender, RoutedEventArgs e)
        {
            btnWipe.IsEnabled = btnDismiss.IsEnabled = false;
            ThreadPool.QueueUserWorkItem(Wipe);
        }

        /// <summary>
        /// Runs on a pool thread. What rm prints is shown; nothing printed means done.
        /// </summary>
        private void Wipe(object obj)
        {
            string result = "";
            try
            {
                switch (WipeFlag)
                {
                    case 0:
                        result = adb.DeleteItem("/data/dalvik-cache/*");
                        break;
                    case 1:
                        result = adb.DeleteItem("/cache/*");
                        break;
                    case 2:
                        foreach (string entry in adb.getDirectoryMap("/data/", true))
                        {
                            if (entry != ".." && entry != "media/")
                                result += adb.DeleteItem("/data/" + entry);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                blkMessage.Text += "\n-- " + (result.Trim().Length == 0 ? GlobalVariables.GetUIString("Header_Done") : result.Trim());
                btnDismiss.IsEnabled = true;
            }));
        }

        private void btnDismiss_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }
    }
}
