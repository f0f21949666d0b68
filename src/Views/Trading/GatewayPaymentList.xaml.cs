/*
 * Forwards the pager's five routed events (first, previous, next and last page, and page-size
 * change) to the matching commands of the GatewayPaymentListViewModel. Each handler casts
 * DataContext directly, so the control's DataContext must be that view model.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Trading;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// GatewayPaymentList.xaml 的交互逻辑
    /// </summary>
    public partial class GatewayPaymentList : UserControl
    {
        public GatewayPaymentList()
        {
            InitializeComponent();
        }

        private void Pager_FirstPage(object sender, RoutedEventArgs e)
        {
            ((GatewayPaymentListViewModel)DataContext).FirstPageCommand.Execute();
        }

        private void Pager_PreviousPage(object sender, RoutedEventArgs e)
        {
            ((GatewayPaymentListViewModel)DataContext).PreviousPageCommand.Execute();
        }

        private void Pager_NextPage(object sender, RoutedEventArgs e)
        {
            ((GatewayPaymentListViewModel)DataContext).NextPageCommand.Execute();
        }

        private void Pager_LastPage(object sender, RoutedEventArgs e)
        {
            ((GatewayPaymentListViewModel)DataContext).LastPageCommand.Execute();
        }

        /// <summary>
        /// Passes no argument, so the view model must read the chosen page size itself.
        /// </summary>
        private void Pager_SelectPageSize(object sender, RoutedEventArgs e)
        {
            ((GatewayPaymentListViewModel)DataContext).SelectPageSizeCommand.Execute();
        }
    }
}
