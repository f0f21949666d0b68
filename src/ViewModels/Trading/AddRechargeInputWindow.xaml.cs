using PAY.Client.Utils;
using System.Windows;
using System.Windows.Controls;

namespace PAY.Client.ViewModels.Trading
{
    /// <summary>
    /// AddRechargeInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddRechargeInputWindow : Window
    {
        /// <summary>
        /// This code-behind only loads the XAML and holds no logic.
        /// </summary>
        public AddRechargeInputWindow()
        {
            InitializeComponent();
        }
    }
}
