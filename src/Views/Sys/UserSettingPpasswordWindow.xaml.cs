/*
 * Runs the view model's query when the window loads and pushes each PasswordBox change into the
 * view model's PassWord property.
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Sys;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// UserSettingPpasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserSettingPpasswordWindow : Window
    {
        public UserSettingPpasswordWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((UserSettingPpasswordViewModel)DataContext).QueryCommand.Execute();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so every change, including clearing it to an empty
        /// string, is copied here.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((UserSettingPpasswordViewModel)DataContext).PassWord = ((PasswordBox)sender).Password;
        }
    }
}
