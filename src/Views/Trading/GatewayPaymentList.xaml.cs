using System.Windows.Controls;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// GatewayPaymentList.xaml 的交互逻辑
    /// </summary>
    public partial class GatewayPaymentList : UserControl
    {
        public GatewayPaymentList()
        {
            InitializeComponent();
        }
    }
}
