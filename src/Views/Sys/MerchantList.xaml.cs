using System.Windows.Controls;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// MerchantList.xaml 的交互逻辑
    /// </summary>
    public partial class MerchantList : UserControl
    {
        public MerchantList()
        {
            InitializeComponent();
        }
    }
}
