/*
 * Hands the search box text, as typed and possibly empty, to
 * OrganizationListViewModel.SearchAction whenever the search click event fires.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Sys;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// OrganizationList.xaml 的交互逻辑
    /// </summary>
    public partial class OrganizationList : UserControl
    {
        public OrganizationList()
        {
            InitializeComponent();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            ((OrganizationListViewModel)DataContext).SearchAction(txtSearch.Text);
        }
    }
}
