using System.Windows;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// RechargeInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RechargeInputWindow : Window
    {
        public RechargeInputWindow()
        {
            InitializeComponent();
        }
    }
}
