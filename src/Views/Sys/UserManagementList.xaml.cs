/*
 * Hands the search box text, as typed and possibly empty, to
 * UserManagementListViewModel.SearchAction whenever the search click event fires.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Sys;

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

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            ((UserManagementListViewModel)DataContext).SearchAction(txtSearch.Text);
        }
    }
}
