using System.Windows;
using System.Windows.Controls;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for CustomMessage.xaml
    /// </summary>
    public partial class CustomMessage : Window
    {
        public CustomMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SAVE THE CUSTOM MESSAGE IN AppSettings.Default
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // SAVE THE MESSAGE
            AppSettings.Default.CustomMessage = textBox1.Text;
            // SET THE FLAG AS TRUE
            AppSettings.Default.isCustomMessageSet = true;
            // Save writes both the message and the flag to disk; without it they last only until
            // the program exits.
            AppSettings.Default.Save();
            // CLOSE THE WINDOW
            this.Close();
        }
    }
}
