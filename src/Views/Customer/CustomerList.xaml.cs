using System.Windows.Controls;

namespace PAY.Client.Views.Customer
{
    /// <summary>
    /// CustomerList.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerList : UserControl
    {
        public CustomerList()
        {
            InitializeComponent();
        }
    }
}
