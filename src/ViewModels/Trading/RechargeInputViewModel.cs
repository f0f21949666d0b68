using Microsoft.Practices.Prism.ViewModel;

namespace PAY.Client.ViewModels.Trading
{
    public class RechargeInputViewModel : NotificationObject
    {
        public int? Id { get; set; }
    }
}
