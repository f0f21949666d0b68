using System.Windows;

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
    }
}
