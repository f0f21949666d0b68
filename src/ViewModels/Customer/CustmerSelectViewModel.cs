/*
 * Backs a customer picker window: it loads customers from DynamicDataProvider on a background
 * worker, filters them by KeyWords and publishes them as a DataTable in Data. LoadedCommand and
 * FilterCommand both run the same load. _loadWorker marks the newest run, so an older, slower run
 * never replaces Data or clears IsLoading. OK reads the IsSelected and IsVisible flags of Data's
 * rows into the window's single and Multiple* properties and sets DialogResult, while Cancel only
 * closes the window.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PAY.Client.Data;
using PAY.Client.Models;
using PAY.Client.Utils;
using PAY.Client.Views.Customer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;

namespace PAY.Client.ViewModels.Customer
{
    public class CustmerSelectViewModel : NotificationObject
    {
        public DelegateCommand LoadedCommand { get; private set; }
        public DelegateCommand FilterCommand { get; private set; }
        public DelegateCommand<CustomerSelectWindow> OKCommand { get; private set; }
        public DelegateCommand<CustomerSelectWindow> CancelCommand { get; private set; }

        private DataTable _data;
        /// <summary>
        /// Assigning a new table raises PropertyChanged for Data. Edits to rows of the current
        /// table do not pass through this setter.
        /// </summary>
        public DataTable Data
        {
            get { return _data; }
            set
            { _data = value; RaisePropertyChanged("Data"); }
        }
        private string _keyWords;
        public string KeyWords
        {
            get { return _keyWords; }
            set { _keyWords = value; RaisePropertyChanged("KeyWords"); }
        }
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }
        /// <summary>
        /// This table holds the schema only and never any rows. Each load clones it, so every run
        /// starts from an empty table with these typed columns.
        /// </summary>
        private DataTable _template;
        /// <summary>
        /// The newest load's worker.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _loadWorker;
        public CustmerSelectViewModel()
        {
            this.LoadedCommand = new DelegateCommand(Loaded);
            this.FilterCommand = new DelegateCommand(Loaded);
            this.OKCommand = new DelegateCommand<CustomerSelectWindow>(OK);
            this.CancelCommand = new DelegateCommand<CustomerSelectWindow>(Cancel);

            _template = new DataTable();
            _template.Columns.Add("ID", typeof(int));
            _template.Columns.Add("ACCOUNT", typeof(string));
            _template.Columns.Add("NAME", typeof(string));
            _template.Columns.Add("PHONE", typeof(string));
            _template.Columns.Add("BALANCE", typeof(decimal));
            _template.Columns.Add("ACCOUNTTYPE", typeof(string));
            _template.Columns.Add("MEMO", typeof(string));
            _template.Columns.Add("MANAGERNAME", typeof(string));
            // IsSelected and IsVisible are bool columns that OK reads back through Converter.
            _template.Columns.Add("IsSelected", typeof(bool));
            _template.Columns.Add("IsVisible", typeof(bool));
        }
        /// <summary>
        /// Runs on a background worker. IsLoading is set at the start of the work and cleared only
        /// in RunWorkerCompleted, so it is cleared even after an exception. Only the newest load
        /// sets Data and clears IsLoading.
        /// </summary>
        public void Loaded()
        {
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                try
                {
                    IsLoading = true;
                    var result = _template.Clone();
                    DynamicDataProvider provider = new DynamicDataProvider();
                    provider.Cache = true;
                    List<Client.Models.Customer> list = provider.Client;
                    // Null keywords become an empty string, and padded keywords are trimmed once,
                    // before the loop.
                    string keyWords = KeyWords == null ? "" : KeyWords.Trim();
                    foreach (var l in list)
                    {
                        string name = l.Name ?? "";
                        string email = l.Email ?? "";
                        string phone = l.MobilePhone ?? "";
                        string account = l.Account ?? "";
                        // Blank keywords keep every customer. Otherwise a customer stays only if
                        // the keyword appears, case-sensitively, in the name, email, phone or
                        // account. Example: "138" keeps a customer whose phone is "13800001111".
                        // Email is searched but not stored in the row.
                        if (!string.IsNullOrWhiteSpace(keyWords) && name.IndexOf(keyWords) < 0
                            && email.IndexOf(keyWords) < 0
                            && phone.IndexOf(keyWords) < 0
                            && account.IndexOf(keyWords) < 0)
                            continue;

                        var row = result.NewRow();
                        row["ID"] = l.Id;
                        row["ACCOUNT"] = l.Account;
                        row["NAME"] = l.Name;
                        row["ACCOUNTTYPE"] = l.AccountType;
                        row["PHONE"] = l.MobilePhone;
                        row["BALANCE"] = l.Balance;
                        row["MEMO"] = l.Memo;
                        row["MANAGERNAME"] = l.ManagerName;
                        // Every row starts unchecked and not visible. OK picks only rows whose
                        // flags were later set to true.
                        row["IsSelected"] = false;
                        row["IsVisible"] = false;
                        result.Rows.Add(row);
                    }
                    // sender is the worker running this load. If Loaded started another worker in
                    // the meantime, this result is dropped and Data keeps the newer one.
                    if (sender != _loadWorker) return;
                    this.Data = result;
                }
                catch (Exception ex)
                {
                    // After a failure Data keeps its previous table, and RunWorkerCompleted still
                    // runs.
                    MessageBox.Show(ex.Message);
                }

            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // An older worker that finishes must not clear IsLoading while the newest one is
                // still running.
                if (sender != _loadWorker) return;
                IsLoading = false;
            };
            // The worker is stored before RunWorkerAsync, so both of its handlers see it as the
            // newest.
            _loadWorker = worker;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Fills the four Multiple* lists in step, so one index means one customer. Then it copies
        /// index 0 into the single-value properties and closes with DialogResult true. While the
        /// list is not loaded it does nothing.
        /// </summary>
        public void OK(CustomerSelectWindow win)
        {
            if (Data == null) { return; }
            // Each call creates fresh lists, so earlier results on the window are discarded.
            win.MultipleClientId = new List<int?>();
            win.MultipleClientName = new List<string>();
            win.MultipleClientAccount = new List<string>();
            win.MultipleAccountType = new List<string>();
            foreach (DataRow dr in Data.Rows)
            {
                var id = Converter.Convert<int?>(dr["ID"]);
                string name = Converter.Convert<string>(dr["NAME"]) ?? "";
                string account = Converter.Convert<string>(dr["ACCOUNT"]) ?? "";
                string accountType = Converter.Convert<string>(dr["ACCOUNTTYPE"]) ?? "";
                // A DBNull flag becomes null, which does not count as selected.
                bool? isSelected = Converter.Convert<bool?>(dr["IsSelected"]);
                if (isSelected == true)
                {
                    win.MultipleClientId.Add(id);
                    win.MultipleClientName.Add(name);
                    win.MultipleClientAccount.Add(account);
                    win.MultipleAccountType.Add(accountType);
                }
            }
            // When no row is checked, the first row whose IsVisible is true is taken alone, so the
            // lists hold at most one entry.
            if (win.MultipleClientId.Count == 0)
            {
                foreach (DataRow dr in Data.Rows)
                {
                    var id = Converter.Convert<int?>(dr["ID"]);
                    string name = Converter.Convert<string>(dr["NAME"]) ?? "";
                    string account = Converter.Convert<string>(dr["ACCOUNT"]) ?? "";
                    string accountType = Converter.Convert<string>(dr["ACCOUNTTYPE"]) ?? "";
                    bool? isVisible = Converter.Convert<bool?>(dr["IsVisible"]);
                    if (isVisible == true)
                    {
                        win.MultipleClientId.Add(id);
                        win.MultipleClientName.Add(name);
                        win.MultipleClientAccount.Add(account);
                        win.MultipleAccountType.Add(accountType);
                        break;
                    }
                }
            }
            // Index 0 is the first matching row in table order. Example: with rows 2 and 5
            // checked, ClientId comes from row 2 and each list holds two entries.
            if (win.MultipleClientId.Count > 0)
            {
                win.ClientId = win.MultipleClientId[0];
                win.ClientName = win.MultipleClientName[0];
                win.ClientAccount = win.MultipleClientAccount[0];
                win.AccountType = win.MultipleAccountType[0];
            }
            else
            {
                // When nothing is chosen the single-value properties are cleared, but DialogResult
                // below is still set to true.
                win.ClientId = null;
                win.ClientName = null;
                win.ClientAccount = null;
                win.AccountType = null;
            }
            // For a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            win.DialogResult = true;
        }
        /// <summary>
        /// Closes the window without setting DialogResult, so ShowDialog returns false. A null
        /// window is ignored, and any exception from Close is shown in a message box.
        /// </summary>
        public void Cancel(Window win)
        {
            try
            {
                if (win != null)
                {
                    win.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
