/*
 * Runs a three-step sync wizard in the grid grd, showing one page at a time: a Win0 start page,
 * the Win1 device picker, then the Win2 options page. flag holds the current step; Next (button2)
 * moves it forward, and Back (button3) only returns from step 1. At the last step the options are
 * read on the UI thread, the window is disabled, and Sync runs on a pool thread, copying in one or
 * both directions with SendManager before it reports the result and closes. On load, a
 * SyncManagerTemp folder is made under the pull directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using DroidManager.Core.Classes.Base;
using System.Windows;
using DroidManager.SyncMan;
using DroidManager.SendUSB;
using RegawMOD.Android;
using System.IO;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for SyncManager.xaml
    /// </summary>
    public partial class SyncManager : Window
    {
        AdbManager adb;

        public SyncManager(AdbManager adbMan)
        {
            this.InitializeComponent();
            adb = adbMan;
            // win1 is built once here, so serials picked on it survive going Back to the start
            // page and forward again.
            win1 = new Win1(adb);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Win0 home = new Win0();
            this.grd.Children.Add(home);

            CreateTempDir();
        }

        private void CreateTempDir()
        {
            try
            {
                // CreateDirectory does nothing if the folder already exists; any other failure is
                // ignored.
                Directory.CreateDirectory(Path.Combine(AppSettings.Default.PullDirectory, "SyncManagerTemp"));
            }
            catch (Exception) { }
        }

        private string SourceDevice;
        private string DestinationDevice;
        private int flag = 0;
        private Win1 win1;
        private Win2 win2;
        /// <summary>
        /// Also copies the chosen serials into SourceDevice and DestinationDevice, which Sync later
        /// reads. Two unset serials (both null) count as the same.
        /// </summary>
        private bool sameDevices()
        {
            this.SourceDevice = this.win1.SourceDevice;
            this.DestinationDevice = this.win1.DestinationDevice;
            if (this.SourceDevice == this.DestinationDevice)
                return true;
            return false;
        }

        /// <summary>
        /// Next: step 0 swaps in the device page; step 1 swaps in the options page only when source
        /// and destination serials differ; step 2 runs the sync.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            switch (flag)
            {

                case 0:
                    this.grd.Children.RemoveAt(0);
                    this.grd.Children.Add(win1);
                    this.flag++;
                    this.button3.IsEnabled = true;
                    break;
                case 1:
                    if (!this.sameDevices())
                    {
                        this.grd.Children.RemoveAt(0);
                        this.grd.Children.Add(win2 = new Win2(adb));
                        this.button2.Content = "Finish";
                        this.button3.IsEnabled = false;
                        this.flag++;
                    }
                    else
                    {
                        MessageBox.Show("Selected devices share the same serial number, please choose different device for source or destination", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning); ;
                    }
                    break;
                case 2:
                    // Read here on the UI thread, since Sync runs on a pool thread and does not
                    // touch the controls.
                    List<string> items = win2.listBox1.SelectedItems.Cast<string>().ToList();
                    bool overwrite = win2.checkBox1.IsChecked == true;
                    // A checked radioButton2 turns off copying to the destination, and a checked
                    // radioButton1 turns off copying to the source. With neither checked, both
                    // directions run, source to destination first.
                    bool toDestination = win2.radioButton2.IsChecked != true;
                    bool toSource = win2.radioButton1.IsChecked != true;
                    win2.textBlock3.Text = "Syncing ...";
                    // The whole window stays disabled until Sync's closing callback, so Next
                    // cannot queue a second run.
                    this.IsEnabled = false;
                    ThreadPool.QueueUserWorkItem(o => Sync(items, overwrite, toDestination, toSource));
                    break;
            }
        }

        /// <summary>
        /// Back only acts at step 1 and does nothing at other steps; it builds a new Win0 instead
        /// of reusing one.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            switch (flag)
            {
                case 1:
                    this.grd.Children.RemoveAt(0);
                    this.grd.Children.Add(new Win0());
                    this.flag--;
                    this.button3.IsEnabled = false;
                    break;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs on a pool thread: copies the chosen items source to destination and/or destination
        /// to source, then tells the outcome and closes the wizard.
        /// </summary>
        private void Sync(List<string> items, bool overwrite, bool toDestination, bool toSource)
        {
            string result = "Sync Done";
            try
            {
                if (toDestination)
                    Sync(SourceDevice, DestinationDevice, items, overwrite);
                if (toSource)
                    Sync(DestinationDevice, SourceDevice, items, overwrite);
            }
            catch (Exception ex)
            {
                // A failure in the first direction skips the second, and the exception message
                // replaces the result text.
                result = ex.Message;
            }
            // The message and Close are queued to the UI thread because this method runs on a pool
            // thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(result, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                    this.Close();
                }));
        }

        private void Sync(string from, string to, List<string> items, bool overwrite)
        {
            // One SendManager per direction: it is built for the from serial, then pointed at the
            // to serial before Sync copies the items.
            SendManager send = new SendManager(from, AndroidController.Instance);
            send.setDestinationDev(to);
            send.Sync(items, overwrite);
        }

    }
}
