/*
 * Shows an available update, listing the current and new versions, the change log, the channel and
 * the release date passed to the constructor. button1 opens the download link and closes the
 * window; button2 or Escape close it without opening anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for Updates.xaml
    /// </summary>
    public partial class Updates : Window
    {
       
        string NewVersion;
        string ChangeLog;
        string DownloadLink;
        string ReleaseDate;
        string UpdateChannel;

        public Updates(string newVersion, string ReleaseDate, string downloadLink, string changeLog, string Channel)
        {
            InitializeComponent();
            NewVersion = newVersion;
            ChangeLog = changeLog;
            DownloadLink = downloadLink;
            UpdateChannel = Channel;
            this.ReleaseDate = ReleaseDate;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            blkCurrentVersion.Text = GlobalVariables.AssemblyVersion;
            blkNewVersion.Text = NewVersion;
            txtChangeLog.Text = ChangeLog;
            blkUpdateChannel.Text = UpdateChannel;
            // Colons become " / " separators, so "3:12" shows as "3 / 12", followed by a fixed
            // year part.
            blkReleaseDate.Text = ReleaseDate.Replace(":", " / ") + " / 2014";
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // If Process.Start throws, the exception is swallowed and Close is skipped, so the
            // window stays open.
            try
            {
                Process.Start(DownloadLink);
                this.Close();
            }
            catch (Exception ex) { }
            
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyDown_1(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key==System.Windows.Input.Key.Escape)
                this.Close();
        }



        
    }
}
