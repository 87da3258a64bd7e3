/*
 * Panel showing a message and a list of strings, both given to the constructor and set into the
 * controls on load. The Done button's caption is taken from GlobalVariables' UI strings, and
 * pressing it records isInitDone as true in the saved app settings.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DroidManager.Core.Classes.Base;

namespace DroidManager.Templates
{
    /// <summary>
    /// Interaction logic for ShowLists.xaml
    /// </summary>
    public partial class ShowLists : UserControl
    {
        private string CustomMessage;
        private List<string> ItemsToShow;
        public ShowLists(string Message, List<string> Items)
        {
            InitializeComponent();
            this.CustomMessage = Message;
            this.ItemsToShow = Items;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.isInitDone = true;
            // Save persists the flag, so it holds across later runs.
            AppSettings.Default.Save();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            blkMessage.Text = this.CustomMessage;
            lstBoxItems.ItemsSource = this.ItemsToShow;
            btnDone.Content = GlobalVariables.GetUIString("Header_Done");
        }


    }
}
