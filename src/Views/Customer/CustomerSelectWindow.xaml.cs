/*
 * Selection dialog that runs the view model's LoadedCommand on load and exposes the chosen
 * customer as public properties for the caller to read. Single-value properties hold one pick, and
 * the lists hold several.
 */
using System.Collections.Generic;
using System.Windows;
using PAY.Client.ViewModels.Customer;

namespace PAY.Client.Views.Customer
{
    /// <summary>
    /// CustomerSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerSelectWindow : Window
    {
        public CustomerSelectWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((CustmerSelectViewModel)DataContext).LoadedCommand.Execute();
        }

        // 选择结果（确定后由 CustmerSelectViewModel.OK 填写）
        public int? ClientId { get; set; }
        public string ClientName { get; set; }
        public string ClientAccount { get; set; }
        public string AccountType { get; set; }
        /// <summary>
        /// List counterparts of the four single-value properties above, for multiple selection.
        /// </summary>
        public List<int?> MultipleClientId { get; set; }
        public List<string> MultipleClientName { get; set; }
        public List<string> MultipleClientAccount { get; set; }
        public List<string> MultipleAccountType { get; set; }
    }
}
