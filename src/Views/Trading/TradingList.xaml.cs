using System.Windows.Controls;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// TradingList.xaml 的交互逻辑
    /// </summary>
    public partial class TradingList : UserControl
    {
        public TradingList()
        {
            InitializeComponent();
        }
    }
}
