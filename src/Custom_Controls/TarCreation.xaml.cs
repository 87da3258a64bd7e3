/*
 * Lets the user browse device directories, starting at "/", and type a name for a tar archive. It
 * exposes the chosen folder, the name and an Abort flag to the host through properties. Done or
 * Cancel tells the host the choice is made by setting AppSettings.Default.isInitDone and saving.
 * Navigation keeps a stack of visited addresses: an entry ending in "/" descends, and ".." pops
 * back to the previous folder.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DroidManager.Custom_Controls
{
    /// <summary>
    /// Interaction logic for TarCreation.xaml
    /// </summary>
    public partial class TarCreation : UserControl
    {
        AdbManager adb;
        /// <summary>
        /// Stack of the addresses left when descending. The last element is the folder that ".."
        /// returns to.
        /// </summary>
        List<String> ParentDirs = new List<string>();
        public TarCreation(AdbManager adbMan)
        {
            InitializeComponent();
            adb = adbMan;
        }
        String _tarAddress;
        String _tarName;
        Boolean _abort;

        /// <summary>
        /// Mirrors blkCurrentAddress; it is only written from blkCurrentAddress_TextChanged.
        /// </summary>
        public string TarAddress
        {
            get { return _tarAddress; }
            set { _tarAddress = value; }
        }

        public string TarName
        {
            get { return _tarName; }
            set { _tarName = value; }
        }

        public bool Abort {
            get { return _abort; }
            set { _abort = value; }
        }
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            // An empty ItemTag with CurrentDir "/" lists the root: the address is "" appended to
            // "/", which gives "/".
            startNavigation(treeDirectoryMap, "", "/");
        }

        /// <summary>
        /// Lists the folder CurrentDir + ItemTag. For example, "/sdcard/" + "DCIM/" gives
        /// "/sdcard/DCIM/". Every entry keeps its raw name in Tag, and DeviceNavigation tests that
        /// Tag for "/" and "..".
        /// </summary>
        public void startNavigation(ListBox DirectoryTree, string ItemTag, string CurrentDir)
        {
            if (DirectoryTree.Items.Count > 0)
            {
                DirectoryTree.Items.Clear();
            }
            this.Dispatcher.BeginInvoke((Action)(() => { this.BeginStoryboard((Storyboard)Resources["loadPhoneFiles"]); }));
            string Address = CurrentDir + ItemTag;
            List<String> fileArray = adb.getDirectoryMap(Address);
            foreach (String file in fileArray)
            {
                ListBoxItem lstItem = new ListBoxItem();
                lstItem.Content = file;
                lstItem.Tag = file;
                lstItem.FontWeight = FontWeights.Normal;
                // Invoke with Background priority adds items one at a time, each call waiting
                // until the item is in the list.
                this.Dispatcher.Invoke(new Action<ListBox, ListBoxItem>(AddPhoneDirectories), 
                    System.Windows.Threading.DispatcherPriority.Background, new Object[] { DirectoryTree, lstItem});
            }
            this.Dispatcher.BeginInvoke((Action)(() => { this.BeginStoryboard((Storyboard)Resources["loadPhoneFilesDone"]); }));
        }

        void AddPhoneDirectories(ListBox item, ListBoxItem lstItem)
        {
            item.Items.Add(lstItem);
        }
        
        private void treeDirectoryMap_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DeviceNavigation();
        }
        /// <summary>
        /// Only ".." and tags ending in "/" navigate. Any other entry is a file and a double-click
        /// on it does nothing.
        /// </summary>
        void DeviceNavigation()
        {
            ListBoxItem item = (ListBoxItem)treeDirectoryMap.SelectedItem;
            if (item != null)
            {
                if (item.Tag.ToString() == "..")
                {
                    // The parent address is read before navigating and popped only afterwards, so
                    // the stack still holds it while startNavigation runs.
                    string ParentDir = ParentDirs[ParentDirs.Count - 1];
                    blkCurrentAddress.Text += item.Tag.ToString();
                    startNavigation(treeDirectoryMap, "", ParentDir);
                    ParentDirs.RemoveAt(ParentDirs.Count - 1);                    
                    blkCurrentAddress.Text = ParentDir;
                }
                else if (item.Tag.ToString().EndsWith("/"))
                {
                    // The current address is pushed before the entry is appended. At "/", opening
                    // "sdcard/" pushes "/" and shows "/sdcard/", so ".." can return to "/".
                    ParentDirs.Add(blkCurrentAddress.Text);
                    String CurrentDir = blkCurrentAddress.Text;
                    blkCurrentAddress.Text += item.Tag.ToString();
                    startNavigation(treeDirectoryMap, item.Tag.ToString(), CurrentDir);
                }
            }  


        }

        private void txtTarName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TarName takes the raw text, so leading or trailing spaces are kept. Only the Done
            // button's state uses the trimmed length.
            TarName = txtTarName.Text;
            if (txtTarName.Text.Trim().Length != 0)
            {
                btnDone.IsEnabled = true;
            }
            else
            {
                btnDone.IsEnabled = false;
            }
        }

        private void blkCurrentAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            TarAddress = blkCurrentAddress.Text;
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            // Abort is set before isInitDone, so a host that reacts to the flag reads the right
            // Abort value. Cancel follows the same order with true.
            Abort = false;
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Abort = true;
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

       

        
    }
}
