/*
 * The final backup page shows where the backup file was written and, on request, opens the pull
 * directory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DroidManager;

namespace DroidManager.BackupMan
{
    /// <summary>
    /// Interaction logic for DoneBackup.xaml
    /// </summary>
    public partial class DoneBackup : UserControl
    {
        private string backupFile;

        public DoneBackup(string path)
        {
            InitializeComponent();
            backupFile = path;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
              // Process.Start on a folder path opens that folder in the shell. Any failure is
              // swallowed, so the click then does nothing.
              System.Diagnostics.Process.Start(AppSettings.Default.PullDirectory);
            }

            catch (Exception)
            {
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            textBlock1.Text += " Back up file: " + AppSettings.Default.PullDirectory + @"\" + backupFile;
        }
    }
}
