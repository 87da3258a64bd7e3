/*
 * Window for a screenshot whose file path comes from the constructor; its menu item opens the
 * folder that holds that file through the system shell.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for ShowScreenshot.xaml
    /// </summary>
    public partial class ShowScreenshot : Window
    {
        private string Dir;
        public ShowScreenshot(string Path)
        {
            this.InitializeComponent();
            Dir = Path;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            FileInfo fInfo = new FileInfo(Dir);
            System.Diagnostics.Process.Start(fInfo.DirectoryName);
        }


    }
}
