/*
 * Forwards the pager's five routed events (first, previous, next and last page, and page-size
 * change) to the matching commands of the TradingListViewModel. Each handler casts DataContext
 * directly, so it must be that view model.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Trading;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// TradingList.xaml 的交互逻辑
    /// </summary>
    public partial class TradingList : UserControl
    {
        public TradingList()
        {
            InitializeComponent();
        }

        private void Pager_FirstPage(object sender, RoutedEventArgs e)
        {
            ((TradingListViewModel)DataContext).FirstPageCommand.Execute();
        }

        private void Pager_PreviousPage(object sender, RoutedEventArgs e)
        {
            ((TradingListViewModel)DataContext).PreviousPageCommand.Execute();
        }

        private void Pager_NextPage(object sender, RoutedEventArgs e)
        {
            ((TradingListViewModel)DataContext).NextPageCommand.Execute();
        }

        private void Pager_LastPage(object sender, RoutedEventArgs e)
        {
            ((TradingListViewModel)DataContext).LastPageCommand.Execute();
        }

        /// <summary>
        /// Passes no argument, so the view model must read the chosen page size itself.
        /// </summary>
        private void Pager_SelectPageSize(object sender, RoutedEventArgs e)
        {
            ((TradingListViewModel)DataContext).SelectPageSizeCommand.Execute();
        }
    }
}
