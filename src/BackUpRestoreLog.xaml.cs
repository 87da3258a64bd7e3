/*
 * Code-behind for a user control that only initializes its XAML. Its Loaded handler is wired but
 * empty, so the control keeps no state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Net.Sockets;
using Ionic.Zip;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for BackUpRestoreLog.xaml
    /// </summary>
    public partial class BackUpRestoreLog : UserControl
    {
        public BackUpRestoreLog()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
