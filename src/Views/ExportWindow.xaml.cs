/*
 * Code-behind for the export window; it only builds the content defined in XAML.
 */
using System.Windows;

namespace PAY.Client.Views
{
    /// <summary>
    /// ExportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExportWindow : Window
    {
        public ExportWindow()
        {
            InitializeComponent();
        }
    }
}
