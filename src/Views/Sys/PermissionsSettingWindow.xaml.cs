/*
 * Runs SettingPermissionsViewModel's QueryCommand on Loaded; the direct cast requires the
 * DataContext to be that view model.
 */
using System.Windows;
using PAY.Client.ViewModels.Sys;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// PermissionsSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PermissionsSettingWindow : Window
    {
        public PermissionsSettingWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((SettingPermissionsViewModel)DataContext).QueryCommand.Execute();
        }
    }
}
