using System.Windows;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// RolePermissionsAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RolePermissionsAddWindow : Window
    {
        public RolePermissionsAddWindow()
        {
            InitializeComponent();
        }
    }
}
