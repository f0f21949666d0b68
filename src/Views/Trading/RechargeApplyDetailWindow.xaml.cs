/*
 * Runs RechargeApplyDetailViewModel's LoadedCommand when the window's Loaded event fires; the
 * direct cast requires that DataContext type.
 */
using System.Windows;
using PAY.Client.ViewModels.Trading;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// RechargeApplyDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RechargeApplyDetailWindow : Window
    {
        public RechargeApplyDetailWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((RechargeApplyDetailViewModel)DataContext).LoadedCommand.Execute();
        }
    }
}
