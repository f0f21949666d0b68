using System.Windows;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// MerchantAppAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MerchantAppAddWindow : Window
    {
        public MerchantAppAddWindow()
        {
            InitializeComponent();
        }
    }
}
