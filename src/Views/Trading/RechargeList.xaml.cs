using System.Windows.Controls;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// RechargeList.xaml 的交互逻辑
    /// </summary>
    public partial class RechargeList : UserControl
    {
        public RechargeList()
        {
            InitializeComponent();
        }
    }
}
