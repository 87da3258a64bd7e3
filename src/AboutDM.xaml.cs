/*
 * Shows the about window, filling its version line from GlobalVariables.AssemblyVersion as the
 * window is built, and closes the window when its button is clicked.
 */
using System.Windows;
using DroidManager.Core.Classes.Base;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for AboutDM.xaml
    /// </summary>
    public partial class AboutDM : Window
    {
        public AboutDM()
        {
            InitializeComponent();
            blkVersion.Text = "Version " + GlobalVariables.AssemblyVersion;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
