using System.Collections.Generic;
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
        /// Lists the items SendManager.Sync can copy.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            listBox1.ItemsSource = new List<string> { "Apps", "Init.d Scripts", "Sd Card Contents", "Boot Animation" };
        }


    }
}
