using System.Windows;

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
    }
}
