/*
 * Runs CashOutInputViewModel's QueryCommand on Loaded, which loads the record and sets the save
 * button's visibility.
 */
using System.Windows;
using PAY.Client.ViewModels.Trading;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// CashOutInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CashOutInputWindow : Window
    {
        public CashOutInputWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((CashOutInputViewModel)DataContext).QueryCommand.Execute();
        }
    }
}
