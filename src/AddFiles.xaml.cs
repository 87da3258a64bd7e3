namespace DroidManager
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    using Ionic.Zip;

    using DroidManager.Custom_Rom_Studio;

    /// <summary>
    /// Interaction logic for AddFiles.xaml
    /// </summary>
    public partial class AddFiles
    {
        List<string> lstFiles;
        public AddFiles(List<string> lst)
        {
            InitializeComponent();
            lstFiles = lst;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(StartMerge, lstFiles);
        }

        /// <summary>
        /// Runs on a thread-pool thread. Each archive i is extracted into Temp\i under
        /// PullDirectory (all but its META-INF), and its files are then copied over
        /// WorkingDirectory with the same relative paths.
        /// </summary>
        private void StartMerge(object obj)
        {
            List<string> lst = (List<string>)obj;
            int i = 0;
            foreach (string item in lst)
            {
                try
                {
                    if (!Directory.Exists(AppSettings.Default.PullDirectory))
                    {
                        Directory.CreateDirectory(AppSettings.Default.PullDirectory);
                    }

                    if (!Directory.Exists(Path.Combine(AppSettings.Default.PullDirectory, "Temp")))
                    {
                        Directory.CreateDirectory(Path.Combine(AppSettings.Default.PullDirectory, "Temp"));
                    }

                    // A Temp\i left by an earlier run is cleared first: its files would stop the
                    // extraction or be merged too.
                    if (Directory.Exists(Path.Combine(AppSettings.Default.PullDirectory, "Temp", i.ToString())))
                        Directory.Delete(Path.Combine(AppSettings.Default.PullDirectory, "Temp", i.ToString()), true);

                    // The archive is opened from lst[i]; the loop variable is not used. The index i
                    // also names the Temp subfolder, which keeps archives apart.
                    ZipFile zip = new ZipFile(lst[i]);
                    zip.ExtractProgress += zip_ExtractProgress;
                    // Its META-INF (updater-script, signature files) is not extracted: the ROM keeps its own.
                    zip.RemoveEntries(zip.Entries.Where(entry => entry.FileName.StartsWith("META-INF/")).ToList());
                    zip.ExtractAll(Path.Combine(AppSettings.Default.PullDirectory, "Temp", i.ToString()));

                    blkProgress.Dispatcher.BeginInvoke(new Action(() =>
                                                                  {
                                                                      blkProgress.Text =
                                                                          "Replacing Rom Files With Extracted Files";
                                                                  }));

                    var dirs = Directory.EnumerateFiles(Path.Combine(AppSettings.Default.PullDirectory, "Temp", i.ToString()),
                                                        "*.*", SearchOption.AllDirectories).ToList();

                    foreach (var dir in dirs)
                    {
                        // Turns the path under Temp\i into the same relative path under
                        // WorkingDirectory. For example, Temp\0\system\a.txt becomes
                        // WorkingDirectory\system\a.txt.
                        var tempDir = dir.Replace(Path.Combine(AppSettings.Default.PullDirectory, "Temp", i.ToString()),
                                                  AppSettings.Default.WorkingDirectory);
                        try
                        {
                            if (File.Exists(tempDir))
                            {
                                // Any existing file is deleted first because File.Copy without
                                // overwrite throws if the target exists.
                                File.Delete(tempDir);
                            }
                            Directory.CreateDirectory(Path.GetDirectoryName(tempDir));
                            File.Copy(dir, tempDir);
                        }catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An archive that cannot be read is reported, and the next one is merged.
                    MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                i++;
            }

            try
            {
                blkProgress.Dispatcher.BeginInvoke(new Action(() => { blkProgress.Text = "Deleting Temp Files"; }));
                // Deletes every extracted copy (Temp\0 up to Temp\i-1); the rest of Temp belongs to
                // other jobs. Any failure here is ignored, and the run still reports Done.
                for (int j = 0; j < i; j++)
                    Directory.Delete(Path.Combine(AppSettings.Default.PullDirectory, "Temp", j.ToString()), true);
            }
            catch (Exception)
            {
            }
            blkProgress.Dispatcher.BeginInvoke(new Action(() => { blkProgress.Text = "Done"; }));

            this.Dispatcher.BeginInvoke(new Action(() =>
                                                       {
                                                           btnDismiss.IsEnabled = true;
                                                       }));
        }

        /// <summary>
        /// Raised many times during extraction. The two conversions run in parallel, then the line
        /// shows the saved size followed by the total size.
        /// </summary>
        private void zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            try
            {
                string Unit = "";
                string Unit2 = "";
                long TotalSize = 0;
                long TotalSaved = 0;

                Parallel.Invoke(
                    () =>
                    RepeatedFunctions.FileTotalSaved(out Unit2, out TotalSaved, e.BytesTransferred.ToString()),
                    () => RepeatedFunctions.FileTotalSize(out Unit, out TotalSize, e.TotalBytesToTransfer.ToString()));

                Dispatcher.BeginInvoke(
                    new Action(
                        () => blkProgress.Text = "Extracting Files To Temp Directory: " + e.CurrentEntry + " :: Progress: " + TotalSaved + Unit2 + TotalSize + Unit));
            }catch (Exception)
            {
                
            }

        }

        private void btnDismiss_Click(object sender, RoutedEventArgs e)
        {
            // Marks initial setup as done and saves it to the settings file.
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }
    }
}
