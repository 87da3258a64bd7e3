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

        int Flag;
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.ItemTitle = this.textBox1.Text;
            AppSettings.Default.Save();
            this.Close();
        }
     }
}
