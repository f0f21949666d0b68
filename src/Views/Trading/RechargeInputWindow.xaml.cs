/*
 * Runs RechargeInputViewModel's QueryCommand on Loaded, which loads the receipt and sets the save
 * button's visibility.
 */
using System.Windows;
using PAY.Client.ViewModels.Trading;

namespace PAY.Client.Views.Trading
{
    /// <summary>
    /// RechargeInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RechargeInputWindow : Window
    {
        public RechargeInputWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((RechargeInputViewModel)DataContext).QueryCommand.Execute();
        }
    }
}
