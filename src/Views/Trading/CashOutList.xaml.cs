using System.Windows.Controls;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// CashOutList.xaml 的交互逻辑
    /// </summary>
    public partial class CashOutList : UserControl
    {
        public CashOutList()
        {
            InitializeComponent();
        }
    }
}
