using System.Collections.Generic;
using System.Data;
using Export;
using Microsoft.Practices.Prism.ViewModel;

namespace PAY.Client.ViewModels
{
    public class ExportViewModel : NotificationObject
    {
        public DataTable DataSouce { get; set; }
        public List<ExcelGridTextColumn> Columns { get; set; }
        public string Name { get; set; }
    }
}
