using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DroidManager.WPF_Explorer_Tree
{
    /// <summary>
    /// Folder picker on the PC, listed through FileBrowsing. The chosen folder is handed back only
    /// through the setting of the mode: 0 PullDirectory, 3 WorkingDirectory, 5 ExportDir,
    /// 7 TarExtractDir, 8 DefaultAPPBackupDir, 6 WorkingDirectory of an existing ROM project (the
    /// caller opens it when ShowDialog returns true). Modes 1 and 2 are opened with Show and only
    /// browse. The folder shown first is the mode's current one, else the list of drives.
    /// </summary>
    public partial class FileBrowser : Window
    {
        int Mode;
        FileBrowsing fileBrowsing;

        /// <summary>
        /// The folder listed; "" while the drives are listed.
        /// </summary>
        string current = "";

        public FileBrowser(Addressing addressing, int mode)
        {
            InitializeComponent();
            Mode = mode;
            fileBrowsing = new FileBrowsing(lstFolders);
        }

        /// <summary>
        /// The name of the setting this mode stores its folder in; null for the modes that only browse.
        /// </summary>
        string SettingName
        {
            get
            {
                switch (Mode)
                {
                    case 0: return "PullDirectory";
                    case 3:
                    case 6: return "WorkingDirectory";
                    case 5: return "ExportDir";
                    case 7: return "TarExtractDir";
                    case 8: return "DefaultAPPBackupDir";
                    default: return null;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string folder = SettingName == null ? "" : (string)AppSettings.Default[SettingName];
            ShowFolder(Directory.Exists(folder) ? folder : "");
        }

        private void ShowFolder(string folder)
        {
            current = txtAddress.Text = folder;
            if (folder.Length == 0)
            {
                lstFolders.Items.Clear();
                fileBrowsing.getRoot();
            }
            else
            {
                fileBrowsing.showLocalFiles(folder);
            }
        }

        private void lstFolders_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = lstFolders.SelectedItem as ListBoxItem;
            if (item != null && Directory.Exists(item.Tag.ToString()))
                ShowFolder(item.Tag.ToString());
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            DirectoryInfo parent = current.Length == 0 ? null : new DirectoryInfo(current).Parent;
            ShowFolder(parent == null ? "" : parent.FullName);
        }

        private void txtAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && Directory.Exists(txtAddress.Text))
                ShowFolder(txtAddress.Text);
        }

        /// <summary>
        /// A selected folder is the choice, else the folder listed. With only the drives listed and
        /// none selected there is nothing to choose yet.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = lstFolders.SelectedItem as ListBoxItem;
            string folder = item != null && Directory.Exists(item.Tag.ToString()) ? item.Tag.ToString() : current;
            if (folder.Length == 0)
                return;
            if (SettingName != null)
                AppSettings.Default[SettingName] = folder;
            AppSettings.Default.Save();
            // Modes 1 and 2 are shown with Show, where DialogResult cannot be set.
            if (Mode == 1 || Mode == 2)
                Close();
            else
                DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
