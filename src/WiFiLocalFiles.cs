/*
 * Fills the ListBox given to the constructor with PC drives and folder contents for browsing.
 * getRoot adds one item per ready drive. showLocalFiles reads a folder's subfolders and files into
 * shared lists, then AddItems turns the entries that are not hidden into items, with the full path
 * in Tag and the name in Content. Every add goes through the ListBox's Dispatcher, so these
 * methods can be called from a non-UI thread. Nothing here ever clears the ListBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.IO;

namespace DroidManager
{
    class WiFiLocalFiles
    {
        ListBox LocalFiles;

        /// <summary>
        /// Filled by getLocalFiles and read by AddItems, so the two must run in that order, as
        /// showLocalFiles does.
        /// </summary>
        List<string> lstFiles, lstDirs;
        DriveInfo drive;

        public List<string> wifiNextDirectory, wifiPreviouseDirectory;
        public WiFiLocalFiles(ListBox lstLocalFiles)
        {
            LocalFiles = lstLocalFiles;
            wifiNextDirectory = new List<string>();
            wifiPreviouseDirectory = new List<string>();
        }

        

        public void getRoot()
        {
            string[] theLogicalDrives = Directory.GetLogicalDrives();
            ListBoxItem lstItem1;
            foreach (string dvs in theLogicalDrives)
            {
                drive = new DriveInfo(dvs);
                // Drives that are not ready are skipped; Invoke waits until each item has been
                // added.
                if (drive.IsReady == true)
                {
                    lstItem1 = new ListBoxItem();
                    lstItem1.Content = dvs;
                    lstItem1.Tag = dvs;
                    LocalFiles.Dispatcher.Invoke((Action<ListBox, ListBoxItem>)this.adding, System.Windows.Threading.DispatcherPriority.Background,
                        LocalFiles, lstItem1); 
                }
            }
        }
        void getLocalFiles(string Dir)
        {
            // On a missing folder or an enumeration error the lists stay empty, so no entry of the
            // folder listed before is shown under this one.
            lstFiles = new List<string>();
            lstDirs = new List<string>();
            if (Directory.Exists(Dir))
            {
                try
                {
                    IEnumerable<string> lstDirs1 = Directory.EnumerateDirectories(Dir);
                    IEnumerable<string> lstFiles1 = Directory.EnumerateFiles(Dir); 
                    lstFiles = lstFiles1.ToList();
                    lstDirs = lstDirs1.ToList();
                }
                catch (Exception e1) { }
            }
        }
        
        public void showLocalFiles(string Dir)
        {
            getLocalFiles(Dir);
            AddItems(Dir);
        }

        private void AddItems(string directory)
        {
            ListBoxItem lstItem;

            // An exception while reading attributes stops the rest of the entries from being
            // added, and the items already added remain.
            try
            {
                foreach (string s in lstDirs)
                {
                    DirectoryInfo dir = new DirectoryInfo(s);
                    if ((dir.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        lstItem = new ListBoxItem();
                        lstItem.Content = dir.Name;
                        lstItem.Tag = s;
                        lstItem.FontWeight = FontWeights.Normal;
                        // Folders are posted without waiting for the add, while files below use
                        // Invoke and wait for each add.
                        LocalFiles.Dispatcher.BeginInvoke((Action<ListBox, ListBoxItem>)this.adding, System.Windows.Threading.DispatcherPriority.Background,
                        LocalFiles, lstItem); 
                    }
                }
                foreach (string s in lstFiles)
                {
                    FileInfo fn = new FileInfo(s);
                    if ((fn.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        lstItem = new ListBoxItem();
                        lstItem.Content = fn.Name;
                        lstItem.Tag = s;
                        lstItem.FontWeight = FontWeights.Normal;
                        LocalFiles.Dispatcher.Invoke((Action<ListBox, ListBoxItem>)this.adding, System.Windows.Threading.DispatcherPriority.Background,
                        LocalFiles, lstItem);
                    }
                }
            }
            catch (Exception ex1) { }
        }
        /// <summary>
        /// Runs on the ListBox's UI thread through the Dispatcher calls above.
        /// </summary>
        private void adding(ListBox item, ListBoxItem lstItem)
        {
            item.Items.Add(lstItem);
        }
    }
}
