/*
 * Collects a working directory, an optional ROM zip path and a project title, then opens a
 * ROMManagment window with the zip path and closes itself. The text-change and checkbox handlers
 * turn button2 on and off as textBox1 and textBox3 fill or empty, and checkBox1 decides whether
 * button3 can pick a zip. AppSettings.Default carries the working directory and the title on to
 * later windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using Ionic.Zip;
using System.Collections.Concurrent;
using System.Windows.Threading;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for ROMWizard.xaml
    /// </summary>
    public partial class ROMWizard : Window
    {
        public ROMWizard()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The browser dialog is modal, and the working directory is read back from
            // AppSettings.Default only after it closes, so textBox1 shows whatever that setting
            // holds then, even if nothing was picked.
            WPF_Explorer_Tree.FileBrowser fb = new WPF_Explorer_Tree.FileBrowser(new Addressing(), 3);
            fb.ShowDialog();
                textBox1.Text = AppSettings.Default.WorkingDirectory;           
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only textBox1 is checked here; textBox3 and checkBox1 have no effect on the result.
            if (textBox1.Text.Trim().Length == 0)
            {
                button2.IsEnabled = false;
            }
            else
            {
                button2.IsEnabled = true;
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {

            // A title that is blank or only whitespace is replaced by "My Custom Rom".
            if (textBox4.Text.Trim().Length == 0)
            {
                AppSettings.Default.ProjectTitle = "My Custom Rom";
                AppSettings.Default.Save();
            }
            else
            {
                AppSettings.Default.ProjectTitle = textBox4.Text;
                AppSettings.Default.Save();
            }
            

            // A WorkingDirectory of "-1" counts as no directory chosen, so the window stays open
            // and shows a warning instead.
            if (AppSettings.Default.WorkingDirectory != "-1")
            {
                // textBox3 is empty when checkBox1 is unchecked, and that empty string is passed
                // on as it is.
                ROMManagment r = new ROMManagment(textBox3.Text);
                r.Show();
                this.Close();
            }
            else
            {
                MessageBox.Show("Please Select Working Directory", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void textBox3_TextChanged(object sender, TextChangedEventArgs e)
        {
            // In this handler, button2 is enabled only when both textBox3 and textBox1 are
            // non-blank.
            if (textBox3.Text.Trim().Length == 0)
            {
                button2.IsEnabled = false;
            }
            else
            {
                if (textBox1.Text.Trim().Length == 0)
                {
                    button2.IsEnabled = false;
                }
                else
                {
                    button2.IsEnabled = true;
                }
            }
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "Zip Files|*.zip";

            // The dialog result is ignored. If no file is chosen, FileNames is empty and textBox3
            // keeps its text; otherwise only the first name is used.
            ofd.ShowDialog();
            List<string> files = ofd.FileNames.ToList();

            if (files.Count > 0)
            {
                textBox3.Text = files[0];
            }

        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
           
                // If textBox3 is filled but textBox1 is blank, neither branch runs and button2
                // keeps its current state.
                if (textBox3.Text.Trim().Length == 0)
                {
                    button2.IsEnabled = false;
                }
                else if (textBox3.Text.Trim().Length != 0 && textBox1.Text.Trim().Length != 0)
                {
                    button2.IsEnabled = true;
                }

                button3.IsEnabled = true;
        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            button3.IsEnabled = false;
            // Clearing textBox3 fires textBox3_TextChanged, which disables button2. The check
            // below must run after that so that button2 is turned back on when textBox1 holds a
            // directory.
            textBox3.Text = "";

            if (textBox1.Text.Trim().Length != 0)
            {
                button2.IsEnabled = true;
            }
        }
    }
}
