using System;
using System.Windows.Controls;
using DroidManager.Core.Classes.Base;
using System.Windows;
using DroidManager.SyncMan;
using System.IO;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for SyncManager.xaml
    /// </summary>
    public partial class SyncManager : Window
    {
        AdbManager adb;

        /// <summary>
        /// Win1 is built once here and reused, so the device choices survive going back and forth
        /// between steps.
        /// </summary>
        public SyncManager(AdbManager adbMan)
        {
            this.InitializeComponent();
            adb = adbMan;
            win1 = new Win1(adb);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Win0 home = new Win0();
            this.grd.Children.Add(home);

            // Creates SyncManagerTemp under the pull directory. Any error is ignored, so later
            // steps cannot rely on the folder existing.
            CreateTempDir();
        }

        private void CreateTempDir()
        {
            try
            {
                Directory.CreateDirectory(Path.Combine(AppSettings.Default.PullDirectory, "SyncManagerTemp"));
            }
            catch (Exception) { }
        }

        private string SourceDevice;
        private string DestinationDevice;
        /// <summary>
        /// Wizard step: 0 is the welcome page, 1 is device selection, 2 means devices were
        /// accepted.
        /// </summary>
        private int flag = 0;
        private Win1 win1;
        /// <summary>
        /// Copies the current choices from win1 before comparing them. Two unselected (null)
        /// devices count as the same.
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
        /// Next: step 0 swaps in the device page; step 1 advances only when source and destination
        /// serials differ.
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
                        this.flag++;
                    }
                    else
                    {
                        MessageBox.Show("Selected devices share the same serial number, please choose different device for source or destination", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning); ;
                    }
                    break;
            }
        }

        /// <summary>
        /// Back: only step 1 can go back, and it builds a fresh welcome page.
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

    }
}
