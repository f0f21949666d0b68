using System.Windows;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// UserManagementAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagementAddWindow : Window
    {
        public UserManagementAddWindow()
        {
            InitializeComponent();
        }
    }
}
