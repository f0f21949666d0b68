using System.Windows.Controls;

namespace PAY.Client.Views.Sys
{
    /// <summary>
    /// OrganizationList.xaml 的交互逻辑
    /// </summary>
    public partial class OrganizationList : UserControl
    {
        public OrganizationList()
        {
            InitializeComponent();
        }
    }
}
