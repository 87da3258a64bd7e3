/*
 * Zips the whole working directory into a flashable zip on a pool thread, then signs it with
 * Signer.SignUpdateZip. With flag 0 the window runs by itself: buttons are disabled, and a
 * three-second DispatcherTimer queues the export once, writing PullDirectory\ProjectTitle.zip.
 * With flag 1 the user gives a name and a folder; button1 saves the folder as ExportDir and queues
 * the export to ExportDir\name.zip. zip_SaveProgress reports progress in textBlock3, and button2
 * is enabled when the run ends.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DroidManager.Core;
using Ionic.Zip;
using RegawMOD.Android;
using DroidManager.Custom_Rom_Studio;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for ExportProject.xaml
    /// </summary>
    public partial class ExportProject : Window
    {
        string FileName;
        /// <summary>
        /// Only 0 and 1 are handled. Any other value sets no buttons on load, and an export run
        /// zips nothing and reports the zip as not signed.
        /// </summary>
        int SenderFlag;
        System.Windows.Threading.DispatcherTimer dt;
        public ExportProject(int flag)
        {
            InitializeComponent();
            SenderFlag = flag;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textBox1.Text = DroidManager.AppSettings.Default.ProjectTitle;
            textBox2.Text = DroidManager.AppSettings.Default.PullDirectory;
            // The texts are set before the switch. Setting them fires the TextChanged handlers,
            // which can enable button1, and case 0 then disables it again.
            switch (SenderFlag)
            {
                case 0:
                    button1.IsEnabled = false;
                    btnBrowse.IsEnabled = false;
                    dt = new System.Windows.Threading.DispatcherTimer();
                    dt.Interval = TimeSpan.FromSeconds(3);
                    dt.Tick += new EventHandler(dt_Tick);
                    dt.Start();
                    break;
                case 1:
                    button1.IsEnabled = true;
                    btnBrowse.IsEnabled = true;
                    break;
            }
        }

        void dt_Tick(object sender, EventArgs e)
        {
            // The timer is stopped at the first tick, so the export is queued once.
            dt.Stop();
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(CreateFlashableZip));
        }

        /// <summary>
        /// Runs on a pool thread. signed is set only from SignUpdateZip's result, so it stays false
        /// when WorkingDirectory is "-1", when the flag is neither 0 nor 1, or when any step
        /// throws.
        /// </summary>
        private void CreateFlashableZip(object obj)
        {
            bool signed = false;
            try
            {
                switch (SenderFlag)
                {
                    case 0:
                        // The DispatcherTimer is used from the UI thread, so this pool thread
                        // stops it through BeginInvoke.
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            dt.Stop();
                        }));
                        // "-1" marks that no working directory has been chosen. In that case nothing
                        // is zipped, and nothing is reported as signed.
                        if (AppSettings.Default.WorkingDirectory != "-1")
                        {
                            FileInfo fileInfo = new FileInfo(AppSettings.Default.WorkingDirectory);
                            // A new archive each time: opening an earlier export of the same name
                            // would read its entries in, and adding the files again would throw.
                            ZipFile zip = new ZipFile();
                            // Adds every file under WorkingDirectory, subfolders included, keeping
                            // their paths relative to it at the root of the archive.
                            zip.AddSelectedFiles("*", AppSettings.Default.WorkingDirectory,"",true);
                            // Attached before Save, which raises the progress events while it
                            // writes.
                            zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(zip_SaveProgress);
                            zip.Save(Path.Combine(AppSettings.Default.PullDirectory, AppSettings.Default.ProjectTitle) + ".zip");
                            // MessageBox.Show blocks this thread until the box is closed, so
                            // signing starts only after the user confirms.
                            MessageBox.Show("Export " + Path.Combine(AppSettings.Default.PullDirectory, AppSettings.Default.ProjectTitle) + ".zip Successfully Created.\nSigning Zip File", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                            textBlock3.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                textBlock3.Text = "Signing zip file, process may take some time depending on the size of the Rom";
                            }));
                            signed = Signer.SignUpdateZip(Path.Combine(AppSettings.Default.PullDirectory, AppSettings.Default.ProjectTitle) + ".zip");
                        }
                        break;
                    case 1:
                        if (AppSettings.Default.WorkingDirectory != "-1")
                        {
                            FileInfo fileInfo = new FileInfo(AppSettings.Default.WorkingDirectory);
                            ZipFile zip = new ZipFile();
                            zip.AddSelectedFiles("*", AppSettings.Default.WorkingDirectory, "", true);
                            zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(zip_SaveProgress);
                            // Same steps as case 0, but the name comes from textBox1 and the
                            // folder from ExportDir, which button1_Click saved before queuing.
                            zip.Save(Path.Combine(AppSettings.Default.ExportDir, FileName) + ".zip");
                            MessageBox.Show("Export " + Path.Combine(AppSettings.Default.ExportDir, FileName) + ".zip Successfully Created.\nSigning Zip File", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                            textBlock3.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                textBlock3.Text = "Signing zip file, process may take some time depending on the size of the Rom";
                            }));
                            signed = Signer.SignUpdateZip(Path.Combine(AppSettings.Default.ExportDir, FileName) + ".zip");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // After an error this message shows, and then the "not signed" box as well, since
                // signed is still false.
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (signed)
                MessageBox.Show("Zip file signed and saved in the same output folder you chose for your project.", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            else
                MessageBox.Show("Zip file not signed.", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            button2.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                button2.IsEnabled = true;
                                // Export works again once this run is over.
                                button1.IsEnabled = SenderFlag == 1;
                            }));
        }

        /// <summary>
        /// Converts the transferred and total byte counts into value and unit pairs through
        /// RepeatedFunctions, running both at once, and shows them with the current entry. The
        /// catch keeps a failure here from escaping into zip.Save, which raises this event.
        /// </summary>
        void zip_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            try
            {
                string Unit = "", Unit2 = "";
                long TotalSize = 0, TotalSaved = 0;
                Parallel.Invoke(new Action(() => RepeatedFunctions.FileTotalSaved(out Unit2, out TotalSaved, e.BytesTransferred.ToString())),new Action(()=>RepeatedFunctions.FileTotalSize(out Unit, out TotalSize, e.TotalBytesToTransfer.ToString())));
                this.textBlock3.Dispatcher.BeginInvoke(
                                new Action(
                                    delegate()
                                    {
                                        // Built in the order saved value, saved unit, total value,
                                        // total unit, with nothing added between them.
                                        textBlock3.Text = e.CurrentEntry + "\nProgress: " + TotalSaved + Unit2 + TotalSize + Unit;
                                    }
                                    ));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rejects a blank name. Otherwise it saves textBox2 as ExportDir in the persisted settings
        /// and queues the export.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (textBox1.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please Enter Output Name", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            FileName = textBox1.Text;
            // One export at a time: a second run would write and sign the same zip.
            button1.IsEnabled = false;
            AppSettings.Default.ExportDir = textBox2.Text;
            AppSettings.Default.Save();
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(CreateFlashableZip));
        }

        /// <summary>
        /// Both TextChanged handlers only enable button1; clearing a box leaves its state
        /// unchanged.
        /// </summary>
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox1.Text.Trim().Length != 0 && textBox2.Text.Trim().Length != 0)
            {
                button1.IsEnabled = true;
            }
        }

        private void textBox2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox1.Text.Trim().Length != 0 && textBox2.Text.Trim().Length != 0)
            {
                button1.IsEnabled = true;
            }
        }

        /// <summary>
        /// After the browser dialog closes, textBox2 is reloaded from ExportDir, so it shows
        /// whatever folder the browser stored there.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            DroidManager.WPF_Explorer_Tree.FileBrowser Browse = new DroidManager.WPF_Explorer_Tree.FileBrowser(new Addressing(), 5);
            Browse.ShowDialog();
            textBox2.Text = DroidManager.AppSettings.Default.ExportDir;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
