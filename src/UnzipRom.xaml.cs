/*
 * Extracts a ROM zip archive, whose path is given to the constructor, into the working directory
 * from the settings, and shows progress in textBlock2. Loading the control starts a
 * DispatcherTimer, and its first tick queues DoWork on the thread pool once. DoWork asks before
 * wiping a working folder that is not empty, extracts through ExtractInto, and posts UI changes
 * back through the Dispatcher. Extraction progress events go to zip_ExtractProgress. button1 is
 * re-enabled when the work ends, whether done, declined or failed, and clicking it saves setup as
 * complete.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Ionic.Zip;
using System.Threading.Tasks;
using System.Threading;
namespace DroidManager
{
    /// <summary>
    /// Interaction logic for UnzipRom.xaml
    /// </summary>
    public partial class UnzipRom : UserControl
    {

        /// <summary>
        /// Archive path, passed unchanged to the ZipFile constructor in both extract branches.
        /// </summary>
        string Address;

        public UnzipRom(string add)
        {
            InitializeComponent();
            Address = add;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Extraction begins on the first tick, about three seconds after load, and not in the
            // Loaded handler itself.
            UnzipTimer = new System.Windows.Threading.DispatcherTimer();
            UnzipTimer.Interval = TimeSpan.FromSeconds(3);
            UnzipTimer.Tick += new EventHandler(UnzipTimer_Tick);
            UnzipTimer.Start();
        }

        DispatcherTimer UnzipTimer;
        private void UnzipTimer_Tick(object sender, EventArgs e)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(DoWork));
            // The timer stops right after queuing, so only one DoWork is ever queued.
            UnzipTimer.Stop();
        }

        private void DoWork(object obj)
        {
            MessageBoxResult result; 
            // The timer belongs to the UI thread, so the pool thread stops it through the
            // Dispatcher; the tick has usually stopped it already, so this repeat does nothing
            // further.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UnzipTimer.Stop();
            }));

            try
            {
                // Both lists are built in full just to test for any entry. A folder that does not
                // exist yet counts as empty and is created below.
                if (Directory.Exists(AppSettings.Default.WorkingDirectory) && (Directory.EnumerateDirectories(AppSettings.Default.WorkingDirectory).ToList().Count > 0 || Directory.EnumerateFiles(AppSettings.Default.WorkingDirectory).ToList().Count > 0))
                {
                    result = (MessageBox.Show("Working Directory Contais Files / Folders.\n" + "New Project can only be created in an empty directory, do you want to delete contents of working directory?", "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question));
                    switch (result)
                    {
                        case MessageBoxResult.No:
                            MessageBox.Show("Creating New Project Cancelled", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                            button1.Dispatcher.BeginInvoke(new Action(() => { button1.IsEnabled = true; }));
                            break;
                        case MessageBoxResult.Yes:
                            // The archive is opened before the folder is deleted, so if opening
                            // throws, control goes to the catch with the working folder untouched.
                            var zip = new ZipFile(@Address);
                            // A recursive delete followed by a re-create leaves an empty working
                            // folder.
                            Directory.Delete(AppSettings.Default.WorkingDirectory, true);
                            Directory.CreateDirectory(AppSettings.Default.WorkingDirectory);
                            // The handler is attached before extraction so that progress is
                            // reported from the first entry on.
                            zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip_ExtractProgress);
                            ExtractInto(zip, @AppSettings.Default.WorkingDirectory);
                            this.Dispatcher.BeginInvoke(new Action(() => {
                                textBlock2.Text = "Done";
                            }));

                            button1.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                button1.IsEnabled = true;
                            }));
                            break;
                    }
                }
                else
                {
                    // This branch covers a missing or empty folder; CreateDirectory does nothing
                    // if the folder already exists.
                    var zip = new ZipFile(@Address);
                    Directory.CreateDirectory(AppSettings.Default.WorkingDirectory);
                    zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip_ExtractProgress);
                    ExtractInto(zip, @AppSettings.Default.WorkingDirectory);
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        textBlock2.Text = "Done";
                    }));

                    button1.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        button1.IsEnabled = true;
                    }));
                }
            }
            catch (Exception ex)
            {
                // A failure, such as an archive that cannot be read, is reported; the button lets
                // the user close the import.
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                button1.Dispatcher.BeginInvoke(new Action(() => { button1.IsEnabled = true; }));
            }
        }

        /// <summary>
        /// Resolves each entry name against the full working path and extracts only the entries
        /// that land inside it. An entry named "..\x.txt" under root C:\Work\ resolves to C:\x.txt,
        /// fails the prefix test and is skipped without an error.
        /// </summary>
        private void ExtractInto(ZipFile zip, string baseDir)
        {
            string root = Path.GetFullPath(baseDir);
            // The trailing separator keeps a sibling such as C:\Work2\a from passing a prefix test
            // against C:\Work.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            foreach (ZipEntry entry in zip)
            {
                string target = Path.GetFullPath(Path.Combine(root, entry.FileName));
                if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    continue;
                entry.Extract(baseDir);
            }
        }
        /// <summary>
        /// Raised while Extract runs. Parallel.Invoke returns only after both conversions finish,
        /// so both out values are set before the label is posted. Each conversion writes its own
        /// locals, so the two share no state.
        /// </summary>
        void zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {//calls every time new file is being extracted from Rom

            string Unit="", Unit2 = "";
            long TotalSize = 0, TotalSaved = 0;

            Parallel.Invoke(new Action(() => { DroidManager.Custom_Rom_Studio.RepeatedFunctions.FileTotalSaved(out Unit2, out TotalSaved, e.BytesTransferred.ToString()); }),
                    new Action(() => { DroidManager.Custom_Rom_Studio.RepeatedFunctions.FileTotalSize(out Unit, out TotalSize, e.TotalBytesToTransfer.ToString()); })
            );
            
            
            
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                textBlock2.Text = "Importing Rom: " + e.CurrentEntry + " :: Progress: " + TotalSaved + Unit2 + TotalSize + Unit;
            }));
        }
        
        /// <summary>
        /// Marks initial setup as done and persists it.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }
    }
}
