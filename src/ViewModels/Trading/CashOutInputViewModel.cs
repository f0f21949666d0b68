using Microsoft.Practices.Prism.ViewModel;

namespace PAY.Client.ViewModels.Trading
{
    public class CashOutInputViewModel : NotificationObject
    {
        public long? Id { get; set; }
    }
}
