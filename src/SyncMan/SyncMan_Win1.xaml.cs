/*
 * Device-picker page of the sync wizard: two combo boxes choose the source and destination
 * serials, and each choice fills in that device's brand, Android version and serial through the
 * shared AdbManager. The chosen serials are kept in SourceDevice and DestinationDevice, which
 * SyncManager reads when moving to the next step. On load, the page fills the lstDevices object
 * held in its resources with adb's connected devices.
 */
using System;
using DroidManager.Core.Classes.Base;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace DroidManager.SyncMan
{
    /// <summary>
    /// Interaction logic for Win1.xaml
    /// </summary>
    public partial class Win1 : UserControl
    {
        AdbManager adb;

        private string _SourceDevice;

        public string SourceDevice
        {
            get { return this._SourceDevice; }
            set { this._SourceDevice = value; }
        }

        private string _DestinationDevice;

        public string DestinationDevice
        {
            get { return this._DestinationDevice; }
            set { this._DestinationDevice = value; }
        }

        public Win1(AdbManager adbMan)
        {
            this.InitializeComponent();
            adb = adbMan;
        }

        private void comSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SourceDevice = comSource.SelectedItem.ToString();
                // Slot 0 is used for the source; the destination handler passes 1 to the same
                // calls.
                blkSourceDevice.Text = adb.getDeviceBrand(adb.setSourceDevice(SourceDevice),0);
                blkSourceAndroid.Text = adb.getAndroidVersion(0);
                blkSourceSerial.Text = SourceDevice;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void comDestination_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Unlike the source handler, this one swallows any error without showing a
                // message.
                DestinationDevice = comDestination.SelectedItem.ToString();
                blkDestinationDevice.Text = adb.getDeviceBrand(adb.setSourceDevice(DestinationDevice),1);
                blkDestinationAndroid.Text = adb.getAndroidVersion(1);
                blkDestinationSerial.Text = DestinationDevice;
            }
            catch (Exception) { }       
        }

        int count;
        int itemsCount;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            itemsCount = count = adb.getCount();
            // Fetches the lstDevices object declared in the page's resources as
            // "connectedDevices", which is then filled with adb's device list.
            items = (lstDevices)this.Resources["connectedDevices"];
           
            items.ConnectedDevices = adb.getConnectedDevices();
        }

        private void ListenForDevices(object obj)
        {
            while (true)
            {

                adb.RefreshDeviceList();
                items.ConnectedDevices = adb.getConnectedDevices();

                Thread.Sleep(2000);
            }
        }

        lstDevices items;
        private void RemoveItems()
        {
           
        }



    }
}
