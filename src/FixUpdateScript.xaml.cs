/*
 * Loads the update script from the configured working directory into a text box when the window
 * opens, then edits it in place so that the userdata partition is mounted at /data and the
 * package's data directory is extracted there. The edits are skipped if the script already mounts
 * /data. After editing, the user is asked whether to save, and only a Yes writes the text back to
 * the same path.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.IO;

namespace DroidManager {
    public partial class FixUpdateScript : Window {
        /// <summary>
        /// Set in Window_Loaded and reused by FixScript as the target when saving.
        /// </summary>
        string path;
        public FixUpdateScript() {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                path = Path.Combine(AppSettings.Default.WorkingDirectory, "META-INF", "com", "google", "android", "updater-script");
                using (StreamReader Reader = new StreamReader(path)) {
                    textBox1.Text = Reader.ReadToEnd();
                }
                // Runs only after the script text has been read; if the read throws, the catch
                // shows the message and no edit is made.
                FixScript();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e) {
            
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            
        }
        private void FixScript() {
            // Either the MTD or the yaffs2 form of a /data mount counts as already fixed.
            if (!textBox1.Text.Contains("mount(\"MTD\", \"userdata\", \"/data\");") && !textBox1.Text.Contains("mount(\"yaffs2\", \"MTD\", \"userdata\", \"/data\");")) {
                if (textBox1.Text.Contains("mount(\"MTD\", \"system\", \"/system\");")) {
                    int indexmtd;
                    indexmtd = textBox1.Text.IndexOf("mount(\"MTD\", \"system\", \"/system\");");
                    textBox1.Text = textBox1.Text.Insert(indexmtd, "package_extract_dir(\"data\", \"/data\");\n");
                    // Both inserts use the same index, so this line lands before the one above.
                    // For example, with the system mount at index 100, the extract line goes in at
                    // 100 and is then pushed down by the mount line, giving mount /data, extract,
                    // mount /system.
                    textBox1.Text = textBox1.Text.Insert(indexmtd, "mount(\"MTD\", \"userdata\", \"/data\");\n");

                    int indexmtdunmount;
                    // The index is looked up again because the two inserts above shifted the text.
                    // It takes the first unmount of /system, so /data is unmounted just before it;
                    // a script without one gets no unmount of /data.
                    indexmtdunmount = textBox1.Text.IndexOf("unmount(\"/system\");");
                    if (indexmtdunmount >= 0)
                        textBox1.Text = textBox1.Text.Insert(indexmtdunmount, "unmount(\"/data\");");
                }
                // Same steps as the MTD branch, for the four-argument yaffs2 form of the system
                // mount.
                if (textBox1.Text.Contains("mount(\"yaffs2\", \"MTD\", \"system\", \"/system\");")) {
                    int indexyaffs2;
                    indexyaffs2 = textBox1.Text.IndexOf("mount(\"yaffs2\", \"MTD\", \"system\", \"/system\");");
                    textBox1.Text = textBox1.Text.Insert(indexyaffs2, "package_extract_dir(\"data\", \"/data\");\n");
                    textBox1.Text = textBox1.Text.Insert(indexyaffs2, "mount(\"yaffs2\", \"MTD\", \"userdata\", \"/data\");\n");

                    int indexyaffs2unmount;
                    indexyaffs2unmount = textBox1.Text.IndexOf("unmount(\"/system\");");
                    if (indexyaffs2unmount >= 0)
                        textBox1.Text = textBox1.Text.Insert(indexyaffs2unmount, "unmount(\"/data\");\n");
                }
                MessageBoxResult Result = MessageBox.Show("Update Script Fixed, Save and Exit?", "Droid Manager", MessageBoxButton.YesNo, MessageBoxImage.Question);
                switch (Result) {
                    case MessageBoxResult.Yes:
                        // Windows line endings are turned into "\n", and the file is written as
                        // UTF-8 without a byte-order mark.
                        System.IO.File.WriteAllText(path, textBox1.Text.Replace("\r\n", "\n"), new System.Text.UTF8Encoding(false));
                        this.Close();
                        break;
                }
            } else {
                MessageBox.Show("No Changes Needed For Update Script", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            }
            this.Close();
        }
    }
}
