/*
 * Lists the device's init.d scripts so the user can pick which to back up, and exposes that choice
 * to the caller. On load it reads the directory map of /system/etc/init.d/ through the AdbManager
 * and fills the list box, or shows a placeholder line when nothing comes back. Each selection
 * change rebuilds lstSelected from the selected items' tags, which hold full device paths. The
 * check box switches both the list's availability and the BackupInitScripts flag the caller reads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DroidManager.BackupMan
{
    /// <summary>
    /// Interaction logic for InitdScripts.xaml
    /// </summary>
    public partial class InitdScripts : UserControl
    {
        AdbManager adb;
        List<string> lstInitFiles;
        private List<string> _lstSelected;
        public List<string> lstSelected
        {
            get { return _lstSelected; }
            set { _lstSelected = value; }
        }
        bool backupinitfiles;

        public bool BackupInitScripts
        {
            get { return backupinitfiles; }
            set { backupinitfiles = value; }
        }
        public InitdScripts(AdbManager adbMan)
        {
            InitializeComponent();
            adb = adbMan;
            // Starts empty, so a caller reading lstSelected before any selection gets an empty
            // list instead of null.
            lstSelected = new List<string>();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
            lstInitFiles = adb.getDirectoryMap("/system/etc/init.d/");
            if (lstInitFiles.Count == 0)
            {
                treeDirectoryMap.Items.Add("No Init.d Files Found");
            }
            else
            {
                // BeginInvoke queues AddItems on the UI dispatcher, so it runs after this Loaded
                // handler returns.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AddItems();
                }));
            }
        }
        

        private void AddItems()
        {
            // Counting starts at 1, so the map's first entry is not listed: with three names, only
            // the second and third become items.
            for (int i=1; i < lstInitFiles.Count; i++)
            {
                treeDirectoryMap.Items.Add(new ListBoxItem() {Tag = string.Format("/system/etc/init.d/{0}", lstInitFiles[i]), Content = lstInitFiles[i] });
            }
            // A map with a single entry adds nothing, and then the backup check box is cleared.
            if (treeDirectoryMap.Items.Count == 0)
            {
                checkBox1.IsChecked = false;
            }
        }

        private void treeDirectoryMap_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new list replaces the old one instead of clearing it, so a list a caller got
            // earlier keeps the earlier selection.
            lstSelected = new List<string>();
            foreach (ListBoxItem item in treeDirectoryMap.SelectedItems)
            {
                lstSelected.Add(item.Tag.ToString());
            }
        }



        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
           
            try
            {
                treeDirectoryMap.IsEnabled = true;
                this.BackupInitScripts = true;
            }
            catch (Exception)
            {

            }
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                treeDirectoryMap.IsEnabled = false;
                this.BackupInitScripts = false;
            }
            catch (Exception)
            {

            }
        }

    }
}
