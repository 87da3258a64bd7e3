/*
 * A user control that shows a message and, when dismissed, records in the application settings
 * that initialization is done.
 */
using System.Windows;
using System.Windows.Controls;

namespace DroidManager.Custom_Controls
{
    /// <summary>
    /// Interaction logic for EditFilesControl.xaml
    /// </summary>
    public partial class EditFilesControl : UserControl
    {
        private string _Message;
        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = value;
                // Assigning a message also updates the visible text block and enables the dismiss
                // button.
                blkMessage.Text = value;
                this.btnDismiss.IsEnabled = true;
            }
        }

        public EditFilesControl()
        {
            InitializeComponent();
        }

        private void btnDismiss_Click(object sender, RoutedEventArgs e)
        {
            // Dismissing only persists the isInitDone flag; it does not hide the control or clear
            // the message.
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }
    }
}
