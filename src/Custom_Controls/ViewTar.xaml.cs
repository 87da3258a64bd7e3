/*
 * Browses the contents of a tar archive on the device, identified by TarAddress and TarName, one
 * in-archive folder at a time, and extracts a chosen entry. Listing and extraction run on
 * thread-pool workers, and the entries are added to treeDirectoryMap as plain strings. Folders end
 * in "/", ".." goes up through a stack of earlier paths, and an empty path means the archive root.
 * Before extracting, unless the remembered-choice setting is on, the worker shows the
 * ExtractTarFile dialog on the UI thread and waits for AppSettings.Default.isInitDone to become
 * true. The Done button sets the same flag to signal the host.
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
    /// Interaction logic for ViewTar.xaml
    /// </summary>
    public partial class ViewTar : UserControl
    {
        /// <summary>
        /// Replaced on every GetTarContent call with the entries of the folder just listed.
        /// </summary>
        List<String> TarFileContent;
        AdbManager adb;
        String TarAddress;
        String TarName;
        /// <summary>
        /// Stack of in-archive paths left when descending, with the most recent parent last.
        /// </summary>
        List<String> ParentDir;

        public ViewTar(AdbManager adbMan, String taraddress, String tarname)
        {
            InitializeComponent();
            TarFileContent = new List<string>();
            adb = adbMan;
            TarAddress = taraddress;
            TarName = tarname;
            ParentDir = new List<String>();
        }

      
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            blkTarName.Text = TarName;
            // The archive size is read synchronously on the UI thread, before the listing starts
            // on a worker.
            blkTarSize.Text = adb.getItemSize(TarAddress, TarName);
            this.BeginStoryboard((Storyboard)Resources["loadPhoneFiles"]);
            // "" asks for the archive root, which matches the empty address shown on the next
            // line.
            ThreadPool.QueueUserWorkItem(GetTarContent, "");
            blkCurrentAddress.Text = "";
        }

        private void treeDirectoryMap_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                this.BeginStoryboard((Storyboard)Resources["loadPhoneFiles"]);
                // The items are strings, so ToString returns the entry name. With nothing
                // selected, the exception is swallowed by the empty catch.
                String Selected = treeDirectoryMap.SelectedItem.ToString();

                if (Selected.EndsWith("/"))
                {
                    if (treeDirectoryMap.Items.Count > 0)
                    {
                        treeDirectoryMap.Items.Clear();
                    }
                    ParentDir.Add(blkCurrentAddress.Text);
                    // The path is built before the address text is extended. At the root, opening
                    // "system/" queues "" + "system/" = "system/".
                    ThreadPool.QueueUserWorkItem(GetTarContent, (blkCurrentAddress.Text+Selected));
                    blkCurrentAddress.Text += Selected;
                    
                }
                else if (Selected.Equals(".."))
                {
                    if (treeDirectoryMap.Items.Count > 0)
                    {
                        treeDirectoryMap.Items.Clear();
                    }
                    String tempAddress = ParentDir[ParentDir.Count - 1];
                    ThreadPool.QueueUserWorkItem(GetTarContent, tempAddress);
                    blkCurrentAddress.Text = tempAddress;
                    ParentDir.Remove(tempAddress);
                }
                else
                {                    
                    // Done stays disabled until ExtractFile finishes and re-enables it, so the
                    // host is not signalled in the middle of an extraction.
                    btnDone.IsEnabled = false;
                    List<String> info=new List<String>();
                    info.Add(blkCurrentAddress.Text);
                    info.Add(Selected);
                    ThreadPool.QueueUserWorkItem(ExtractFile, info);                    
                }
            }
            catch (Exception)
            {

            }           
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke from ExtractFile. ShowDialog blocks until the
        /// dialog closes, and only then is the flag set.
        /// </summary>
        void AddControl()
        {
            ExtractTarFile extract = new ExtractTarFile();
            extract.ShowDialog();
            // Closed without Continue, the dialog sets nothing: the waiting extraction goes on
            // with the last choice instead of waiting for ever.
            AppSettings.Default.isInitDone = true;
        }

        /// <summary>
        /// The dialog is queued first. Then the worker clears isInitDone and spins until the dialog
        /// or AddControl sets it back, so extraction waits for the user's choice. When
        /// RememberExtractionChoise is true, the dialog and the wait are skipped entirely.
        /// </summary>
        void ExtractFile(Object obj)
        {
            if (!AppSettings.Default.RememberExtractionChoise)
            {
                
                this.Dispatcher.BeginInvoke((Action)(() => { AddControl(); }));
                              

                AppSettings.Default.isInitDone = false;
                AppSettings.Default.Save();
                
                do
                {                    
                } while (!AppSettings.Default.isInitDone);
            }

            List<String> FileInfo = (List<String>)obj;
            // FileInfo[0] is the in-archive folder and FileInfo[1] the entry name, as both callers
            // build the list.
            adb.ExtractSingleFile(TarAddress, TarName, FileInfo[0], FileInfo[1], txtProgress);

            this.Dispatcher.BeginInvoke((Action)(() => { btnDone.IsEnabled = true; }));
            this.Dispatcher.BeginInvoke((Action)(() => { this.BeginStoryboard((Storyboard)Resources["loadPhoneFilesDone"]); }));
        }

        /// <summary>
        /// obj is "" for the root, or a folder path ending in "/".
        /// </summary>
        void GetTarContent(Object obj)
        {
            TarFileContent = adb.getTarContent(TarAddress, TarName, obj.ToString());

            foreach (String item in TarFileContent)
            {
                // Each entry is added by a synchronous Background-priority Invoke, which waits
                // until the item is in the list.
                this.treeDirectoryMap.Dispatcher.Invoke(new Action<string>((a) =>
                {
                    AddItems(item);
                }), System.Windows.Threading.DispatcherPriority.Background, item);

            }
            this.Dispatcher.BeginInvoke((Action)(() => { this.BeginStoryboard((Storyboard)Resources["loadPhoneFilesDone"]); }));
        }

        void AddItems(String FileName)
        {            
            treeDirectoryMap.Items.Add(FileName);            
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        /// <summary>
        /// Does the same as the file branch of the double-click, but for whatever entry is
        /// selected. The menu is enabled for any selection except "..", including folder entries.
        /// </summary>
        private void menuItemExtract_Click(object sender, RoutedEventArgs e)
        {
            this.BeginStoryboard((Storyboard)Resources["loadPhoneFiles"]);
            btnDone.IsEnabled = false;    
            String Selected = treeDirectoryMap.SelectedItem.ToString();

            List<String> info = new List<String>();
            info.Add(blkCurrentAddress.Text);
            info.Add(Selected);
            ThreadPool.QueueUserWorkItem(ExtractFile, info);
        }

        /// <summary>
        /// Re-lists the folder currently shown. An empty address means the root, the same value
        /// GetTarContent gets from the Loaded handler.
        /// </summary>
        private void btnResresh_Click(object sender, RoutedEventArgs e)
        {
            this.BeginStoryboard((Storyboard)Resources["loadPhoneFiles"]);
            if (treeDirectoryMap.Items.Count > 0)
            {
                treeDirectoryMap.Items.Clear();
            }              
            String tempAddress="";
            if (blkCurrentAddress.Text != "")
            {
                tempAddress = blkCurrentAddress.Text;
            }
            ThreadPool.QueueUserWorkItem(GetTarContent, tempAddress);
        }

        private void contMenuMain_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // ".." is a navigation entry, not a file, so extraction is disabled for it; with
                // no selection the exception lands in the catch, which disables it too.
                if (treeDirectoryMap.SelectedItem.ToString().Equals(".."))
                {
                    menuItemExtract.IsEnabled = false;
                }
                else
                {
                    menuItemExtract.IsEnabled = true;
                }
            }
            catch (Exception) 
            {
                menuItemExtract.IsEnabled = false;
            }
        }

        
    }
}
