/*
 * Runs the view model's query when the window loads and copies each PasswordBox change into the
 * view model's Data under "PASSWORD".
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Sys;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// UserManagementAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagementAddWindow : Window
    {
        public UserManagementAddWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((UserManagementAddViewModel)DataContext).QueryCommand.Execute();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so each change, including an empty string, is
        /// written here.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((UserManagementAddViewModel)DataContext).Data["PASSWORD"] = ((PasswordBox)sender).Password;
        }
    }
}
