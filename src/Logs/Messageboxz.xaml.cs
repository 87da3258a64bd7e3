/*
 * Displays a title string in blkStatus once loaded, and its single button records completion by
 * setting isInitDone and saving the settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DroidManager.Logs
{
    /// <summary>
    /// Interaction logic for Messageboxz.xaml
    /// </summary>
    public partial class Messageboxz : UserControl
    {
        /// <summary>
        /// Text given to the constructor, shown in blkStatus when the control loads.
        /// </summary>
        string Titl;

        public Messageboxz(String ItemTitle)
        {
            InitializeComponent();
            Titl = ItemTitle;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            AppSettings.Default.Save();
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            blkStatus.Text = Titl;
        }

    }
}
