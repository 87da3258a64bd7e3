using System.Windows.Controls;
using System.Windows;
using DroidManager.Core.Classes.Base;

namespace DroidManager.SyncMan
{
    /// <summary>
    /// Interaction logic for Win2.xaml
    /// </summary>
    public partial class Win2 : UserControl
    {
        AdbManager adb;
        public Win2(AdbManager adbMan)
        {
            InitializeComponent();
            adb = adbMan;
        }

        /// <summary>
        /// Left empty; nothing is set up on load.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }


    }
}
