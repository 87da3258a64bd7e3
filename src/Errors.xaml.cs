/*
 * Shows a list of problems found in the working folder and can create what is missing. One
 * constructor takes ListBoxItems whose Tag codes drive the Fix button. The other takes plain
 * strings and hides Fix, so the window can only be closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for Errors.xaml
    /// </summary>
    public partial class Errors : Window
    {
        /// <summary>
        /// Set only by the item constructor. With the string constructor it stays null, and button1
        /// is collapsed.
        /// </summary>
        List<ListBoxItem> ErrorsList;
        public Errors(List<ListBoxItem> lstErrors)
        {
            InitializeComponent();
            ErrorsList = lstErrors;
            listBox1.ItemsSource = ErrorsList;
        }

        /// <summary>
        /// The folders the APK search could not read, with the reason: a list to read only, so Fix
        /// is hidden.
        /// </summary>
        public Errors(List<string> lstErrors)
        {
            InitializeComponent();
            listBox1.ItemsSource = lstErrors;
            button1.Visibility = Visibility.Collapsed;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles each item by its Tag: under WorkingDirectory, "0" creates system\app, "2"
        /// creates data\app, "3" creates system\etc\init.d and "1" creates an empty
        /// system\build.prop. Other tags are ignored. CreateDirectory also makes missing parents
        /// and does nothing for existing folders. Any exception shows its message and keeps the
        /// window open, and fixes already made stay.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (ListBoxItem item in ErrorsList)
                {
                    switch (item.Tag.ToString())
                    {
                        case "0":
                            Directory.CreateDirectory(Path.Combine(DroidManager.AppSettings.Default.WorkingDirectory, "system","app"));
                            break;
                        case "2":
                            Directory.CreateDirectory(Path.Combine(DroidManager.AppSettings.Default.WorkingDirectory, "data", "app"));
                            break;
                        case "1":
                            // OpenOrCreate does not truncate an existing build.prop, and Dispose
                            // closes the handle at once. The system folder must already exist, or
                            // DirectoryNotFoundException reaches the catch below.
                            File.Open(Path.Combine(DroidManager.AppSettings.Default.WorkingDirectory, "system") + @"\build.prop", FileMode.OpenOrCreate).Dispose();
                            break;
                        case "3":
                            Directory.CreateDirectory(Path.Combine(DroidManager.AppSettings.Default.WorkingDirectory, "system", "etc","init.d"));
                            break;
                    }
                }
                MessageBox.Show("Errors Fixed", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
