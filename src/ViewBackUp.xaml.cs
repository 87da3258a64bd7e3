/*
 * Lists phone backups through an AdbManager and lets the user restore or delete them, or restore a
 * local zip. A restore runs on a pool thread over a copy of the selection. After each successful
 * item, the two check boxes decide whether the backup is pulled to the PC and whether it is
 * deleted from the phone. The restore button alternates between starting a restore and resetting
 * the view, and each step plays its own storyboard. A delete re-reads the phone's backup folder
 * and rebinds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using Ionic.Zip;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for ViewBackUp.xaml
    /// </summary>
    public partial class ViewBackUp : UserControl
    {
        /// <summary>
        /// Mirrors checkBox1; when false, each successfully restored backup is deleted from the
        /// phone.
        /// </summary>
        bool KeepOnPhone = true;
        /// <summary>
        /// Names shown in listBox1, also searched for an "external." counterpart during restore; it
        /// is replaced by the re-read list after a delete.
        /// </summary>
        List<string> lstBackUpFiles;
        AdbManager adb;

        public ViewBackUp(List<string> backUpFiles, AdbManager adbMan)
        {
            InitializeComponent();
            lstBackUpFiles = backUpFiles;
            adb = adbMan;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            listBox1.ItemsSource = lstBackUpFiles;
        }
        /// <summary>
        /// Mirrors checkBox2; when true, each successfully restored backup is pulled to the PC.
        /// </summary>
        bool CopyToPC;
        /// <summary>
        /// 0: the next click starts a restore; 1: the next click resets the button text and plays
        /// restoreDone.
        /// </summary>
        int RestoreFlag = 0;
        private void btnRestoreBackUp_Click(object sender, RoutedEventArgs e)
        {
            switch (RestoreFlag)
            {
                case 0:
                    blkRestoreStatus.Text = "Restore Process Started";
                    // A copy of the selected items is handed to a pool thread and read there, so
                    // changing the selection meanwhile does not touch the restore.
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(RestoreSelected), listBox1.SelectedItems.Cast<object>().ToList());
                    btnRestoreBackUp.Content = "Choose Another BackUp";
                    BeginStoryboard((Storyboard)this.Resources["startrestoring"]);
                    RestoreFlag = 1;
                    break;
                case 1:
                    btnRestoreBackUp.Content = "Restore BackUp";
                    BeginStoryboard((Storyboard)this.Resources["restoreDone"]);
                    RestoreFlag = 0;
                    break;
            }
        }
        /// <summary>
        /// Runs on a pool thread; the status updates are marshalled to the UI with BeginInvoke.
        /// </summary>
        void RestoreSelected(object sender)
        {
            string re = "";
            string failed = null;
            // Counter shown in the status text, starting at 1 for the first item.
            int i = 1;
            
            IList<object> selectedItems = (IList<object>)sender;
            foreach (string s in selectedItems)
            {
                this.blkRestoreStatus.Dispatcher.BeginInvoke(new Action(() => { this.blkRestoreStatus.Text = "Restoring BackUp " + i + " From " + selectedItems.Count; }));
                string s1=s;
                // When the list also holds an "external."-prefixed copy of the name, that copy is
                // restored instead. For example, selecting "a.zip" while "external.a.zip" is
                // listed restores "external.a.zip", and both names are then pulled or deleted.
                if (lstBackUpFiles.Contains("external." + s1))
                {
                    s1="external."+s1;
                }
                
                re = adb.RestoreBackUp(s1);
                i++;
                // Empty output after trimming counts as success; any text is taken as the error
                // message.
                if (re.Trim() == "")
                {
                    if (this.CopyToPC == true)
                    {
                        this.blkRestoreStatus.Dispatcher.BeginInvoke(new Action(() => { blkRestoreStatus.Text = "Copying Back Up To: " + AppSettings.Default.PullDirectory; }));
                        adb.pullFiles("/mnt/sdcard/Droid_Manager/BackUp/" + s, s, false);
                        adb.pullFiles("/mnt/sdcard/Droid_Manager/BackUp/" + s1, s1, false);
                        this.blkRestoreStatus.Dispatcher.BeginInvoke(new Action(() => { blkRestoreStatus.Text = "Back Up Copied To: " + AppSettings.Default.PullDirectory; }));
                    }
                    if (KeepOnPhone == false)
                    {
                        adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/" + s);
                        adb.DeleteItem("/mnt/sdcard/Droid_Manager/BackUp/" + s1);
                    }
                }
                else
                    failed = adb.DummyRestoreResult = re;
            }
            // Posted after the loop: the last error, or success when every restore succeeded.
            this.blkRestoreStatus.Dispatcher.BeginInvoke(new Action(() => { this.blkRestoreStatus.Text = adb.DummyRestoreResult = failed ?? "Restore Successfully Done"; }));
        }

        /// <summary>
        /// Deleting an "external." name also removes its unprefixed file. Success is judged by
        /// re-reading the folder: with 3 items listed, a re-read of 2 rebinds the list, while 3 or
        /// more reports a failure and leaves the list unchanged. An empty folder always counts as
        /// success.
        /// </summary>
        private void btnDeleteBackUp_Click(object sender, RoutedEventArgs e)
        {
            string fileName = listBox1.SelectedItem.ToString();
            if (fileName.Contains("external."))
            {
                adb.DeleteItem("/sdcard/Droid_Manager/BackUp/" + fileName);
                adb.DeleteItem("/sdcard/Droid_Manager/BackUp/" + fileName.Replace("external.", ""));
            }
            else
            {
                adb.DeleteItem("/sdcard/Droid_Manager/BackUp/" + fileName);
            }
            List<string> lstBackUp = adb.getDirectoryMap("/sdcard/Droid_Manager/BackUp");
            if (lstBackUp.Count >= listBox1.Items.Count && lstBackUp.Count != 0)
            {
                MessageBox.Show("Failed To Delete BackUp Files", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error); 
                return;
            }
            // The field takes the new list as well, so later "external." lookups in
            // RestoreSelected use the current names.
            listBox1.ItemsSource = null;
            listBox1.ItemsSource = lstBackUpFiles = lstBackUp;
        }

        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Buttons follow whether anything is selected; a rebound list has no selection.
            if (listBox1.SelectedIndex == -1)
            {
                btnDeleteBackUp.IsEnabled = false;
                btnRestoreBackUp.IsEnabled = false;
                return;
            }
            btnDeleteBackUp.IsEnabled = true;
            btnRestoreBackUp.IsEnabled = true;
            
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone=true;
            AppSettings.Default.Save();
        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            this.KeepOnPhone = true;
        }

        private void checkBox2_Checked(object sender, RoutedEventArgs e)
        {
            this.CopyToPC = true;
        }

        /// <summary>
        /// Turning off the copy also re-checks keep-on-phone, which clears delete-after-restore for
        /// that combination.
        /// </summary>
        private void checkBox2_Unchecked(object sender, RoutedEventArgs e)
        {
            this.CopyToPC = false;
            if (KeepOnPhone== false)
            {
                checkBox1.IsChecked = true;
                KeepOnPhone = true;
            }
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            this.KeepOnPhone = false;
        }

        /// <summary>
        /// Runs on the UI thread. If the dialog is cancelled, FileNames is empty and nothing is
        /// pushed, though the status text is still set. Each chosen zip is pushed to the phone's
        /// backup folder and restored by its file name. On an error, Yes moves on and No stops the
        /// remaining files.
        /// </summary>
        private void btnRestoreLocalBackUp_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog; 
            fileDialog= new OpenFileDialog();
                fileDialog.Filter = "Zip Files|*.zip";
                fileDialog.Multiselect = false;
                fileDialog.ShowDialog();
                List<string> backup = fileDialog.FileNames.ToList();
                blkRestoreStatus.Text = "Restore Process Started";
                // Makes Droid_Manager under /mnt/sdcard/ before the push.
                adb.CreateFolder("Droid_Manager", "/mnt/sdcard/");
                string re; 
                FileInfo fil;
                foreach (string s in backup)
                {
                    fil = new FileInfo(s);
                    adb.pushFiles(s, "/mnt/sdcard/Droid_Manager/BackUp/");
                    re = adb.RestoreBackUp(fil.Name);
                    if (re.Trim() != "")
                    {
                        MessageBoxResult dr = MessageBox.Show("Error Restoring BackUp: " + re + "\n" +"Do You Want To Continue or Abort Restoring?", "Droid Manger", MessageBoxButton.YesNo, MessageBoxImage.Error);
                        switch (dr)
                        {
                            case MessageBoxResult.Yes:
                                break;
                            case MessageBoxResult.No:
                                return;
                        }
                    }
                }
        }
    }
}
