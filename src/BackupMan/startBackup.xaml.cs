using System.Windows;
using System.Windows.Controls;

namespace DroidManager.BackupMan
{
    /// <summary>
    /// Interaction logic for startBackup.xaml
    /// </summary>
    public partial class startBackup : UserControl
    {
        /// <summary>
        /// Progress page that only shows fixed text.
        /// </summary>
        public startBackup()
        {
            InitializeComponent();
        }
    }
}
