using System.Windows.Controls;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// RechargeApplyList.xaml 的交互逻辑
    /// </summary>
    public partial class RechargeApplyList : UserControl
    {
        public RechargeApplyList()
        {
            InitializeComponent();
        }
    }
}
