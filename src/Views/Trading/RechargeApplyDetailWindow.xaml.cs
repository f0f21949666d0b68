using System.Windows;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// RechargeApplyDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RechargeApplyDetailWindow : Window
    {
        public RechargeApplyDetailWindow()
        {
            InitializeComponent();
        }
    }
}
