/*
 * A name-entry window: OK copies the text box into the Addressing object it was given or, when it
 * has none, into the saved ItemTitle setting, then closes the window.
 */
using System.Windows;

namespace DroidManager
{
    /// <summary>
    /// Interaction logic for ItemManager.xaml
    /// </summary>
    public partial class ItemManager : Window
    {
        public ItemManager(int flag, string title)
        {
            this.InitializeComponent();
            Flag = flag;
            this.Title = title;
        }

        /// <summary>
        /// The device manager's name dialog for a new file or folder: the name goes to
        /// NewFolderTitle, which stays "" when the window is closed without OK.
        /// </summary>
        public ItemManager(Addressing addressing) : this(0, "New File / Folder")
        {
            Address = addressing;
            Address.NewFolderTitle = "";
        }

        int Flag;
        Addressing Address;
        /// <summary>
        /// Address is null only when the (flag, title) constructor was used, so that path persists
        /// the text through AppSettings.Save instead.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (Address != null)
            {
                Address.NewFolderTitle = this.textBox1.Text;
            }
            else
            {
                AppSettings.Default.ItemTitle = this.textBox1.Text;
                AppSettings.Default.Save();
            }
            this.Close();
        }
     }
}
