/*
 * Runs MerchantAddViewModel's QueryCommand when the Loaded event fires, so the DataContext must
 * already be that view model.
 */
using System.Windows;
using PAY.Client.ViewModels.Sys;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// MerchantAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MerchantAddWindow : Window
    {
        public MerchantAddWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((MerchantAddViewModel)DataContext).QueryCommand.Execute();
        }
    }
}
