/*
 * Forwards the window's load, image drag-enter and two selection-change events to commands on its
 * DataContext. Each handler casts DataContext to AddRechargeInputViewModel, so that view model
 * must be set before any of these events fires.
 */
using PAY.Client.Utils;
using System.Windows;
using System.Windows.Controls;

namespace PAY.Client.ViewModels.Trading
{
    /// <summary>
    /// AddRechargeInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddRechargeInputWindow : Window
    {
        /// <summary>
        /// This code-behind only hands the window's events on to the view model's commands.
        /// </summary>
        public AddRechargeInputWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((AddRechargeInputViewModel)DataContext).LoadedCommand.Execute();
        }

        /// <summary>
        /// The drag-enter command is the only one that gets arguments: the sender and the drag
        /// event args are wrapped together so the command can read the dragged data and set drag
        /// effects.
        /// </summary>
        private void Image1_DragEnter(object sender, DragEventArgs e)
        {
            ((AddRechargeInputViewModel)DataContext).ImageDragEnterCommand.Execute(new PAY.Client.Ext.ExCommandParameter { Sender = sender, EventArgs = e });
        }

        /// <summary>
        /// The currency and bank-name handlers pass no parameters, so the command learns nothing
        /// about the changed item from here.
        /// </summary>
        private void Currency_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((AddRechargeInputViewModel)DataContext).CurrencyClickCommand.Execute();
        }

        private void BankName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((AddRechargeInputViewModel)DataContext).BankNameClickCommand.Execute();
        }
    }
}
