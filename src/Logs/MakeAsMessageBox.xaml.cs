/*
 * Shows the message passed to the constructor and lets the user continue or abort. Either button
 * stores the choice in ContinueMake, sets isInitDone and saves the settings.
 */
using DroidManager.Core.Classes;
using System.Windows;
using System.Windows.Controls;

namespace DroidManager.Logs
{
    /// <summary>
    /// Interaction logic for MakeAsMessageBox.xaml
    /// </summary>
    public partial class MakeAsMessageBox : UserControl
    {
        private string Message;
        public MakeAsMessageBox(string msg)
        {
            InitializeComponent();
            Message = msg;
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            blkMessage.Text = Message;
        }

        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            // Both handlers write ContinueMake before isInitDone and call Save once, so the choice
            // and the completion flag are persisted together.
            AppSettings.Default.ContinueMake = false;
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.ContinueMake = true;
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }
    }
}
