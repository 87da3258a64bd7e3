/*
 * Runs the WiFi receive window: a local folder browser with back and forward history, plus a
 * listener that saves incoming files into the last real folder the user opened. The history lives
 * in the two lists of WiFiLocalFiles, and every move goes through ShowFolder, which also sets the
 * buttons and the destination. Receive starts a TCP listener on the chosen IPv4 address and a
 * background thread that keeps calling startReceiving. Closing the window sets isClosed and stops
 * the listener, which ends that loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DroidManager
{
    /// <summary>
    /// The WiFi window of the start window: it receives what a device manager sends with SendWifi
    /// (ReceiveFiles, on this PC's address chosen here) into the folder shown in its PC browser
    /// (WiFiLocalFiles). Receiving goes on, a file per connection, until the window closes.
    /// </summary>
    public partial class MainWindow : Window
    {
        WiFiLocalFiles localFiles;
        ReceiveFiles receiver;

        /// <summary>
        /// The folder listed; "" while the drives are listed.
        /// </summary>
        string current = "";

        /// <summary>
        /// The last folder listed, where received files are saved.
        /// </summary>
        volatile string destination = "";
        /// <summary>
        /// Set by the UI thread when the window closes and read by the receiving thread, hence
        /// volatile.
        /// </summary>
        volatile bool isClosed;

        public MainWindow()
        {
            InitializeComponent();
            localFiles = new WiFiLocalFiles(lstLocalFiles);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only IPv4 addresses are offered, because the listener is given the address as a
            // dotted string.
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                    combAddress.Items.Add(address.ToString());
            }
            if (combAddress.Items.Count > 0)
                combAddress.SelectedIndex = 0;
            // Falls back to "" (the drive list) when the saved folder is missing or still "-1".
            ShowFolder(Directory.Exists(AppSettings.Default.PullDirectory) ? AppSettings.Default.PullDirectory : "");
        }

        private void ShowFolder(string folder)
        {
            current = txtLocalAddress.Text = folder;
            // Opening the drive list ("") leaves destination at the last real folder, so files
            // keep going there.
            if (folder.Length > 0)
                destination = folder;
            lstLocalFiles.Items.Clear();
            if (folder.Length == 0)
                localFiles.getRoot();
            else
                localFiles.showLocalFiles(folder);
            // The buttons are enabled only when their list has entries; the Back and Forward
            // handlers rely on this, because indexing an empty list would throw.
            btnBack.IsEnabled = localFiles.wifiPreviouseDirectory.Count > 0;
            btnForward.IsEnabled = localFiles.wifiNextDirectory.Count > 0;
        }

        private void lstLocalFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = lstLocalFiles.SelectedItem as ListBoxItem;
            if (item != null && Directory.Exists(item.Tag.ToString()))
            {
                // Browser-style history: the folder being left goes on the back list, and any
                // forward history is dropped.
                localFiles.wifiPreviouseDirectory.Add(current);
                localFiles.wifiNextDirectory.Clear();
                ShowFolder(item.Tag.ToString());
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Takes the newest back entry, removes it, and puts the current folder on the forward
            // list, so Forward can return to it.
            string target = localFiles.wifiPreviouseDirectory[localFiles.wifiPreviouseDirectory.Count - 1];
            localFiles.wifiPreviouseDirectory.RemoveAt(localFiles.wifiPreviouseDirectory.Count - 1);
            localFiles.wifiNextDirectory.Add(current);
            ShowFolder(target);
        }

        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            // The mirror of Back: the newest forward entry is taken, and the current folder goes
            // onto the back list.
            string target = localFiles.wifiNextDirectory[localFiles.wifiNextDirectory.Count - 1];
            localFiles.wifiNextDirectory.RemoveAt(localFiles.wifiNextDirectory.Count - 1);
            localFiles.wifiPreviouseDirectory.Add(current);
            ShowFolder(target);
        }

        private void btnReceive_Click(object sender, RoutedEventArgs e)
        {
            IPAddress address;
            // combAddress.Text is used rather than the selection, so an address typed into the box
            // is accepted too, as long as it parses.
            if (destination.Length == 0 || !IPAddress.TryParse(combAddress.Text.Trim(), out address))
            {
                MessageBox.Show("Open the folder to save in, and give this PC's address.", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            receiver = new ReceiveFiles(txtStatus, blkProgress);
            // On failure the controls stay enabled and no thread starts, so the user can pick
            // another address and try again.
            if (!receiver.CreateTCPListener(address.ToString()))
                return;
            // Disabled once the listener is up, so a second click cannot start another listener
            // and thread.
            btnReceive.IsEnabled = combAddress.IsEnabled = false;
            Thread receiving = new Thread(() =>
            {
                // destination is read again on every pass, so a folder opened later receives the
                // next files; the loop stops only after isClosed is set and startReceiving
                // returns.
                while (!isClosed)
                    receiver.startReceiving(destination);
            });
            // A background thread does not keep the process alive after the window closes.
            receiving.IsBackground = true;
            receiving.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The flag is set before the listener is stopped, so the receiving loop does not start
            // another pass.
            isClosed = true;
            if (receiver != null)
                receiver.StopListener();
        }
    }
}
