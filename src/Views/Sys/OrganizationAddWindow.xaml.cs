/*
 * Runs OrganizationAddViewModel's QueryCommand on Loaded; the direct cast requires the DataContext
 * to be that view model.
 */
using System.Windows;
using PAY.Client.ViewModels.Sys;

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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((OrganizationAddViewModel)DataContext).QueryCommand.Execute();
        }
    }
}
