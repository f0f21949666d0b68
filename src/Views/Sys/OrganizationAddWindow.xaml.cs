using System.Windows;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// OrganizationAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OrganizationAddWindow : Window
    {
        public OrganizationAddWindow()
        {
            InitializeComponent();
        }
    }
}
