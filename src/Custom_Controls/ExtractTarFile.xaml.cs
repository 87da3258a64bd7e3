/*
 * A dialog that records where extracted content should go and whether to remember that choice,
 * saves both to the application settings, and closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace DroidManager.Custom_Controls
{
    /// <summary>
    /// Interaction logic for ExtractTarFile.xaml
    /// </summary>
    public partial class ExtractTarFile : Window
    {
        public ExtractTarFile()
        {
            InitializeComponent();
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing it to true treats an unset (null) state
            // as unchecked.
            if (chkRemember.IsChecked == true)
            {
                AppSettings.Default.RememberExtractionChoise = true;
            }
            else
            {
                AppSettings.Default.RememberExtractionChoise = false;
            }

            // For PC only
            if (radioPCOnly.IsChecked == true)
                AppSettings.Default.ExtractionChoise = 0;

            // For Device only
            else if (radioDeviceOnly.IsChecked == true)
                AppSettings.Default.ExtractionChoise = 1;

            // For Both
            else
                AppSettings.Default.ExtractionChoise = 2;

            // If neither radio button is checked, the choice falls through to 2 (both); the
            // settings are marked initialized and saved before closing.
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();

            Close();
        }
    }
}
