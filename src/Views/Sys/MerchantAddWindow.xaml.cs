using System.Windows;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// MerchantAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MerchantAddWindow : Window
    {
        public MerchantAddWindow()
        {
            InitializeComponent();
        }
    }
}
