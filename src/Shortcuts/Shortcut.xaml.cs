/*
 * Shows a folder browser for a phone, with one ListBox listing the entries of the folder held in
 * Dir. On load it plays an animation and moves to a pool thread, which gets the shared adb
 * instance and then hands control back to the UI thread to list Dir. Each double-click rebuilds
 * Dir from the chosen entry and calls startNavigation again, which clears the list, asks adb for
 * the entries and plays the done animation. Dir must be set before the window loads, because it is
 * read as the starting folder.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using DroidManager.Core.Classes.Base;

namespace DroidManager.Shortcuts
{
    /// <summary>
    /// Interaction logic for Shortcut.xaml
    /// </summary>
    public partial class Shortcut : Window
    {

        /// <summary>
        /// Current folder path on the phone; the title, the address bar and the listing all follow
        /// it.
        /// </summary>
        private string _Dir;

        public string Dir
        {
            get { return this._Dir; }
            set { this._Dir = value; }
        }
        private List<string> ParentDirs = new List<string>();

        public Shortcut()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFiles"]);
            }));
            // StartAdb runs on a pool thread, so looking up or starting adb does not hold the UI
            // thread.
            ThreadPool.QueueUserWorkItem(StartAdb);
        }


        AdbManager adb;
        /// <summary>
        /// Runs on a pool thread, so every UI change here goes through the Dispatcher. The app's
        /// adb instance is used, started here when the app had none yet.
        /// </summary>
        private void StartAdb(object obj)
        {
            try
            {
                var app = Application.Current as App;
                this.Dispatcher.BeginInvoke(new Action(() => { this.Title = Dir; }));
                this.Dispatcher.BeginInvoke(new Action(() => { blkCurrentAddress.Text = Dir; }));
                adb = app.isAdbNull ? app.StartAdb() : app.adb;
                // Queued only after adb is assigned, so startNavigation, which calls
                // adb.getDirectoryMap, finds it set when it runs from this path.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.DoNavigation();
                }));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DoNavigation()
        {
            try
            {
                startNavigation(this.treeDirectoryMap, "", Dir);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        
        /// <summary>
        /// Lists CurrentDir + ItemTag; every caller here passes an empty ItemTag, so the path is
        /// CurrentDir itself. It must run on the UI thread, because it clears DirectoryTree
        /// directly.
        /// </summary>
        public void startNavigation(ListBox DirectoryTree, string ItemTag, string CurrentDir)
        {
            if (DirectoryTree.Items.Count > 0)
                DirectoryTree.Items.Clear();
            string dir = CurrentDir + ItemTag;
            
            // Each returned string becomes one item whose Content and Tag are that string, and the
            // double-click handler appends the Tag to Dir unchanged.
            List<string> Directories = adb.getDirectoryMap(dir);
            ListBoxItem lstItem;
            foreach (string dr in Directories)
            {
                lstItem = new ListBoxItem();
                lstItem.Content = dr;
                lstItem.Tag = dr;
                lstItem.FontWeight = FontWeights.Normal;
                this.Dispatcher.Invoke(new Action<ListBox, ListBoxItem>(AddPhoneDirectories), TimeSpan.FromMilliseconds(10.0), System.Windows.Threading.DispatcherPriority.Render, DirectoryTree, lstItem);
            }
            // Clears the selection after the refill, so the next double-click reads only an item
            // the user picks in the new listing.
            treeDirectoryMap.Dispatcher.BeginInvoke(new Action(delegate() { treeDirectoryMap.SelectedIndex = -1; }));
            this.Dispatcher.BeginInvoke(new Action(() => { this.BeginStoryboard((Storyboard)this.Resources["loadPhoneFilesDone"]); }));
        }

        private void AddPhoneDirectories(ListBox item, ListBoxItem lstItem)
        {
            item.Items.Add(lstItem);
        }
        /// <summary>
        /// Double-clicking an entry appends its tag to Dir. Double-clicking ".." cuts Dir back to
        /// its parent folder, keeping the trailing "/", so "/sdcard/DCIM/" becomes "/sdcard/" and
        /// "/sdcard/" becomes "/" (which lists no ".."). Title, address bar and Dir are kept equal.
        /// </summary>
        private void treeDirectoryMap_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem lstTag = (ListBoxItem)treeDirectoryMap.SelectedItem;
            if (lstTag == null)
                return;

            if (lstTag.Tag.ToString().Equals(".."))
            {
                // For "/sdcard/DCIM/", trimming gives "/sdcard/DCIM", its last "/" is at index 7,
                // and Substring(0, 8) keeps "/sdcard/". Trimming first stops the search from
                // finding Dir's own trailing slash.
                string btnNewDir = Dir.Substring(0, Dir.TrimEnd('/').LastIndexOf("/") + 1);
                blkCurrentAddress.Text = this.Title = Dir = btnNewDir;
                this.startNavigation(this.treeDirectoryMap, "", Dir);
            }
            else
            {
                Dir += lstTag.Tag.ToString();
                this.Title = blkCurrentAddress.Text = Dir;
                this.startNavigation(this.treeDirectoryMap, "", Dir);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing this window ends the whole application, not just the browser.
            Application.Current.Shutdown();
        }

    }
}
