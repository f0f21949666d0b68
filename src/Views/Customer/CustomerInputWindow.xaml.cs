/*
 * Runs the view model's query when the window loads and copies each PasswordBox change into Data
 * under "PASSWORD".
 */
using System.Windows;
using System.Windows.Controls;
using PAY.Client.ViewModels.Customer;

namespace PAY.Client.Views.Customer
{
    /// <summary>
    /// CustomerInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerInputWindow : Window
    {
        public CustomerInputWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((CustomerInputViewModel)DataContext).QueryCommand.Execute();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable, so every change, including clearing it to an empty
        /// string, is written here.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((CustomerInputViewModel)DataContext).Data["PASSWORD"] = ((PasswordBox)sender).Password;
        }
    }
}
