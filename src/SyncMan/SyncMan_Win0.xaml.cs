/*
 * WPF user control that, once loaded, fills its text box with a fixed description of what can be
 * synced between a connected device and the PC.
 */
using System.Windows;
using System.Windows.Controls;


namespace DroidManager.SyncMan
{
    /// <summary>
    /// Interaction logic for Win0.xaml
    /// </summary>
    public partial class Win0 : UserControl
    {
        public Win0()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Assigning Text replaces any earlier content, so repeated Loaded events show the same
            // message instead of appending to it.
            textBox1.Text = "This tool allows users to Sync the following between connected device to Pc:\n---" +
                "-------------------------------------------------------------------------\n" +
                "-- Exchange Apps (Google Play Apps Only) with / without user data\n" +
                "-- Exchange Init.d Scripts\n-- Exchange Sd Card contents\n" +
                "-- Exchange Boot Animation [Please make sure Boot Animation is transferred between devices of the same brand]";
        }
    }
}
