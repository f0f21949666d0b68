using System.Windows.Controls;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// UserManagementList.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagementList : UserControl
    {
        public UserManagementList()
        {
            InitializeComponent();
        }
    }
}
