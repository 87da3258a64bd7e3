/*
 * Runs a screen-recording panel. The record button checks that the duration and output-name fields
 * are filled in, locks both buttons and shows a status message. It then runs the recording on a
 * thread-pool thread and re-enables the buttons on the UI thread when the call returns. The other
 * button only invokes the hide delegate supplied by the host.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DroidManager.Core.Classes.Base;

namespace DroidManager.Custom_Controls
{
    /// <summary>
    /// Interaction logic for ScreenRecorder.xaml
    /// </summary>
    public partial class ScreenRecorder : UserControl
    {
        /// <summary>
        /// Must be assigned by the host before recording starts, because it is used from the worker
        /// thread.
        /// </summary>
        public AdbManager adb;

        public GlobalVariables.HideAnimation hide;

        public ScreenRecorder()
        {
            InitializeComponent();
        }

        private void btnRecord_Click(object sender, RoutedEventArgs e)
        {
            if (this.txtDuration.Text.Trim().Length == 0 || this.txtOutputName.Text.Trim().Length == 0) {
                MessageBox.Show("All fields are required", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            this.btnCancel.IsEnabled = false;
            this.btnRecord.IsEnabled = false;
            this.blkStatus.Text = "Recording Started";
            this.btnCancel.Content = "Cancel";
            base.BeginStoryboard((Storyboard)base.Resources["ShowMessage"]);

            // Inputs are read here on the UI thread because the worker thread cannot touch WPF
            // controls.
            string duration = this.txtDuration.Text;
            string outputname = this.txtOutputName.Text;
            bool Rotate = this.chkRotate.IsChecked.Value;
            ComboBoxItem cmbitem = (ComboBoxItem)this.combBitrate.SelectedItem;
            // Keeps only the text before the first space of the selected item, so "4 Mbps" yields
            // "4".
            string bitRate = cmbitem.Content.ToString().Substring(0,cmbitem.Content.ToString().IndexOf(" "));
            System.Threading.ThreadPool.QueueUserWorkItem((obj) => {
                adb.RecordScreenAsync("", duration, Rotate, outputname, bitRate);
                // Control updates are marshalled back through the Dispatcher because this code
                // runs on a pool thread.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    this.btnCancel.IsEnabled = true;
                    this.btnRecord.IsEnabled = true;
                    this.blkStatus.Text = "Finished";
                    this.btnCancel.Content = "Done";
                }));
            });
            
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hiding is delegated to the host; this control does not remove itself.
            hide();
        }
    }
}
