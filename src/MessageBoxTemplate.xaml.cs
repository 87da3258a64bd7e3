/*
 * Shows a message while a tar archive on the device is extracted, and can then copy its contents
 * to the PC. Message is read in Loaded and TarName and TarAddress in ExtractFile, so all three
 * must be set before the control loads. Loaded may first open a folder browser, then disables the
 * Done button and queues ExtractFile on a pool thread. ExtractionChoise picks the work: 0 extracts
 * into a device Temp folder and pulls the entries, 1 only extracts on the device, and 2 extracts
 * next to the archive and pulls from there.
 */
using DroidManager.Core.Classes.Base;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for MessageBoxTemplate.xaml
    /// </summary>
    public partial class MessageBoxTemplate : UserControl
    {
        private AdbManager adb;
        private Addressing addressing;

        private string _TarName;

        private string _TarAddress;

        private string _Destination;

        public string Message;

        public string TarName
        {
            get
            {
                return this._TarName;
            }
            set
            {
                this._TarName = value;
            }
        }

        public string TarAddress
        {
            get
            {
                return this._TarAddress;
            }
            set
            {
                this._TarAddress = value;
            }
        }

        public string Destination
        {
            get
            {
                return this._Destination;
            }
            set
            {
                this._Destination = value;
            }
        }

        public MessageBoxTemplate(AdbManager adbMan, Addressing addz)
        {
            InitializeComponent();
            adb = adbMan;
            addressing = addz;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        private void ExtractFile(object obj)
        {
            // pcDir is the local destination: TarExtractDir when it has any characters, otherwise
            // PullDirectory.
            string pcDir = AppSettings.Default.TarExtractDir.Length > 0 ? AppSettings.Default.TarExtractDir : AppSettings.Default.PullDirectory;
            switch (AppSettings.Default.ExtractionChoise)
            {
                // Extracts into the device Temp folder, pulls each archive entry to TarExtractDir
                // (PullDirectory while none is chosen), then deletes Temp and recreates it empty
                // for the next run.
                case 0:
                    adb.ExtractTarFile(this.TarAddress, this.TarName, @"/sdcard/Droid_Manager/Temp");
                    foreach (string Item in adb.getTarContent(this.TarAddress, this.TarName, ""))
                        adb.PullToSpecificDir(string.Format(@"/sdcard/Droid_Manager/Temp/{0}", Item), pcDir, Item);
                    adb.DeleteItem(@"/sdcard/Droid_Manager/Temp");
                    adb.CreateFolder("Temp", @"/sdcard/Droid_Manager/");
                    break;
                case 1:
                    // For choice 1 the output folder argument is empty, as in case 2, but no
                    // entries are pulled to the PC afterwards.
                    adb.ExtractTarFile(this.TarAddress, this.TarName, "");
                    break;
                case 2:
                    adb.ExtractTarFile(this.TarAddress, this.TarName, "");
                    // Each archive entry is pulled from the folder it was extracted to: TarAddress
                    // followed by TarName without its last extension, e.g. "/sdcard/" + "backup.tar"
                    // gives "/sdcard/backup". TarAddress must therefore end with "/". A TarName
                    // without a dot makes Substring throw.
                    foreach (string Item in adb.getTarContent(this.TarAddress, this.TarName, ""))
                        adb.PullToSpecificDir(string.Format("{0}{1}/{2}", this.TarAddress, this.TarName.Substring(0,
                            this.TarName.LastIndexOf(".")), Item), pcDir, Item);
                    break;
            }
            // A second switch reports the result. A choice other than 0, 1 or 2 matches no case,
            // so button1 is never enabled again.
            switch (AppSettings.Default.ExtractionChoise)
            {
                case 0:
                    // The controls belong to the UI thread, so text and button updates from this
                    // pool thread go through their dispatchers.
                    textBlock1.Dispatcher.BeginInvoke(new Action(() => { textBlock1.Text = "Files Extracted and Moved To Destination"; }));
                    button1.Dispatcher.BeginInvoke(new Action(() => { button1.IsEnabled = true; }));
                    break;
                case 1:
                    textBlock1.Dispatcher.BeginInvoke(new Action(() => { textBlock1.Text = "Files Extracted To Device Storage"; }));
                    button1.Dispatcher.BeginInvoke(new Action(() => { button1.IsEnabled = true; }));
                    break;
                case 2:
                    textBlock1.Dispatcher.BeginInvoke(new Action(() => { textBlock1.Text = "Files Extracted and Moved To Destination"; }));
                    button1.Dispatcher.BeginInvoke(new Action(() => { button1.IsEnabled = true; }));
                    break;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                button1.Content = GlobalVariables.GetUIString("Header_Done");
                textBlock1.Text = Message;
                // For the two choices that copy to the PC, a modal FileBrowser is shown first.
                // ShowDialog returns only once it closes, so ExtractFile is queued after that.
                if (AppSettings.Default.ExtractionChoise == 0 || AppSettings.Default.ExtractionChoise == 2)
                {
                    WPF_Explorer_Tree.FileBrowser f = new WPF_Explorer_Tree.FileBrowser(addressing, 7);
                    f.ShowDialog();
                }
                // Stays disabled until ExtractFile's final switch enables it, so the user cannot
                // dismiss the control through it while extraction runs.
                button1.IsEnabled = false;

                ThreadPool.QueueUserWorkItem(ExtractFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
