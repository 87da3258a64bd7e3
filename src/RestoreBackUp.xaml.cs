/*
 * Window that lists backup names handed in by the caller and lets the user restore or delete one
 * on the device through AdbManager. Restore passes the chosen name to adb.RestoreBackUp, stores
 * its result in adb.DummyRestoreResult for the caller and closes the window. Delete removes the
 * entry on the device and rebinds the list from a fresh device listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for RestoreBackUp.xaml
    /// </summary>
    public partial class RestoreBackUp : Window
    {
        #region Private Variables
        List<string> lstBackUpFiles;
        AdbManager adb;
        #endregion

        #region Constructors
        public RestoreBackUp(List<string> backUpFiles, AdbManager adbMan)
        {
            this.InitializeComponent();
            lstBackUpFiles = backUpFiles;
            adb = adbMan;
        }
        #endregion

        #region Event Handlers
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            listBox1.ItemsSource = lstBackUpFiles;            
        }

        private void btnRestoreBackUp_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is set here because the button is enabled only while something is
            // selected. If an "external." twin of the name is listed, that one is restored
            // instead: choosing app.x restores external.app.x when both are listed.
            string PackageTitle = listBox1.SelectedItem.ToString();
            if (listBox1.Items.Contains("external." + PackageTitle))
            {
                PackageTitle = "external." + PackageTitle;
            }

            textBlock1.Text += ": Stopping Android System & Restoring BackUp ...";

            var result = adb.RestoreBackUp(PackageTitle);
            // Output that is empty or only whitespace counts as success and is replaced by a fixed
            // message.
            if (result.Trim() == "")
            {
                adb.DummyRestoreResult = "Restore Successfully Done";
            }
            else
            {
                adb.DummyRestoreResult = result;
            }
            this.Close();
        }
        private void btnDeleteBackUp_Click(object sender, RoutedEventArgs e)
        {
            string BackupToDelete = listBox1.SelectedItem.ToString();
            // An "external." entry is deleted together with its plain-named counterpart, so
            // deleting external.app.x also removes app.x.
            if (BackupToDelete.Contains("external."))
            {
                adb.DeleteItem("/sdcard/Droid_Manager/BackUp/" + BackupToDelete);
                adb.DeleteItem("/sdcard/Droid_Manager/BackUp/" + BackupToDelete.Replace("external.", ""));
            }
            else
            {
                adb.DeleteItem("/sdcard/Droid_Manager/BackUp/" + BackupToDelete);
            }
            var newList = adb.getDirectoryMap("/sdcard/Droid_Manager/BackUp");
            // The delete counts as failed when the fresh listing is not shorter than the displayed
            // list and is not empty; an empty listing is always rebound.
            if (newList.Count >= listBox1.Items.Count && newList.Count != 0)
            {
                MessageBox.Show("Failed To Delete BackUp Files", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // Clearing ItemsSource first drops the old binding before the new listing is
                // shown.
                listBox1.ItemsSource = null;
                listBox1.ItemsSource = newList;
            }
        }

        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Buttons are enabled only while something is selected; a rebound list has no
            // selection.
            if (listBox1.SelectedIndex == -1)
            {
                btnDeleteBackUp.IsEnabled = false;
                btnRestoreBackUp.IsEnabled = false;
            }
            else
            {
                btnDeleteBackUp.IsEnabled = true;
                btnRestoreBackUp.IsEnabled = true;
            }
        }
        #endregion
    }
}
