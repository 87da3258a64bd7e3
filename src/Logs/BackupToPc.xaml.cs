/*
 * A user control that keeps an AdbManager and a target folder path given to its constructor. Its
 * button marks the step finished by setting isInitDone and saving the settings, and its Loaded
 * handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace DroidManager.Logs
{
    /// <summary>
    /// Interaction logic for BackupToPc.xaml
    /// </summary>
    public partial class BackupToPc : UserControl
    {
        AdbManager adb;
        string Dir;

        public BackupToPc(AdbManager adbMan, string FinalDir)
        {
            InitializeComponent();
            adb = adbMan;
            Dir = FinalDir;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {

        }
    }
}
