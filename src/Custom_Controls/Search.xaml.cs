/*
 * Runs a file search on the connected device through AdbManager, either under the folder the
 * control was opened with or from the root "/", and lists each hit by its file name. The search
 * runs on a thread-pool worker. Every UI change from the worker is queued to the Dispatcher with
 * BeginInvoke, and those queued actions run in the order they were queued. From the result list
 * the user can open a hit's parent folder, which is handed back to the host through AppSettings
 * flags, or pull the file to the local pull directory and start it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;

using DroidManager.Core.Classes.Base;

namespace DroidManager.Custom_Controls
{
    /// <summary>
    /// Interaction logic for Search.xaml
    /// </summary>
    public partial class Search : UserControl
    {
        AdbManager adb;
        String Address;
        /// <summary>
        /// 0 searches under Address and 1 searches from "/". It is written on the UI thread before
        /// the worker is queued, and StartSearching reads it.
        /// </summary>
        int SearchFlag;
        public Search(AdbManager adbMan, string CurrentAddress)
        {            
            InitializeComponent();            
            adb = adbMan;
            Address = CurrentAddress;            
        }
        
        /// <summary>
        /// A pattern that trims to nothing is refused with a message. Otherwise the list is cleared
        /// first, so that results from an earlier search do not mix with the new ones.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {            
            if (txtFileName.Text.Trim().Length.Equals(0)){                
                MessageBox.Show(GlobalVariables.GetUIString("Message_EnterSearchPattern"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }else{
                if (radio2.IsChecked.Value)
                {
                    SearchFlag = 1;
                }
                else
                {
                    SearchFlag = 0;
                }
                treeDirectoryMap.Items.Clear();
                // The text is captured as the work item's state at this moment, untrimmed. Edits
                // made while the search runs do not change the pattern in use.
                ThreadPool.QueueUserWorkItem(StartSearching, txtFileName.Text);
            }            
        }

        /// <summary>
        /// Sets ShowParentDir to false along with isInitDone, so the host is told the control is
        /// finished but has no folder to navigate to.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.ShowParentDir = false;
            AppSettings.Default.Save();
        }

        /// <summary>
        /// Keeps the Search button in step with the box. It is enabled only while the trimmed text
        /// is non-empty, so whitespace alone keeps it disabled.
        /// </summary>
        private void txtFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtFileName.Text.Trim().Length > 0)
            {
                btnSearch.IsEnabled = true;   
            }
            else
            {
                btnSearch.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, and adb.Search blocks it until results arrive. The queued
        /// actions run in order, so the item count is appended to blkItemsFound only after AddItems
        /// has filled the list. The button is re-enabled last.
        /// </summary>
        void StartSearching(object obj)
        {
            List<String> lstResult;
            this.Dispatcher.BeginInvoke((Action)(() => { btnSearch.IsEnabled = false; }));           
            this.Dispatcher.BeginInvoke((Action)(() => { this.BeginStoryboard((Storyboard)Resources["loadPhoneFiles"]); }));            
            if (SearchFlag == 0)
            {
                // SearchFlag 0 searches from the address the control was created with, which is
                // also the address shown in radio1's label.
                lstResult = adb.Search(Address, obj.ToString());
            }
            else {
                lstResult = adb.Search("/", obj.ToString());
            }
            this.Dispatcher.BeginInvoke((Action)(() => { AddItems(lstResult); }));
            this.Dispatcher.BeginInvoke((Action)(() => { this.BeginStoryboard((Storyboard)Resources["loadPhoneFilesDone"]); }));
            this.Dispatcher.BeginInvoke((Action)(() => { blkItemsFound.Text += " " + treeDirectoryMap.Items.Count; }));
            this.Dispatcher.BeginInvoke((Action)(() => { btnSearch.IsEnabled = true; }));
        }

        /// <summary>
        /// Shows only the part after the last "/", and keeps the full path in Tag for the
        /// context-menu actions. For example, "/sdcard/DCIM/a.jpg" is shown as "a.jpg". A path with
        /// no "/" gives LastIndexOf -1, so the substring starts at 0 and the whole string is shown.
        /// </summary>
        void AddItems(List<String> lstResult)
        {            
            string FileName="";
            foreach (string item in lstResult)
            {
                FileName = item.Substring(item.LastIndexOf("/")+1);
                treeDirectoryMap.Items.Add(new ListBoxItem() { Content = FileName, Tag = item, ToolTip=item});
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Appends the search folder to the radio button's label, for example "... /sdcard/".
            radio1.Content = radio1.Content + " " + Address;
        }

        private void contMenuItemShowParent_Click(object sender, RoutedEventArgs e)
        {   
            ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;
            // The folder of the chosen result (its path up to the last "/") is passed through
            // settings, and isInitDone tells the caller to act on it.
            AppSettings.Default.ShowParentDir = true;
            // The "+ 1" keeps the trailing slash: "/sdcard/DCIM/a.jpg" becomes "/sdcard/DCIM/".
            AppSettings.Default.ParentDir = item.Tag.ToString().Substring(0, item.Tag.ToString().LastIndexOf("/") + 1);
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        /// <summary>
        /// Packs the device path and the bare file name into a two-element list, which pullFile
        /// reads as [0] and [1]. The pull itself runs on a worker, and any exception raised while
        /// preparing it is logged.
        /// </summary>
        private void contMenuItemShowFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;
                this.BeginStoryboard((Storyboard)Resources["loadPhoneFiles"]);
                string FileName = item.Tag.ToString().Substring(item.Tag.ToString().LastIndexOf("/") + 1);
                ThreadPool.QueueUserWorkItem(pullFile, new List<string> { item.Tag.ToString(), FileName });
            }
            catch (Exception ex)
            {
                Core.LogWriter.WriteError(ex.Message, "Show File From Search Result", ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It pulls the file into AppSettings.Default.PullDirectory
        /// and then starts the local copy at PullDirectory combined with the file name. The
        /// end-of-loading animation is queued to the UI thread in both the success and the error
        /// path.
        /// </summary>
        void pullFile(Object obj)
        {
            Boolean auto = false;
            try
            {
                // If the option to open the pull directory is on, it is turned off for this pull
                // and restored afterwards, also when the pull fails, so only the file itself is
                // opened.
                if (AppSettings.Default.OpenPullDirectory)
                {
                    AppSettings.Default.OpenPullDirectory = !AppSettings.Default.OpenPullDirectory;
                    AppSettings.Default.Save();
                    auto = true;
                }
                List<string> FileInfo = (List<string>)obj;
                adb.pullFiles(FileInfo[0], FileInfo[1], false);
                this.Dispatcher.BeginInvoke((Action)(() => { this.BeginStoryboard((Storyboard)Resources["loadPhoneFilesDone"]); }));
                if (auto)
                {
                    AppSettings.Default.OpenPullDirectory = !AppSettings.Default.OpenPullDirectory;
                    AppSettings.Default.Save();
                }
                // The path is built from the same file name that was passed to pullFiles, so it
                // points at the copy just pulled.
                System.Diagnostics.Process.Start(System.IO.Path.Combine(AppSettings.Default.PullDirectory, FileInfo[1]));
            }
            catch (Exception ex)
            {
                Core.LogWriter.WriteError(ex.Message, "Playing Pulled File From Search Result", "Stack Trace:", ex.StackTrace);
                this.Dispatcher.BeginInvoke((Action)(() => { this.BeginStoryboard((Storyboard)Resources["loadPhoneFilesDone"]); }));
                if (auto)
                {
                    AppSettings.Default.OpenPullDirectory = true;
                    AppSettings.Default.Save();
                }
            }
        }
    }
}
