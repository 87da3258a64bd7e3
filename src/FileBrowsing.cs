/*
 * Fills a given ListBox with local drives or with one folder's contents, each item showing a name
 * and carrying the full path in Tag. getRoot adds every ready drive. showLocalFiles clears the
 * box, reads a folder into the lstDirs and lstFiles fields, then adds its visible subfolders
 * before its files. Adds go through the box's dispatcher with a short timeout. NextDirectory and
 * PreviouseDirectory are public lists that start empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DroidManager
{
    class FileBrowsing
    {

        ListBox LocalFiles;
        List<string> lstDirs, lstFiles;
        DriveInfo drive;
        public List<string> NextDirectory;
        public List<string> PreviouseDirectory;
        public FileBrowsing(ListBox lstLocalFiles)
        {
            LocalFiles = lstLocalFiles;
            NextDirectory = new List<string>();
            PreviouseDirectory = new List<string>();
        }

        public void getRoot()
        {
            ListBoxItem LocalDrive;
            foreach (string driveLetter in Directory.GetLogicalDrives())
            {
                // initialize our drive info
                drive = new DriveInfo(driveLetter);

                // skip if the drive is not ready (e.g. A:\)
                if (!drive.IsReady)
                    continue;
                LocalDrive = new ListBoxItem();
                LocalDrive.Content = driveLetter;
                LocalDrive.Tag = driveLetter;
                // Invoke waits at most 550 ms for the UI thread. If the add hasn't run by then it
                // is aborted, so a busy UI thread can leave a drive out of the list.
                LocalFiles.Dispatcher.Invoke(new Action<ListBox, ListBoxItem>(adding), TimeSpan.FromMilliseconds(550), System.Windows.Threading.DispatcherPriority.Background, new object[] { LocalFiles, LocalDrive });
            }
        }

        /// <summary>
        /// Fills the shared lstDirs and lstFiles fields that AddItems reads next, so the two must
        /// run in that order, as showLocalFiles does. A listing error is swallowed. If the files
        /// fail after the folders succeeded, only folders show.
        /// </summary>
        void getLocalFiles(string Dir)
        {
            // A folder that does not exist or cannot be listed shows as empty, not with the
            // previous folder's entries.
            lstDirs = new List<string>();
            lstFiles = new List<string>();
            if (System.IO.Directory.Exists(Dir) == true)
            {
                try
                {
                    lstDirs = System.IO.Directory.EnumerateDirectories(Dir).ToList();
                    lstFiles = System.IO.Directory.EnumerateFiles(Dir).ToList();
                }
                catch (Exception ex)
                {
                }
            }
        }


        public void showLocalFiles(string Dir)
        {
            try
            {
                // Items is used directly here, unlike the adds, so the clear works only on the UI
                // thread. Any exception is swallowed, and the new items are still added.
                if (LocalFiles.Items.Count > 0)
                {
                    LocalFiles.Items.Clear();
                }
            }
            catch (Exception ex)
            {
            }
            getLocalFiles(Dir);
            AddItems(Dir);
        }
        private void AddItems(string directory)
        {
            try
            {
                foreach (string item in lstDirs)
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(item);
                    // Hidden folders and files are skipped by testing the Hidden attribute bit.
                    if ((directoryInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        ListBoxItem LocalDirectory = new ListBoxItem();
                        LocalDirectory.Content = directoryInfo.Name;
                        LocalDirectory.Tag = item;
                        LocalFiles.Dispatcher.Invoke(new Action<ListBox, ListBoxItem>(adding), TimeSpan.FromMilliseconds(500), System.Windows.Threading.DispatcherPriority.Background, new object[] { LocalFiles, LocalDirectory });
                    }
                }
                foreach (string item in lstFiles)
                {
                    FileInfo fileInfo = new FileInfo(item);
                    if ((fileInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        ListBoxItem LocalFile = new ListBoxItem();
                        LocalFile.Content = fileInfo.Name;
                        LocalFile.Tag = item;
                        LocalFiles.Dispatcher.Invoke(new Action<ListBox, ListBoxItem>(adding), TimeSpan.FromMilliseconds(500), System.Windows.Threading.DispatcherPriority.Background, new object[] { LocalFiles, LocalFile });
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs with the folder path. Items already added stay in the box.
                DroidManager.Core.LogWriter.WriteError(ex.Message, "Error Viewing Directory:" + directory, new string[] { "Stack Trace: ", ex.StackTrace });
            }
        }
        private void adding(ListBox item, ListBoxItem lstItem)
        {
            // Adds to the LocalFiles field; the ListBox argument is that same control in every
            // call here.
            LocalFiles.Items.Add(lstItem);
        }
    }
}
