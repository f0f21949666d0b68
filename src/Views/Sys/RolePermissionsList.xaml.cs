/*
 * Hands the search box text, as typed and possibly empty, to
 * RolePermissionsListViewModel.SearchAction whenever the search click event fires.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Sys;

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

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            ((RolePermissionsListViewModel)DataContext).SearchAction(txtSearch.Text);
        }
    }
}
