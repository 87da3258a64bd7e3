/*
 * Message panel whose text, given to the constructor, is copied into blkMessage when the control
 * loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace DroidManager.Templates
{
    /// <summary>
    /// Interaction logic for MessageBoxCustTemplate.xaml
    /// </summary>
    public partial class MessageBoxCustTemplate : UserControl
    {
        private string CustomMessage;
        public MessageBoxCustTemplate(string Message)
        {
            InitializeComponent();
            this.CustomMessage = Message;
        }

        /// <summary>
        /// Runs on every Loaded event, so adding the control again rewrites the text.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            blkMessage.Text = this.CustomMessage;
        }


    }
}
