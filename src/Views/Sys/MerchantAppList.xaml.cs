/*
 * Hands the search box text, as typed and possibly empty, to MerchantAppListViewModel.SearchAction
 * when the search click event fires.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Sys;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// MerchantAppList.xaml 的交互逻辑
    /// </summary>
    public partial class MerchantAppList : UserControl
    {
        public MerchantAppList()
        {
            InitializeComponent();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            ((MerchantAppListViewModel)DataContext).SearchAction(txtSearch.Text);
        }
    }
}
