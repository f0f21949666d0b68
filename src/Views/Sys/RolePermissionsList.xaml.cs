using System.Windows.Controls;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// RolePermissionsList.xaml 的交互逻辑
    /// </summary>
    public partial class RolePermissionsList : UserControl
    {
        public RolePermissionsList()
        {
            InitializeComponent();
        }
    }
}
