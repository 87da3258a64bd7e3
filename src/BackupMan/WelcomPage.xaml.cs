/*
 * The welcome page for the backup manager fills textBox1 with a fixed description of what gets
 * backed up.
 */
using System.Windows;
using System.Windows.Controls;

namespace DroidManager.BackupMan
{
    /// <summary>
    /// Interaction logic for WelcomPage.xaml
    /// </summary>
    public partial class WelcomPage : UserControl
    {
        public WelcomPage()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This is set on each Loaded and replaces any text the XAML gave. The lines are joined
            // with \n breaks and dashed separators.
            textBox1.Text =
               @"Back up manager takes care of tweaks made for the rom after rooting." +"\n" +
               @"-----------------------------------------------------" + "\n" +
              "This tool is responsible of backing up the following:" + "\n" +
              @"-----------------------------------------------------" + "\n" +
                  "1. Init.d Scripts" + "\n" +
                  "2. Boot Animation" + "\n" +
                  "3. New Values added to build.prop" + "\n\n" +
               @"-----------------------------------------------------";
        }
    }
}
