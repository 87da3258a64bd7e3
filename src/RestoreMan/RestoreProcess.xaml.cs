/*
 * WPF user control whose constructor loads the layout declared in its XAML markup.
 */
using System.Windows.Controls;

namespace DroidManager.RestoreMan
{
    /// <summary>
    /// Interaktionslogik für RestoreProcess.xaml
    /// </summary>
    public partial class RestoreProcess : UserControl
    {
        public RestoreProcess()
        {
            // Builds the XAML-declared child elements, which must exist before they are used.
            InitializeComponent();
        }


    }
}
