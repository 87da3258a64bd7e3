/*
 * Tracks the boot animation choice for a backup: whether to back it up at all, and whether it
 * comes from the fixed device path or from a local zip the user browses to. The check box and
 * radio button handlers keep three values in step. BackUpBoot follows checkBox1, LocalBoot marks a
 * local file, and BootAnimatoinDir holds the path to use, with an empty string meaning no file has
 * been chosen yet. Other code reads these public properties to carry out the backup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Ionic.Zip;

namespace DroidManager.BackupMan
{
    /// <summary>
    /// Interaction logic for BootAnimation.xaml
    /// </summary>
    public partial class BootAnimation : UserControl
    {
        private string _bootanimationDir;
        private bool _localBoot;
        private bool backupBoot;

        public string BootAnimatoinDir
        {
            get { return _bootanimationDir; }
            set { _bootanimationDir = value; }
        }

        public bool LocalBoot
        {
            get { return _localBoot; }
            set { _localBoot = value; }
        }

        public BootAnimation()
        {
            InitializeComponent();


        }




        public bool BackUpBoot
        {
            get { return backupBoot; }
            set { backupBoot = value; }
        }

        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {
            BootAnimatoinDir = "/system/media/bootanimation.zip";
            LocalBoot = false;
        }

        private void radioButton2_Checked(object sender, RoutedEventArgs e)
        {

            btnBrowse.IsEnabled = true;
            // The path is cleared so the device path is not kept, and it stays empty until
            // btnBrowse_Click gets a file.
            BootAnimatoinDir = "";
            LocalBoot = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The defaults match the device option: backed up, and taken from the fixed device
            // path. This runs on every Loaded, so reloading the control resets any earlier choice.
            LocalBoot    = false;
            BackUpBoot   = true;
            BootAnimatoinDir = "/system/media/bootanimation.zip";
            
        }

        private void radioButton2_Unchecked(object sender, RoutedEventArgs e)
        {
            LocalBoot = false;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {

            OpenFileDialog browse = new OpenFileDialog();
            browse.Filter = "Zip Files|*.zip";
            browse.ShowDialog();

            string fileName = browse.FileName;
            // A cancelled dialog leaves FileName empty, so the current path is kept.
            if (fileName.Length != 0)
            {

                BootAnimatoinDir = fileName;
            }



        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BackUpBoot = true;
                grid1.IsEnabled = true;
                // Unticking cleared the choice; it comes back from the radio button still selected.
                LocalBoot = radioButton2.IsChecked == true;
                BootAnimatoinDir = LocalBoot ? "" : "/system/media/bootanimation.zip";
            }

            catch (Exception)
            {
            }
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            grid1.IsEnabled = false;
            // Turning the backup off clears all three values, so a backup reading them finds
            // nothing selected.
            BootAnimatoinDir = "";
            LocalBoot = false;
            BackUpBoot = false;
        }

        /// <summary>
        /// The XAML wires this to radioButton1's Unchecked event.
        /// </summary>
        private void radioButton1_Unchecked(object sender, RoutedEventArgs e)
        {
            LocalBoot = true;
        }
    }
}
