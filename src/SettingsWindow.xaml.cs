/*
 * Lets the user review and change application settings, switch the update channel, check for
 * updates and toggle starting with Windows. On load, Window_Loaded copies saved AppSettings values
 * into the controls. Some handlers write AppSettings at once, and SaveSettings writes the rest and
 * saves everything. Update checks run CheckForUpdates on a thread-pool thread. It posts each
 * control change to the UI thread through the Dispatcher, and isCheckDone keeps the check button
 * disabled until the worker finishes. The DownloadLink property filled by a check is what
 * btnDownloadUpdate_Click later opens.
 */
using System;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DroidManager.Core.Classes.Base;
using Separator = System.Windows.Controls.Separator;


namespace DroidManager
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow
    {
        /// <summary>
        /// Given to every FileBrowser this window opens; it is set once in the constructor.
        /// </summary>
        private readonly Addressing adz;
        private WPF_Explorer_Tree.FileBrowser fileBrowser;
        /// <summary>
        /// Stays true until comboBox1 first gets focus, so the first item is removed only once per
        /// window.
        /// </summary>
        private bool delete = true;
        /// <summary>
        /// Backing field for isCheckDone; it is written only through the property, so the check
        /// button's enabled state always matches it.
        /// </summary>
        private bool _isCheckDone;
        private string _DownloadLink;
        private string _Version;
        private string _ReleaseDate;

        public SettingsWindow(Addressing ads)
        {
            InitializeComponent();
            adz = ads;
        }

        /// <summary>
        /// The setter also enables or disables btnCheckAgain. It touches a control, so it must run
        /// on the UI thread, which is why CheckForUpdates sets it only through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        public bool isCheckDone
        {
            get { return _isCheckDone; }
            set { btnCheckAgain.IsEnabled = _isCheckDone = value; }
        }
        /// <summary>
        /// Holds the third line of the last downloaded update file, or "" when no update was found.
        /// </summary>
        public string DownloadLink
        {
            get { return _DownloadLink; }
            // It can be set from the worker thread, so the button change is posted to the
            // Dispatcher instead of applied directly. A null value throws at Trim, inside
            // CheckForUpdates' try block.
            set
            {
                _DownloadLink = value;
                // Whitespace-only text counts as empty, so "  " disables the download button just
                // as "" does.
                if (!value.Trim().Length.Equals(0)) Dispatcher.BeginInvoke(new Action(() => { 
                     btnDownloadUpdate.IsEnabled = true;
                }));
                
                else Dispatcher.BeginInvoke(new Action(() =>{
                    btnDownloadUpdate.IsEnabled = false;
                }));
            }
        }

        public String Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public String ReleaseDate
        {
            get { return _ReleaseDate; }
            set { _ReleaseDate = value; }
        }

        public String Changelog { get; set; }

        /// <summary>
        /// The dialog is modal, so the text block is read again only after the browser closes and
        /// picks up any PullDirectory it stored.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            fileBrowser = new WPF_Explorer_Tree.FileBrowser(adz, 0);
            fileBrowser.ShowDialog();
            textBlock2.Text = AppSettings.Default.PullDirectory;
        }

        /// <summary>
        /// The Tag of the chosen item is the text shown in blkAddress. SaveSettings later stores
        /// that text as DefaultDirectory. A null selection or Tag throws, and the empty catch
        /// ignores it.
        /// </summary>
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var selectedItem = (ComboBoxItem) comboBox1.SelectedItem;
                blkAddress.Text = selectedItem.Tag.ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true only when every value was stored and saved, so btnSaveSettings_Click closes
        /// the window only on success.
        /// </summary>
        private bool SaveSettings()
        {
            try
            {
                AppSettings.Default.PullDirectory = textBlock2.Text;
                AppSettings.Default.DefaultDirectory = blkAddress.Text;
                // A cast from bool? throws if a box is in the indeterminate (null) state; the
                // catch below then reports it.
                AppSettings.Default.OpenPullDirectory = (bool) checkBox1.IsChecked;
                AppSettings.Default.EnableAnimation = (bool) checkBox2.IsChecked;
                AppSettings.Default.CheckRoot = (bool) checkBox4.IsChecked;
                AppSettings.Default.NavigateToLogFolder = chkShowLogs.IsChecked.Value;
                // A refresh time that is not an integer, such as "abc" or "", makes int.Parse
                // throw. The error box is shown, nothing is saved, and the method returns false,
                // so the window stays open.
                AppSettings.Default.BatteryStatesRefreshTime = int.Parse(txtBatteryRefresh.Text);

                AppSettings.Default.DefaultLanguage = ((ComboBoxItem) combDefaultLanguage.SelectedItem).Tag.ToString();
                // Applies the chosen culture at once, before saving, so the UI switches language
                // even if the Save call after it fails.
                WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = System.Globalization.CultureInfo.GetCultureInfo(AppSettings.Default.DefaultLanguage);

                // Also saves values that other handlers changed earlier, such as the extraction
                // choice, auto-update flag and run-at-startup flag.
                AppSettings.Default.Save();
                MessageBox.Show(GlobalVariables.GetUIString("Header_SettingsSaved"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                    return true;
            }
            catch (Exception ea)
            {
                MessageBox.Show(GlobalVariables.GetUIString("Error_FailedToSaveSettings")+":"+ea.Message, "Droid Manager",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return false;
        }

        /// <summary>
        /// Removes the combo's first item the first time it gets focus. Later focus events leave
        /// the list alone.
        /// </summary>
        private void comboBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            if (delete)
            {
                comboBox1.Items.RemoveAt(0);
                delete = false;
            }
        }

        private void checkBox2_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {

        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Show is not modal, so this returns at once and reads nothing back.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            fileBrowser = new WPF_Explorer_Tree.FileBrowser(adz, 1);
            fileBrowser.Show();
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            // Show is not modal, so the next line runs while the browser is still open, not after
            // it closes.
            fileBrowser = new WPF_Explorer_Tree.FileBrowser(adz, 2);
            fileBrowser.Show();
            // Reload replaces in-memory settings with the stored ones, so changes made by handlers
            // such as comboExtractionOptions_SelectionChanged and not yet saved are lost.
            AppSettings.Default.Reload();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts with the check button enabled; no check runs until the user asks or the
            // channel combo changes.
            isCheckDone = true;
            // Setting these controls here raises their Changed/Checked handlers, which write the
            // same values back to AppSettings.
            comboExtractionOptions.SelectedIndex = AppSettings.Default.ExtractionChoise;
            chkTarExtractionChoise.IsChecked = AppSettings.Default.RememberExtractionChoise;
            chkBoxAutoCheckUpdates.IsChecked = AppSettings.Default.AutoCheckforUpdates;
            // The fields SaveSettings writes back start with the saved values.
            textBlock2.Text = AppSettings.Default.PullDirectory;
            blkAddress.Text = AppSettings.Default.DefaultDirectory;
            checkBox1.IsChecked = AppSettings.Default.OpenPullDirectory;
            checkBox2.IsChecked = AppSettings.Default.EnableAnimation;
            checkBox4.IsChecked = AppSettings.Default.CheckRoot;
            chkShowLogs.IsChecked = AppSettings.Default.NavigateToLogFolder;
            // A true value raises chkRunAtStartup_Checked, which rewrites the registry Run entry
            // each time the window loads.
            chkRunAtStartup.IsChecked = AppSettings.Default.RunAtStartup;
            txtBatteryRefresh.Text = AppSettings.Default.BatteryStatesRefreshTime.ToString();
            txtBackUpDir.Text = AppSettings.Default.DefaultAPPBackupDir;
            txtUsageInfo.Text =
                "Starting Droid Manager version " + "6.1.3" + " various information are collected for use in analytics and decision making to help improve application performance and stability.\n" +
                "-------------------------------------------------------------------\n"+
                "List of information Droid Manager collects:\n" +
                "1. Session Start Time: Reads local time of the user's computer and include it in the report\n"+
                "2. Operating System version: Reads current system version (i.e. Windows 7 32bit)\n"+
                "3. Number of CPU Cores, and amount of Physical Memory (RAM)\n"+
                "4. Microsoft .Net Framework version.\n" +
                "5. In-case program crashed or a feature raised an exception, an error log is added to the report\n"+
                "6. Currently installed version of Droid Manager.\n"+
                "7. Current System Language: This will help me in making decision on giving priorities for languages when attempting to translate Droid Manager.\n"+
                "-------------------------------------------------------------------\n"+
                "A report is generated and sent every time the user uses Droid Manager.\n"+
                "Report will be sent on Application Exit.\n"+
                "-------------------------------------------------------------------\n"+
                "Droid Manager uses Telerik Analytics System for generating reports.";

            // Fills the version and release-date blocks for the saved channel.
            getUpdateChannelSettings();
      

            // Maps the saved culture code to its combo index; for example "nl" selects index 2.
            // Selecting an item fires combDefaultLanguage_SelectionChanged, which applies that
            // culture. An unlisted code leaves the selection unchanged.
            switch(AppSettings.Default.DefaultLanguage)
            {
                case "ar" :
                    combDefaultLanguage.SelectedIndex = 1;
                    break;
                case "en":
                    combDefaultLanguage.SelectedIndex = 0;
                    break;
                case "nl":
                    combDefaultLanguage.SelectedIndex = 2;
                    break;
                case "ru":
                    combDefaultLanguage.SelectedIndex = 3;
                    break;
                case "de":
                    combDefaultLanguage.SelectedIndex = 4;
                    break;
                case "pl":
                    combDefaultLanguage.SelectedIndex = 5;
                    break;
                case "sr":
                    combDefaultLanguage.SelectedIndex = 6;
                    break;
            }

        }

        /// <summary>
        /// Shows the stored version and release date for channel 0 or 1. Any other channel value
        /// leaves both text blocks as they are.
        /// </summary>
        private void getUpdateChannelSettings()
        {
            switch (AppSettings.Default.UpdateChannel)
            {
                case 0 :
                    // Each ':' in the stored date becomes " / " before a fixed year suffix is
                    // added, so "a:b" becomes "a / b / " followed by the suffix.
                    blkVersionReleaseDate.Text = GlobalVariables.Stable_ReleaseDate.Replace(":", " / ") + " / 2013";
                    blkAppVersion.Text = GlobalVariables.Stable_Version;
                    break;
                case 1 :
                    blkVersionReleaseDate.Text = GlobalVariables.Beta_ReleaseDate.Replace(":", " / ") + " / 2013";
                    blkAppVersion.Text = GlobalVariables.Beta_Version;
                    break;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread queued by btnCheckAgain_Click or ComboBox_SelectionChanged,
        /// so every control change goes through a Dispatcher. The update file holds, in this order:
        /// version, release date, download link, one skipped line, then the changelog up to the
        /// end.
        /// </summary>
        private void CheckForUpdates(Object obj)
        {

            var wc = new WebClient();
            // This is posted, not applied, so isCheckDone turns false only when the UI thread
            // processes it.
            Dispatcher.BeginInvoke(new Action(() =>
                                                  {
                                                      isCheckDone = false;
                                                  }));
            switch (AppSettings.Default.UpdateChannel)
            {
                case 0:
                    try
                    {
                        // The file is downloaded into PullDirectory, replacing any earlier copy,
                        // and then read back from disk.
                        wc.DownloadFile(new Uri(GlobalVariables.URLStable),
                                        System.IO.Path.Combine(AppSettings.Default.PullDirectory, "Update.txt"));
                        using (System.IO.FileStream fs = new
                            System.IO.FileStream(System.IO.Path.Combine(AppSettings.Default.PullDirectory,
                                                                         "Update.txt"),
                                                 System.IO.FileMode.Open,
                                                 System.IO.FileAccess.ReadWrite))
                        {
                            using (
                                System.IO.StreamReader file =
                                    new System.IO.StreamReader(fs))
                            {
                                Version = file.ReadLine();
                                ReleaseDate = file.ReadLine();
                                DownloadLink = file.ReadLine();
                                // Skips the fourth line so ReadToEnd starts the changelog at the
                                // fifth.
                                file.ReadLine();
                                Changelog = file.ReadToEnd();

                                // Any string difference counts as an update, not just a higher
                                // version: "6.1.4" against "6.1.3" shows the update window, and so
                                // does "6.1.2".
                                if (!Version.Equals(GlobalVariables.AssemblyVersion))
                                {
                                    Dispatcher.BeginInvoke(
                                        new Action(() => { blkUpdateStatus.Text = "New update found. Displaying update info"; }));
                                    // The lambda reads the Version, ReleaseDate, DownloadLink and
                                    // Changelog properties when it runs on the UI thread, not when
                                    // it is posted.
                                    Dispatcher.BeginInvoke(new Action(() => { ShowUpdates(Version, ReleaseDate, DownloadLink, Changelog, GlobalVariables.StableChannel); }));
                                    
                                }
                                else
                                {
                                    Dispatcher.BeginInvoke(new Action(() => { blkUpdateStatus.Text = "No new updates found"; }));
                                    // Clearing the link through the setter also disables the
                                    // download button.
                                    DownloadLink = "";
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Download, file or parsing errors are only shown; control still reaches
                        // the code after the switch, which re-enables checking.
                        MessageBox.Show(e.Message);
                    }
                  
                    break;
                case 1:
                    try
                    {
                        // The beta channel uses its own URL and its own file name, so its file
                        // does not overwrite the stable one.
                        wc.DownloadFile(new Uri(GlobalVariables.URLBeta), System.IO.Path.Combine(AppSettings.Default.PullDirectory, "Update-Beta.txt"));
                        using (System.IO.FileStream fs = new
                            System.IO.FileStream(System.IO.Path.Combine(AppSettings.Default.PullDirectory, "Update-Beta.txt"),
                            System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
                        {
                            using (System.IO.StreamReader file = new System.IO.StreamReader(fs))
                            {
                                Version = file.ReadLine();
                                ReleaseDate = file.ReadLine();
                                DownloadLink = file.ReadLine();
                                file.ReadLine();
                                Changelog = file.ReadToEnd();

                                if (!Version.Equals(GlobalVariables.AssemblyVersion))
                                {
                                    blkUpdateStatus.Dispatcher.BeginInvoke(
                                        new Action(() => { blkUpdateStatus.Text = "New update found. Displaying update info"; }));
                                    Dispatcher.BeginInvoke(
                                        new Action(
                                            () =>
                                            ShowUpdates(Version, ReleaseDate, DownloadLink, Changelog,
                                                  GlobalVariables.BetaChannel)));
                                }
                                else
                                {
                                    blkUpdateStatus.Dispatcher.BeginInvoke(new Action(() => { blkUpdateStatus.Text = "No new updates found"; }));
                                    DownloadLink = "";
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message + "\n" + e.StackTrace);
                    }
                    break;
            }
            // Runs whether the check succeeded or failed, because both cases above catch their
            // exceptions.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                isCheckDone = true;
            }));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                progressBar1.IsIndeterminate = false;
            }));
        }

        /// <summary>
        /// Opens the update window modally on the UI thread. The update-status text is posted
        /// before this call, so it is set before the window opens.
        /// </summary>
        private void ShowUpdates(String Version, String ReleaseDate, String DownloadLink, String Changelog, String Channel)
        {
            var updateWindow = new DroidManager.Updates(Version, ReleaseDate, DownloadLink, Changelog, Channel);
            updateWindow.ShowDialog();
        }

       
        /// <summary>
        /// Only warns; the CheckRoot value itself changes when SaveSettings runs.
        /// </summary>
        private void checkBox4_Unchecked(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(GlobalVariables.GetUIString("Info_DisablingRootCheck"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Updates the in-memory setting immediately; it is written to disk only by a later Save.
        /// </summary>
        private void comboExtractionOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AppSettings.Default.ExtractionChoise = comboExtractionOptions.SelectedIndex;
        }

        /// <summary>
        /// Checked and Unchecked both copy the current box state, so one body serves either event.
        /// </summary>
        private void chkTarExtractionChoise_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.RememberExtractionChoise = (bool) chkTarExtractionChoise.IsChecked;
        }

        private void chkTarExtractionChoise_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.RememberExtractionChoise = (bool)chkTarExtractionChoise.IsChecked;
        }

        /// <summary>
        /// Stores the flag in memory and writes the registry entry at once, without waiting for
        /// Save.
        /// </summary>
        private void chkRunAtStartup_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.RunAtStartup = true;
            RunAtStartup();
        }

        private void chkRunAtStartup_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.RunAtStartup = false;
            DisableRunAtStartup();
        }

        /// <summary>
        /// Removes the value named after the assembly from the current user's Run key. If the key
        /// or the value is missing, the exception is swallowed, so unchecking an entry that does
        /// not exist does nothing.
        /// </summary>
        private void DisableRunAtStartup()
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

                System.Reflection.Assembly curAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                key.DeleteValue(curAssembly.GetName().Name);
            }
            catch { }
        }

        /// <summary>
        /// Writes the Run value under the assembly name, with the assembly file path as data, so
        /// Windows starts the executable at sign-in. Any registry failure is silently ignored.
        /// </summary>
        private void RunAtStartup()
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

                // Add the value in the registry so that the application runs at startup
                System.Reflection.Assembly curAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                key.SetValue(curAssembly.GetName().Name, curAssembly.Location);
            }
            catch { }
        }

        private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            if (SaveSettings())
            {
                Close();
            }
        }

        private void btnCancel_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Ignored while a check is running, because isCheckDone is false until CheckForUpdates
        /// posts true.
        /// </summary>
        private void btnCheckAgain_Click(object sender, RoutedEventArgs e)
        {
            if (isCheckDone)
            {
                // The progress bar stays indeterminate until CheckForUpdates posts the change that
                // stops it.
                progressBar1.IsIndeterminate = true;
                blkUpdateStatus.Text = GlobalVariables.GetUIString("Header_CheckingForNewUpdates");
                ThreadPool.QueueUserWorkItem(CheckForUpdates);
            }
        }

        private void TabItem_GotFocus(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnDownloadUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Uri link;
                if (!Uri.TryCreate(DownloadLink, UriKind.Absolute, out link) ||
                    (link.Scheme != Uri.UriSchemeHttp && link.Scheme != Uri.UriSchemeHttps))
                {
                    throw new UriFormatException("Invalid download link");
                }
                // Hands the URL to Process.Start, so it opens in whatever program handles the
                // scheme.
                System.Diagnostics.Process.Start(link.AbsoluteUri);

            }
            catch (Exception ea)
            {
                MessageBox.Show(GlobalVariables.GetUIString("Error_FailedToGetUpdate")+":"+ea.Message);
            }
        }

        private void btnCancelUpdateChanges_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Saves the new channel at once, refreshes the version blocks and starts a check without
        /// testing isCheckDone, so it can overlap a check already running.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AppSettings.Default.UpdateChannel = comboUpdateChannel.SelectedIndex;
                AppSettings.Default.Save();
                getUpdateChannelSettings();
                ThreadPool.QueueUserWorkItem(CheckForUpdates);
            }
            catch (Exception)
            {
            }
        }

        private void btnSaveReleaseChanges_Click(object sender, RoutedEventArgs e)
        {
            // Saves every in-memory setting, including unsaved changes from the other tabs, not
            // just the update options.
            AppSettings.Default.Save();
            MessageBox.Show(GlobalVariables.GetUIString("Header_SettingsSaved"), "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
            Close();
        }

        private void chkBoxAutoCheckUpdates_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.AutoCheckforUpdates = true;
        }

        private void chkBoxAutoCheckUpdates_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.AutoCheckforUpdates = false;
        }

        /// <summary>
        /// Only the exact text "-1" is replaced. Setting Text raises this handler again with "1",
        /// which hides the border, and then the outer call makes it visible. Other values such as
        /// "-5" hide the border.
        /// </summary>
        private void txtBatteryRefresh_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (txtBatteryRefresh.Text.Equals("-1"))
                {
                    txtBatteryRefresh.Text = "1";
                    brdValueError.Visibility = Visibility.Visible;
                }
                else
                {
                    brdValueError.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception)
            {}
          
        }

        /// <summary>
        /// Modal, so the backup-directory text is read again only after the browser closes.
        /// </summary>
        private void btnChangeBackupDir_Click(object sender, RoutedEventArgs e)
        {
            fileBrowser = new WPF_Explorer_Tree.FileBrowser(adz, 8);
            fileBrowser.ShowDialog();
            txtBackUpDir.Text = AppSettings.Default.DefaultAPPBackupDir;
            

        }

        /// <summary>
        /// Applies the culture as soon as the selection changes, before any save. A null selection
        /// or Tag throws here, since there is no try block.
        /// </summary>
        private void combDefaultLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture =
                System.Globalization.CultureInfo.GetCultureInfo(((ComboBoxItem)combDefaultLanguage.SelectedItem).Tag.ToString());
        }
    }
}
