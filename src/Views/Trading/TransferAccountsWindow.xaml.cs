/*
 * Code-behind for the transfer window; it only builds the content defined in XAML and handles no
 * events.
 */
using System.Windows;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// TransferAccountsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TransferAccountsWindow : Window
    {
        public TransferAccountsWindow()
        {
            InitializeComponent();
        }
    }
}
