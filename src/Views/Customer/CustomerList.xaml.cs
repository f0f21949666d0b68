/*
 * Forwards the pager's five routed events (first, previous, next and last page, and page-size
 * change) to the matching commands of the CustomerListViewModel. Each handler casts DataContext
 * directly, so the control's DataContext must be that view model.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Customer;

namespace PAY.Client.Views.Customer
{
    /// <summary>
    /// CustomerList.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerList : UserControl
    {
        public CustomerList()
        {
            InitializeComponent();
        }

        private void Pager_FirstPage(object sender, RoutedEventArgs e)
        {
            ((CustomerListViewModel)DataContext).FirstPageCommand.Execute();
        }

        private void Pager_PreviousPage(object sender, RoutedEventArgs e)
        {
            ((CustomerListViewModel)DataContext).PreviousPageCommand.Execute();
        }

        private void Pager_NextPage(object sender, RoutedEventArgs e)
        {
            ((CustomerListViewModel)DataContext).NextPageCommand.Execute();
        }

        private void Pager_LastPage(object sender, RoutedEventArgs e)
        {
            ((CustomerListViewModel)DataContext).LastPageCommand.Execute();
        }

        /// <summary>
        /// Passes no argument, so the view model must read the chosen page size itself.
        /// </summary>
        private void Pager_SelectPageSize(object sender, RoutedEventArgs e)
        {
            ((CustomerListViewModel)DataContext).SelectPageSizeCommand.Execute();
        }
    }
}
