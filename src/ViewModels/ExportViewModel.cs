using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Export;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PAY.Client.Utils;

namespace PAY.Client.ViewModels
{
    /// <summary>
    /// 导出：显示要导出的列，把 DataSouce 按 Columns 导出为 Excel，文件名默认 Name
    /// </summary>
    public class ExportViewModel : NotificationObject
    {
        public DelegateCommand ExportCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// The names passed to RaisePropertyChanged must match the property names exactly,
        /// "DataSouce" spelling included, or bound views stop updating.
        /// </summary>
        private DataTable _dataSouce;

        public DataTable DataSouce
        {
            get { return _dataSouce; }
            set { _dataSouce = value; RaisePropertyChanged("DataSouce"); }
        }

        private List<ExcelGridTextColumn> _columns;

        public List<ExcelGridTextColumn> Columns
        {
            get { return _columns; }
            set { _columns = value; RaisePropertyChanged("Columns"); }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        public ExportViewModel()
        {
            this.ExportCommand = new DelegateCommand(this.Export);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }

        /// <summary>
        /// Any exception from ToExcel is shown in a message box and not rethrown, so the command
        /// never propagates an error to the view.
        /// </summary>
        public void Export()
        {
            try
            {
                ExportUtils.ToExcel(this.DataSouce, this.Columns, this.Name);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The window comes in as the command parameter; a null parameter throws
        /// NullReferenceException here.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
