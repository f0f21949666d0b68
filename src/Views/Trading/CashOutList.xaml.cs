/*
 * Forwards the pager's five routed events (first, previous, next and last page, and page-size
 * change) to the matching commands of the CashOutListViewModel. Each handler casts DataContext
 * directly, so it must be that view model.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Trading;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// CashOutList.xaml 的交互逻辑
    /// </summary>
    public partial class CashOutList : UserControl
    {
        public CashOutList()
        {
            InitializeComponent();
        }

        private void Pager_FirstPage(object sender, RoutedEventArgs e)
        {
            ((CashOutListViewModel)DataContext).FirstPageCommand.Execute();
        }

        private void Pager_PreviousPage(object sender, RoutedEventArgs e)
        {
            ((CashOutListViewModel)DataContext).PreviousPageCommand.Execute();
        }

        private void Pager_NextPage(object sender, RoutedEventArgs e)
        {
            ((CashOutListViewModel)DataContext).NextPageCommand.Execute();
        }

        private void Pager_LastPage(object sender, RoutedEventArgs e)
        {
            ((CashOutListViewModel)DataContext).LastPageCommand.Execute();
        }

        /// <summary>
        /// Passes no argument, so the view model must read the chosen page size itself.
        /// </summary>
        private void Pager_SelectPageSize(object sender, RoutedEventArgs e)
        {
            ((CashOutListViewModel)DataContext).SelectPageSizeCommand.Execute();
        }
    }
}
