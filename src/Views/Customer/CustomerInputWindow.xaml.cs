using System.Windows;

namespace PAY.Client.Views.Customer
{
    /// <summary>
    /// CustomerInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerInputWindow : Window
    {
        public CustomerInputWindow()
        {
            InitializeComponent();
        }
    }
}
