using System;
using System.Windows;
using System.Windows.Controls;

namespace PAY.Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：菜单项的 Tag 是它打开的列表界面的类型
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as MenuItem;
            if (item != null && item.Tag is Type)
            {
                Screen.Content = Activator.CreateInstance((Type)item.Tag);
            }
        }
    }
}
