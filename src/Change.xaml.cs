using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for Change.xaml
    /// </summary>
    public partial class Change : UserControl
    {

        /// <summary>
        /// Selects which value the dialog edits; any value other than 0 or 1 makes OK and Loaded do
        /// nothing.
        /// </summary>
        int flag; //0 project, 1 directory
        string OldDir;


        public Change(int jobFlag)
        {
            InitializeComponent();
            this.flag = jobFlag;
        }



        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (textBox1.Text.Trim().Length > 0)
            {
                switch (this.flag)
                {
                    case 0:
                        AppSettings.Default.ProjectTitle = textBox1.Text;
                        AppSettings.Default.isInitDone = true;
                        AppSettings.Default.Save();
                        break;
                    case 1:
                        // A folder typed instead of browsed is the new directory as well.
                        if (OldDir == null)
                            OldDir = AppSettings.Default.WorkingDirectory;
                        AppSettings.Default.WorkingDirectory = textBox1.Text;
                        //moving working directory needs to be threaded
                        textBlock2.Visibility = Visibility.Visible;
                        // The move runs on a pool thread, so the user interface stays responsive
                        // while files are copied.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(doTransfer));
                        break;
                }
            }
        }

        void doTransfer(object obj)
        {
            // By this point WorkingDirectory holds the newly chosen folder; where it exists it is
            // deleted first so that Directory.Move can create it from OldDir, since Move fails
            // when the target already exists. A folder that is not empty, or a move that fails,
            // leaves the project where it was.
            try
            {
                if (System.IO.Directory.Exists(AppSettings.Default.WorkingDirectory))
                    System.IO.Directory.Delete(AppSettings.Default.WorkingDirectory);
                System.IO.Directory.Move(OldDir, AppSettings.Default.WorkingDirectory);
            }
            catch (Exception ex)
            {
                AppSettings.Default.WorkingDirectory = OldDir;
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The current folder is saved before the browser runs, because the dialog overwrites
            // WorkingDirectory with the user's choice.
            OldDir = AppSettings.Default.WorkingDirectory;
            WPF_Explorer_Tree.FileBrowser dialog = new WPF_Explorer_Tree.FileBrowser(new Addressing(), 3);
            dialog.ShowDialog();
           textBox1.Text = AppSettings.Default.WorkingDirectory;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            switch (this.flag)
            {
                case 0:
                    textBlock1.Text = "Enter New Title:";
                    button1.IsEnabled = false;
                    break;
                case 1:
                    textBlock1.Text = "New Directory:";
                    button1.IsEnabled = true;
                    break;
            }
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The check only ever enables OK; clearing the text afterwards leaves it enabled,
            // though button2_Click still ignores blank input.
            if (textBox1.Text.Trim().Length > 0)
            {
                button2.IsEnabled = true;
            }
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Cancel still marks setup as done, so it does not ask again. A folder browsed for
            // the project is given up: the project stays where it is.
            if (OldDir != null)
                AppSettings.Default.WorkingDirectory = OldDir;
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }
    }
}
