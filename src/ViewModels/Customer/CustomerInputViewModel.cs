using Microsoft.Practices.Prism.ViewModel;

namespace PAY.Client.ViewModels.Customer
{
    public class CustomerInputViewModel : NotificationObject
    {
        public int? Id { get; set; }
        public int? AuthId { get; set; }
    }
}
