/*
 * Builds the window's components on construction and, once it has loaded, fills the title and
 * output directory boxes from saved application settings.
 */
#region

using System.Windows;
using System.Windows.Forms;
using Ionic.Zip;
using Form = System.Windows.Forms.Form;
using MessageBox = System.Windows.MessageBox;

#endregion

namespace DroidManager
{
    /// <summary>
    ///   Interaction logic for PublishWizard.xaml
    /// </summary>
    public partial class PublishWizard
    {
        public PublishWizard()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtTitle.Text = AppSettings.Default.ProjectTitle;
            // The output directory starts from the stored pull directory setting.
            txtOutputDir.Text = AppSettings.Default.PullDirectory;
        }
    }
}
