/*
 * Runs MerchantAppAddViewModel's QueryCommand on Loaded; the direct cast requires the DataContext
 * to be that view model.
 */
using System.Windows;
using PAY.Client.ViewModels.Sys;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// MerchantAppAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MerchantAppAddWindow : Window
    {
        public MerchantAppAddWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((MerchantAppAddViewModel)DataContext).QueryCommand.Execute();
        }
    }
}
