/*
 * Lets the user pick init.d tweak scripts from lstScripts and writes each chosen one from the
 * embedded resources into system/etc/init.d under a root folder. Without an AdbManager the root is
 * the ROM project's working directory. With one, the files are staged under
 * GlobalVariables.Folder_Temp and then pushed to the connected device with 755 permissions while
 * /system is remounted read-write. Adding and cancelling both mark isInitDone in the saved
 * settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Collections.Generic;
using DroidManager.Properties;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for ScriptSamples.xaml
    /// </summary>
    public partial class ScriptSamples : UserControl
    {
        /// <summary>
        /// Toggle state for btnSelectAll: 0 means the next click selects every item and 1 means it
        /// clears the selection. It starts at 0 as the field default.
        /// </summary>
        private Int32 selectionFlag;
        public ScriptSamples()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null for the ROM project. Given one, the chosen scripts go to the phone's
        /// /system/etc/init.d instead, written first under GlobalVariables.Folder_Temp.
        /// </summary>
        private AdbManager adb;

        /// <summary>
        /// Chains to the parameterless constructor, so InitializeComponent runs before the
        /// AdbManager is stored.
        /// </summary>
        public ScriptSamples(AdbManager adbMan) : this()
        {
            adb = adbMan;
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            switch (selectionFlag)
            {
                case 0:
                    lstScripts.SelectAll();
                    btnSelectAll.Content = "Select Non";
                    selectionFlag = 1;
                    break;
                case 1:
                    // Setting SelectedIndex to -1 clears the whole selection, which also disables
                    // btnAddSelected through lstScripts_SelectionChanged.
                    lstScripts.SelectedIndex = -1;
                    btnSelectAll.Content = "Select All";
                    selectionFlag = 0;
                    break;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling adds no scripts but still sets isInitDone and saves it, the same as
            // btnAddSelected_Click does at its end.
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();

        }

        private void btnAddSelected_Click(object sender, RoutedEventArgs e)
        {
            string root = adb == null ? AppSettings.Default.WorkingDirectory : GlobalVariables.Folder_Temp;
            List<string> added = new List<string>();
            // Creates system/etc/init.d under the root, along with any missing parent folders,
            // before any file is written. If the folders already exist, CreateDirectory leaves
            // them as they are.
            Directory.CreateDirectory(Path.Combine(root, "system", "etc", "init.d"));


             foreach (ListBoxItem item in lstScripts.SelectedItems)
            {
                // Tags "1" to "9" pick which embedded resource is written. The file name is the
                // item's text with its spaces removed, so an item reading "Battery Tweaks" becomes
                // "BatteryTweaks". A tag outside that range writes nothing, and an existing file
                // with the same name is overwritten.
                switch (item.Tag.ToString())
                {
                    case "1":
                        File.WriteAllBytes(Path.Combine(
                                            root, "system", "etc", "init.d", item.Content.ToString().Replace(" ", "")),
                                            Properties.Resources._01_strict_minfree_handler_tweak);
                        
                        break;

                    case "2":
                        File.WriteAllBytes(Path.Combine(
                                            root, "system", "etc", "init.d", item.Content.ToString().Replace(" ", "")),
                                             Properties.Resources._02_internet_speed_tweaks);
                        break;


                    case "3":
                        File.WriteAllBytes(Path.Combine(
                                            root, "system", "etc", "init.d", item.Content.ToString().Replace(" ", "")),
                                            Properties.Resources._03_vm_management_tweaks);
                        break;


                    case "4":
                        File.WriteAllBytes(Path.Combine(
                                            root, "system", "etc", "init.d", item.Content.ToString().Replace(" ", "")),
                                            Properties.Resources._04_misc_kernel_tweaks);
                        break;


                    case "5":
                        File.WriteAllBytes(Path.Combine(
                                            root, "system", "etc", "init.d", item.Content.ToString().Replace(" ", "")),
                                             Properties.Resources._05_battery_tweaks);
                        break;


                    case "6":
                        File.WriteAllBytes(Path.Combine(
                                            root, "system", "etc", "init.d", item.Content.ToString().Replace(" ", "")),
                                            Properties.Resources._06_Flags_blocks_as_non_rotational_and_increases_cache_size);
                        break;


                    case "7":
                        File.WriteAllBytes(Path.Combine(
                                            root, "system", "etc", "init.d", item.Content.ToString().Replace(" ", "")),
                                            Properties.Resources._07_microSD_card_speed_tweak);
                        break;


                    case "8":
                        File.WriteAllBytes(Path.Combine(
                                            root, "system", "etc", "init.d", item.Content.ToString().Replace(" ", "")),
                                            Properties.Resources._08_Defrags_database_files);
                        break;


                    case "9":
                        File.WriteAllBytes(Path.Combine(
                                            root, "system", "etc", "init.d", item.Content.ToString().Replace(" ", "")),
                                            Properties.Resources._09_Remove_logger);
                        break;

                }
                // The same space-stripped name is used for the local file and for the device path
                // in the push below.
                added.Add(item.Content.ToString().Replace(" ", ""));
            }
            if (adb != null)
            {
                // /system is remounted read-write before the first push and set back to read-only
                // after the last one, so every push and permission change happens between the two.
                adb.RemountSystemRW();
                foreach (string script in added)
                {
                    adb.pushFiles(Path.Combine(root, "system", "etc", "init.d", script), "/system/etc/init.d/" + script);
                    // 755 gives the owner read, write and execute rights and gives everyone else
                    // read and execute, so the init.d scripts can be run.
                    adb.setPermissionsByDigit(adb.AndroidDevice(), "/system/etc/init.d/" + script, 755);
                }
                adb.RemountSystemRO();
            }
            // Reached on both the ROM project path and the device path, after all writes and
            // pushes have finished.
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        private void lstScripts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // btnAddSelected can be used only while at least one script is selected.
            if (lstScripts.SelectedIndex == -1)
            {
                btnAddSelected.IsEnabled = false;
            }
            else
            {
                btnAddSelected.IsEnabled = true;
            }
                
        }
    }
}
