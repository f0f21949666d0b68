/*
 * Hands the search box text, as typed and possibly empty, to MerchantListViewModel.SearchAction
 * when the search click event fires.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Sys;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// MerchantList.xaml 的交互逻辑
    /// </summary>
    public partial class MerchantList : UserControl
    {
        public MerchantList()
        {
            InitializeComponent();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            ((MerchantListViewModel)DataContext).SearchAction(txtSearch.Text);
        }
    }
}
