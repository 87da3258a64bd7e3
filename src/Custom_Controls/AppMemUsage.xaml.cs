/*
 * Shows a memory usage text for one package, putting the text and the window title, built from the
 * constructor's arguments, in place once the window has loaded.
 */
namespace DroidManager.Custom_Controls
{
    /// <summary>
    /// Interaction logic for AppMemUsage.xaml
    /// </summary>
    public partial class AppMemUsage
    {
        string packagename;
        string usageInfo;
        public AppMemUsage(string packageName, string Info)
        {
            InitializeComponent();
            packagename = packageName;
            usageInfo = Info;
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            blkInfo.Text = usageInfo;
            Title = "Package: " + packagename + " Memory Usage Info";
        }
    }
}
