/*
 * An issue-report window whose copy button works in two steps: the first click puts a support
 * address on the clipboard and relabels the button, and the next click closes the window.
 */
using System.Windows;
using DroidManager.Core.Classes.Base;

namespace DroidManager.Custom_Controls
{
    /// <summary>
    /// Interaction logic for Report_Issue.xaml
    /// </summary>
    public partial class Report_Issue : Window
    {
        /// <summary>
        /// Holds 0 before the address is copied and 1 afterwards; it is never reset, so every later
        /// click closes the window.
        /// </summary>
        private int flag = 0;
        public Report_Issue()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            switch(flag)
            {
                case 0:
                    System.Windows.Clipboard.SetText("tickets@support.example");
                    btnCopy.Content = GlobalVariables.GetUIString("Content_EmailCopied");
                    flag += 1;
                    break;
                case 1:
                    this.Close();
                    break;
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // If the browser fails to launch, the error is ignored and the window stays open
                // with no message.
                System.Diagnostics.Process.Start("https://support.example/");
            }
            catch (System.Exception)
            {
                // no need to capture the exception. :)
            }
        }
    }
}
