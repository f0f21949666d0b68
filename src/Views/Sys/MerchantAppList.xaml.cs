using System.Windows.Controls;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// MerchantAppList.xaml 的交互逻辑
    /// </summary>
    public partial class MerchantAppList : UserControl
    {
        public MerchantAppList()
        {
            InitializeComponent();
        }
    }
}
