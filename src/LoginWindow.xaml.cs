using System;
using System.Windows;
using PAY.Client.Data;
using PAY.Client.Utils;

namespace PAY.Client
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Account.Text) || string.IsNullOrEmpty(Password.Password))
            {
                MessageBox.Show(Utils.Language.Get("PleaseCompleteInformation"));
                return;
            }
            try
            {
                var result = LoginUtils.Login(Account.Text.Trim(), Password.Password);
                if (result.Status != "success")
                {
                    MessageBox.Show(result.Message);
                    return;
                }
                DataCache.Load();
                new MainWindow().Show();
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
