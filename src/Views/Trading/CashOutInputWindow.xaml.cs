using System.Windows;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// CashOutInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CashOutInputWindow : Window
    {
        public CashOutInputWindow()
        {
            InitializeComponent();
        }
    }
}
