/*
 * Backs a WPF list of account top-ups that merges manual receipts from t_receipt with successful
 * payments (status 1) from T_PAYMENT into one paged, newest-first grid. The view binds the filter
 * properties. Query turns each filter that has a value into a condition for both branches and
 * collects the positional values in one list, whose order must match the placeholders. It then
 * runs a count query on the calling thread and loads the page on a BackgroundWorker. Paging
 * commands adjust CurrentPage and rerun Query, selection commands prune the loaded table or store
 * a snapshot in SaveData that Return restores, and Export hands the table and a column layout to
 * ExportWindow.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PAY.Client.Models;
using PAY.Client.Models.Settings;
using PAY.Client.Utils;
using PAY.Client.ViewModels.Customer;
using PAY.Client.Views;
using PAY.Client.Views.Customer;
using PAY.Client.Views.Trading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using PAY.Client.Data;

namespace PAY.Client.ViewModels.Trading
{
    /// <summary>
    /// Inherits RaisePropertyChanged from NotificationObject; each bound setter below passes its
    /// property name as a string, so renaming a property means renaming that string too.
    /// </summary>
    public class RechargeListViewModel : NotificationObject
    {
        /// <summary>
        /// Accepts a positive whole number without a leading zero, or a number with one or two
        /// decimals: "250", "0.5" and "12.34" match, while "0", "012", "1.234", "-3" and text with
        /// spaces do not.
        /// </summary>
        private static string NUM_REGEX = @"^(([1-9][0-9]*)|(([0]\.\d{1,2}|[1-9][0-9]*\.\d{1,2})))$";
        private string _amount;
        private bool _isLoading = false;
        private string _isHiddenAddCommand;
        private string _isHiddenExportCommand;

        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand CreateCommand { get; private set; }
        public DelegateCommand DetailCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand SelectCustomerCommand { get; private set; }
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        public DelegateCommand FirstPageCommand { get; private set; }
        public DelegateCommand PreviousPageCommand { get; private set; }
        public DelegateCommand NextPageCommand { get; private set; }
        public DelegateCommand LastPageCommand { get; private set; }
        public DelegateCommand SelectPageSizeCommand { get; private set; }
        /// <summary>
        /// Visibility text toggled by SaveData and Return: "Visible" once a non-empty saved set
        /// exists, "Collapsed" again after Return.
        /// </summary>
        private string _visible = "Collapsed"; 


        /// <summary>
        /// Add and export buttons stay collapsed unless the user holds the matching permission.
        /// </summary>
        public RechargeListViewModel()
        {
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenExportCommand = VisibilityModel.COLLAPSED;
            // Each permission checked is the text Language.TryGet returns for the key, not the key
            // itself.
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddReceipt")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.ExportReceipt")))
            {
                IsHiddenExportCommand = VisibilityModel.VISIBLE;
            }
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            DetailCommand = new DelegateCommand(Detail);
            CreateCommand = new DelegateCommand(Create);
            QueryCommand = new DelegateCommand(Query);
            SelectCustomerCommand = new DelegateCommand(SelectCustomer);
            // Double-clicking a row runs the same Detail handler as DetailCommand.
            MouseDoubleClickModifyCommand = new DelegateCommand(this.Detail);
            ExportCommand = new DelegateCommand<DataGrid>(Export);

            FirstPageCommand = new DelegateCommand(FirstPageAction);
            PreviousPageCommand = new DelegateCommand(PreviousPageAction);
            NextPageCommand = new DelegateCommand(NextPageAction);
            LastPageCommand = new DelegateCommand(LastPageAction);
            SelectPageSizeCommand = new DelegateCommand(SelectPageSizeAction);


            // Starts from the second entry of the page-size list; PageSize must be nonzero because
            // Query divides by it.
            PageSize = new EnumProvider().PageNumber[1].Value.Value;
            CurrentPage = 1;
        }
        /// <summary>
        /// Kept as text so Query can check it against NUM_REGEX before filtering.
        /// </summary>
        public string Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                RaisePropertyChanged("Amount");
            }
        }
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                RaisePropertyChanged("IsHiddenAddCommand");
            }
        }
        public string IsHiddenExportCommand
        {
            get { return _isHiddenExportCommand; }
            set
            {
                _isHiddenExportCommand = value;
                RaisePropertyChanged("IsHiddenExportCommand");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private string _accountName;
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                RaisePropertyChanged("AccountName");
            }
        }

        private DateTime? _receiptDateBegin;
        public DateTime? ReceiptDateBegin
        {
            get { return _receiptDateBegin; }
            set
            {
                _receiptDateBegin = value;
                RaisePropertyChanged("ReceiptDateBegin");
            }
        }

        private DateTime? _receiptDateEnd;
        public DateTime? ReceiptDateEnd
        {
            get { return _receiptDateEnd; }
            set
            {
                _receiptDateEnd = value;
                RaisePropertyChanged("ReceiptDateEnd");
            }
        }

        private DateTime? _operationDateBegin;
        public DateTime? OperationDateBegin
        {
            get { return _operationDateBegin; }
            set
            {
                _operationDateBegin = value;
                RaisePropertyChanged("OperationDateBegin");
            }
        }

        private DateTime? _operationDateEnd;
        public DateTime? OperationDateEnd
        {
            get { return _operationDateEnd; }
            set
            {
                _operationDateEnd = value;
                RaisePropertyChanged("OperationDateEnd");
            }
        }

        private int? _receiptWay;
        public int? ReceiptWay
        {
            get { return _receiptWay; }
            set
            {
                _receiptWay = value;
                RaisePropertyChanged("ReceiptWay");
            }
        }

        private int? _rechargeSource;
        public int? RechargeSource
        {
            get { return _rechargeSource; }
            set
            {
                _rechargeSource = value;
                RaisePropertyChanged("RechargeSource");
            }
        }

        private string _operator;
        public string Operator
        {
            get { return _operator; }
            set
            {
                _operator = value;
                RaisePropertyChanged("Operator");
            }
        }

        private string _invoiceNumber;
        public string InvoiceNumber
        {
            get { return _invoiceNumber; }
            set
            {
                _invoiceNumber = value;
                RaisePropertyChanged("InvoiceNumber");
            }
        }

        private string _documentNumber;
        public string DocumentNumber
        {
            get { return _documentNumber; }
            set
            {
                _documentNumber = value;
                RaisePropertyChanged("DocumentNumber");
            }
        }

        private string _referenceNo;
        public string ReferenceNo
        {
            get { return _referenceNo; }
            set
            {
                _referenceNo = value;
                RaisePropertyChanged("ReferenceNo");
            }
        }

        public string Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        private DataTable _saveData;
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                // Only a non-empty table switches Visible on; null or an empty table leaves it as
                // it was. The field is set directly and the change raised by hand, bypassing the
                // Visible setter.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
              
                RaisePropertyChanged("SaveData");
            }
        }

        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        /// <summary>
        /// Current grid row; Detail reads its ID column.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        #region 分页

        private int _pageSize;
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                // Raises PropertyChanged only on a real change; the other paging properties follow
                // the same rule.
                if (!this._pageSize.Equals(value))
                {
                    this._pageSize = value;
                    this.RaisePropertyChanged("PageSize");
                }
            }
        }
        private int _currentPage;
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (!this._currentPage.Equals(value))
                {
                    this._currentPage = value;
                    this.RaisePropertyChanged("CurrentPage");
                }
            }
        }
        private int _totalPage;
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                if (!this._totalPage.Equals(value))
                {
                    this._totalPage = value;
                    this.RaisePropertyChanged("TotalPage");
                }
            }
        }
        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                if (!this._totalCount.Equals(value))
                {
                    this._totalCount = value;
                    this.RaisePropertyChanged("TotalCount");
                }
            }
        }

        private void FirstPageAction()
        {
            this.CurrentPage = 1;
            this.Query();
        }

        /// <summary>
        /// Steps back one page, never below 1: from page 1 the decrement gives 0, which is set back
        /// to 1 before querying.
        /// </summary>
        private void PreviousPageAction()
        {
            this.CurrentPage--;
            if (this.CurrentPage == 0)
            {
                this.CurrentPage = 1;
            }
            this.Query();
        }


        /// <summary>
        /// TotalPage is still 0 before the first Query, so no upper clamp applies then; Query
        /// itself pulls CurrentPage back once the count is known.
        /// </summary>
        private void NextPageAction()
        {
            this.CurrentPage++;
            if (this.TotalPage > 0 && this.CurrentPage > this.TotalPage)
            {
                this.CurrentPage = this.TotalPage;
            }
            this.Query();
        }
        /// <summary>
        /// Does nothing until a query has set TotalPage.
        /// </summary>
        private void LastPageAction()
        {
            if (this.TotalPage > 0)
            {
                this.CurrentPage = this.TotalPage;
                this.Query();
            }
        }
        /// <summary>
        /// A new page size makes the current page number meaningless, so it restarts at page 1.
        /// </summary>
        private void SelectPageSizeAction()
        {
            this.FirstPageAction();
        }

        #endregion

        /// <summary>
        /// The newest query's worker; an older one that finishes later does not replace its rows.
        /// </summary>
        private BackgroundWorker _queryWorker;

        /// <summary>
        /// Builds two WHERE fragments from the same filters, where for receipts and where1 for
        /// payments. Each '?' takes the next value in parameter, so all values for where are added
        /// before any for where1. Both the count SQL and the page SQL embed where before where1.
        /// Swapping either order, or adding a placeholder without its value, misaligns every later
        /// filter.
        /// </summary>
        private void Query()
        {
            try
            {
                List<Object> parameter = new List<Object>();
                #region
                string where = "";
                if (!string.IsNullOrWhiteSpace(AccountName))
                {
                    where += @" and upper(t1.name) like upper('%' || ? ||'%') ";
                    parameter.Add(AccountName);
                }
                if (ReceiptDateBegin != null)
                {
                    where += " and trunc(t.receipt_date) >= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                    parameter.Add(ReceiptDateBegin);
                }
                if (ReceiptDateEnd != null)
                {
                    // The value is added before the text here, which still lines up because the
                    // block adds exactly one value for one placeholder.
                    parameter.Add(ReceiptDateEnd);
                    where += " and trunc(t.receipt_date) <= to_date(?,'yyyy-MM-dd   HH24:MI:SS')";
                }
                if (OperationDateBegin != null)
                {
                    parameter.Add(OperationDateBegin);
                    where += " and trunc(t.create_date) >= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                }
                if (OperationDateEnd != null)
                {
                    parameter.Add(OperationDateEnd);
                    where += " and trunc(t.create_date) <= to_date(?,'yyyy-MM-dd HH24:MI:SS')";
                }
                if (ReceiptWay != null)
                {
                    parameter.Add(ReceiptWay);
                    where += " and t.pay_way = ?";
                }
                if (RechargeSource != null)
                {
                    // Receipt rows are selected with type 4, so any other source adds t.id=-1 to
                    // this branch, with no bound value.
                    if (4 != (int)RechargeSource)
                    {
                        where += " and t.id=-1";
                    }
                }
                if (!string.IsNullOrWhiteSpace(Operator))
                {
                    where += " and t.create_user = ?";
                    parameter.Add(Operator);
                }
                if (!string.IsNullOrWhiteSpace(InvoiceNumber))
                {
                    where += " and t.invoice_num = ?"; 
                    parameter.Add(InvoiceNumber);
                }
                if (!string.IsNullOrWhiteSpace(DocumentNumber))
                {
                    where += " and t.doc_num = ?";
                    parameter.Add(DocumentNumber);
                }
                if(!string.IsNullOrWhiteSpace(ReferenceNo))
                {
                    List<string> referenceNoList = new List<string>();
                    // Splits the multi-line input on CRLF only, trims each line and drops blank
                    // ones: "A1\r\n \r\nB2" gives A1 and B2.
                    string[] strArray = Regex.Split(ReferenceNo, "\\r\\n", RegexOptions.IgnoreCase);
                    foreach (string s in strArray)
                    {
                        if (s.ToString().Trim().Equals(""))
                        {
                            continue;
                        }
                        referenceNoList.Add(s.ToString().Trim());
                    }
                    where += string.Format(" and ({0})", BuildInCondition(referenceNoList, "t.ref_num", parameter));
                }
                if (!string.IsNullOrWhiteSpace(Amount))
                {
                    // An amount that fails the pattern is cleared from the box and not filtered
                    // on; because Amount is then null, the payment branch below skips it as well.
                    if (Regex.IsMatch(Amount, NUM_REGEX))
                    {
                        where += " and t.amount = ?";
                        parameter.Add(Amount.Trim());
                    }
                    else
                    {
                        this.Amount = null;
                    }
                }
                // With Q_Amount granted, rows are limited to accounts whose manager_name equals
                // the logged-in user's name; the payment branch repeats the same limit.
                if (UserPermition.HasPermition("Q_Amount"))
                {
                    LoginSettingModel loginInfo = SerializeUtils.Get<LoginSettingModel>();
                    parameter.Add(loginInfo.Name);
                    where += " and ( t1.manager_name = ? )";
                }
                // where1 repeats each filter against the payment columns: p.restime for the
                // receipt date, p.reqtime for the operation date, t2.account for the operator.
                string where1 = "";
                if (!string.IsNullOrWhiteSpace(AccountName))
                {
                    where1 += @" and upper(t2.name) like upper('%' || ? ||'%') ";
                    parameter.Add(AccountName);
                }
                if (ReceiptDateBegin != null)
                {
                    where1 += " and trunc(p.restime) >= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                    parameter.Add(ReceiptDateBegin);
                }
                if (ReceiptDateEnd != null)
                {
                    parameter.Add(ReceiptDateEnd);
                    where1 += " and trunc(p.restime) <= to_date(?,'yyyy-MM-dd   HH24:MI:SS')";
                }
                if (OperationDateBegin != null)
                {
                    parameter.Add(OperationDateBegin);
                    where1 += " and trunc(p.reqtime) >= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                }
                if (OperationDateEnd != null)
                {
                    parameter.Add(OperationDateEnd);
                    where1 += " and trunc(p.reqtime) <= to_date(?,'yyyy-MM-dd   HH24:MI:SS')";
                }
                // Payment rows are always reported with pay_way 2, so any other chosen method
                // narrows this branch to p.id = 0. No value is added, which keeps the parameter
                // order intact.
                if (ReceiptWay != null && 2 != (int)ReceiptWay)
                {
                    where1 += " and p.id= 0 ";
                }
                // Payment rows carry their own p.type as source, so the value is bound directly
                // here.
                if (RechargeSource != null)
                {
                    where1 += " and p.type = ?";
                    parameter.Add(RechargeSource);
                }
                if (!string.IsNullOrWhiteSpace(Operator))
                {
                    where1 += " and t2.account = ?";
                    parameter.Add(Operator);
                }
                // Invoice, document and reference numbers all compare against p.tno, matching how
                // the payment select exposes p.tno under all three names.
                if (!string.IsNullOrWhiteSpace(InvoiceNumber))
                {
                    where1 += " and p.tno = ? ";
                    parameter.Add(InvoiceNumber);
                }
                if (!string.IsNullOrWhiteSpace(DocumentNumber))
                {
                    where1 += " and p.tno = ?";
                    parameter.Add(DocumentNumber);
                }
                if (!string.IsNullOrWhiteSpace(ReferenceNo))
                {
                    List<string> referenceNoList = new List<string>();
                    string[] strArray = Regex.Split(ReferenceNo, "\\r\\n", RegexOptions.IgnoreCase);
                    foreach (string s in strArray)
                    {
                        if (s.ToString().Trim().Equals(""))
                        {
                            continue;
                        }
                        referenceNoList.Add(s.ToString().Trim());
                    }
                    where1 += string.Format(" and ({0})", BuildInCondition(referenceNoList, "p.tno ", parameter));
                }
                if (!string.IsNullOrWhiteSpace(Amount))
                {
                    if (Regex.IsMatch(Amount, NUM_REGEX))
                    {
                        where1 += " and p.amount = ?"; 
                        parameter.Add(Amount.Trim());
                    }
                    else
                    {
                        this.Amount = null;
                    }
                }
                if (UserPermition.HasPermition("Q_Amount"))
                {
                    LoginSettingModel loginInfo = SerializeUtils.Get<LoginSettingModel>();
                    parameter.Add(loginInfo.Name);
                    where1 += " and ( t2.manager_name = ?)";
                }
                #endregion
                // Receipt branch. AccountType maps the last five characters of the account to a
                // wallet label and falls back to a default label. A null original_amount becomes
                // amount, a null currency becomes CNY and a null receipt_date becomes modify_date.
                // Each receipt row is tagged type 4.
                string sql = string.Format(@"select t.id,
                                       t.account_id,
                                       t1.account,
                                       t1.name as account_name,
                                        decode(substr(t1.account,-5),'ssend', '海外仓发货费专项钱包', 'orage','仓储费专项钱包','zzeub','专款专用钱包','nsure','保险费专项钱包','_1103','1103专项钱包','erate','操作费钱包','主钱包') as AccountType,
                                       t1.manager_name,
                                       t.amount,
                                       nvl(t.original_amount,t.amount) as original_amount,
                                       nvl(t.currency,'CNY') as currency,
                                       t.invoice_num,
                                       t.doc_num,
                                       t.ref_num,
                                       t.description,
                                       t.create_user,
                                       t.create_date,
                                       t.modify_user,
                                       t.modify_date,
                                       t.status,
                                       t.memo,
                                       t.image_id,
                                       t.pay_way,
                                       nvl(t.receipt_date,t.modify_date) as receipt_date,
                                       t.collection_account,
                                       4       as type
                                from t_receipt t
                                       inner join t_account t1
                                                  on t.account_id = t1.id
                                where 1 = 1 {0}  ", where);
                // Payment branch with the same columns in the same order, as union all requires;
                // id is -1 so Detail can tell these rows apart, pay_way is fixed at 2 and currency
                // at CNY.
                string sql1 = string.Format(@"select  -1 as id,
                                       p.account_id,
                                       t2.account,
                                       t2.name    as account_name,
                                        decode(substr(t2.account,-5),'ssend', '海外仓发货费专项钱包', 'orage','仓储费专项钱包','zzeub','专款专用钱包','nsure','保险费专项钱包','_1103','1103专项钱包','erate','操作费钱包','主钱包') as AccountType,
                                        t2.manager_name,
                                       p.AMOUNT,
                                       p.AMOUNT   as original_amount,
                                       'CNY'      as currency,
                                       p.tno         AS invoice_num,
                                       p.tno      AS doc_num,
                                       p.tno        AS ref_num,
                                       p.intro    AS description,
                                       t2.account AS create_user,
                                       p.reqtime  AS create_date,
                                       t2.account AS modify_user,
                                
                                       p.restime  AS modify_date,
                                       p.status,
                                       ''         as memo,
                                       ''         as image_id,
                                       2          as pay_way,
                                       p.restime  as receipt_date,
                                       ''         as collection_account,
                                       p.type
                                from T_PAYMENT p
                                       inner join t_account t2
                                                  on p.account_id = t2.id
                                where p.status = 1 {0} ", where1);
                // Counts both branches with the same fragments and the full parameter list, then
                // sums the two counts.
                string totalCountSql = string.Format(@"select sum(count) as total_Count
                            from (select count(*) as count from t_receipt   t
                                                    inner join t_account t1
                                                  on t.account_id = t1.id
                                where 1 = 1 {0}  
                            union all 
                            select count(*) as count from T_PAYMENT   p
                                    inner join t_account t2
                                                  on p.account_id = t2.id
                                where p.status = 1 {1}
                        ) ", where, where1);
   
                Dictionary<string, object> data = DataRequest.QueryDictionary(totalCountSql, parameter.ToArray());
                // A null sum is read as 0 rows.
                TotalCount = Converter.Convert<int>(data["TOTAL_COUNT"] == null ? "0" : data["TOTAL_COUNT"]);
                // Pages rounded up, at least one: 45 rows at PageSize 20 give 3 pages, 40 give 2.
                TotalPage = Math.Max(1, (TotalCount + PageSize - 1) / PageSize);
                // When the filters shrink the result, a page past the end is pulled back: page 5
                // with 45 rows at PageSize 20 becomes page 3.
                if (this.CurrentPage > this.TotalPage)
                {
                    this.CurrentPage = this.TotalPage;
                }            
                // Rownum paging over the union sorted by create_date descending. The inner rownum
                // keeps the first PageSize*CurrentPage rows and the outer rn filter drops the
                // earlier pages, so PageSize 20 on page 3 yields rows 41 to 60. Both numbers are
                // written into the text rather than bound, so the parameter list stays the same as
                // for the count.
                sql = $@"
                select * from(select aa.*,rownum as rn from(select * from (
                                {sql}
                                union all
                                {sql1}
                              ) order by create_date desc) aa where   rownum<=({PageSize}*{CurrentPage})) where rn >{PageSize}*({CurrentPage}-1) ";
                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {                            
                            DataTable = null;                          
                            IsLoading = true;                         
                            // If this throws, the message is shown and e.Result stays null, so the
                            // completed handler sets DataTable to null and clears IsLoading.
                            e.Result = PAY.Client.Utils.DataRequest.Query(sql, parameter.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        if (sender != _queryWorker) return;
                        DataTable = (System.Data.DataTable)e.Result;                        
                        IsLoading = false;
                    };
                    // Stored before RunWorkerAsync so the completion check treats this worker as
                    // the current one.
                    _queryWorker = worker;
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Adds one '?' per value and appends the values to parameter in the same order, in chunks
        /// of at most 1000 (the most an Oracle IN list accepts), joined with or: 2500 values give
        /// IN lists of 1000, 1000 and 500. An empty list yields 1 = 0, which matches nothing.
        /// </summary>
        private static string BuildInCondition(List<string> values, string column, List<Object> parameter)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                int count = Math.Min(1000, values.Count - i);
                parts.Add(string.Format("{0} in ({1})", column, string.Join(",", Enumerable.Repeat("?", count))));
                parameter.AddRange(values.GetRange(i, count));
            }
            return parts.Count == 0 ? "1 = 0" : string.Join(" or ", parts);
        }

        /// <summary>
        /// Fills AccountName from the picker only when the dialog returns true; the query is not
        /// rerun.
        /// </summary>
        private void SelectCustomer()
        {
            try
            {
                CustomerSelectWindow selectWindow = new CustomerSelectWindow();
                if (true == selectWindow.ShowDialog())
                {
                    AccountName = selectWindow.ClientName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the entry dialog for a new record and refreshes the list only when it returns
        /// true.
        /// </summary>
        private void Create()
        {
            RechargeInputWindow input = new RechargeInputWindow();
            if (true == input.ShowDialog())
            {
                Query();
            }
        }

        /// <summary>
        /// Replaces the grid table with a copy holding only rows whose IsSelected is true: Clone
        /// copies the schema without rows, and ItemArray copies each row's values. Each IsSelected
        /// value must parse as a bool, or the error lands in the catch.
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> rows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dt = DataTable.Clone();
                foreach (DataRow dr in rows)
                {
                    dt.Rows.Add(dr.ItemArray);
                }
                DataTable = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Selected rows are gathered with ToList before removal, so the table is not changed while
        /// it is enumerated. Assigning DataTable to itself raises PropertyChanged so the grid
        /// refreshes.
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                List<DataRow> rows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (DataRow dr in rows)
                {
                    DataTable.Rows.Remove(dr);
                }
                DataTable = DataTable;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Stores a copy of the selected rows in SaveData without changing the grid; a non-empty
        /// copy switches Visible on.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> rows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dt = DataTable.Clone();
                foreach (DataRow dr in rows)
                {
                    dt.Rows.Add(dr.ItemArray);
                }
                SaveData = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Shows the saved snapshot in the grid, or null if nothing was saved, and collapses
        /// Visible again.
        /// </summary>
        public void Return()
        {
            try
            {
                DataTable = SaveData;
                Visible = "Collapsed";

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Opens the edit dialog only for receipt rows: payment rows carry ID -1 and an empty ID
        /// converts to null, so both are ignored. A true dialog result triggers a fresh Query.
        /// </summary>
        private void Detail()
        {
            if (Row != null)
            {
                Nullable<long> id = Converter.Convert<Nullable<long>>(Row["ID"]);
                if (id != null && (id != -1))
                {
                    RechargeInputWindow input = new RechargeInputWindow();
                    (input.DataContext as RechargeInputViewModel).Id = Converter.Convert<Nullable<int>>(Row["ID"]);
                    if (true == input.ShowDialog())
                    {
                        Query();
                    }
                }
            }
        }
        /// <summary>
        /// Builds the Excel columns from the layout saved for this grid, keyed by the grid's
        /// ColumnManager Id. Columns whose header equals the localized recharge source or receipt
        /// way text are bound to TYPE and PAY_WAY and turned into display text through
        /// ResourceUtils.Enum.
        /// </summary>
        private void Export(DataGrid grid)
        {
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                return;
            }

            string name = (string)grid.GetValue(Ext.ColumnManager.IdProperty);
            ColumnSettingModel exportSetting = SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Column> columnSettings = new List<Column>();
            if (exportSetting != null && name != null && exportSetting.Setting.ContainsKey(name))
            {
                columnSettings = exportSetting.Setting[name];
            }
            List<global::Export.ExcelGridTextColumn> columns = new List<global::Export.ExcelGridTextColumn>();
            foreach (Column column in columnSettings)
            {
                if (column.Header.Equals(Language.Get("Lang.RechargeSource")))
                {
                    columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.RechargeSource"), "TYPE", value =>
                    {
                        return ResourceUtils.Enum("RechargeSource", value);
                    }));
                }
                else if (column.Header.Equals(Language.Get("Lang.ReceiptWay")))
                {
                    columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.ReceiptWay"), "PAY_WAY", value =>
                    {
                        return ResourceUtils.Enum("ReceiptWay", value);
                    }));
                }
                else
                {
                    columns.Add(new global::Export.ExcelGridTextColumn(column.Header, column.Path));
                }
            }

            // With no saved layout for this grid, a fixed default column list is used instead.
            if (columns.Count.Equals(0))
            {
                if (DataTable == null || DataTable.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                    return;
                }
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.OperationTime"), "CREATE_DATE"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.ClientName"), "ACCOUNT_NAME"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.RechargeSource"), "TYPE", value =>
                {
                    return ResourceUtils.Enum("RechargeSource", value);
                }));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.Amount"), "AMOUNT"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.OriginalCurrency"), "ORIGINAL_AMOUNT"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.Currency"), "CURRENCY"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.ReceiptDate"), "RECEIPT_DATE"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.InvoiceNumber"), "INVOICE_NUM"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.DocumentNumber"), "DOC_NUM"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REF_NUM"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.CollectionAccount"), "COLLECTION_ACCOUNT"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.ReceiptWay"), "PAY_WAY", value =>
                {
                    return ResourceUtils.Enum("ReceiptWay", value);
                }));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.ReceiptDescription"), "DESCRIPTION"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.Operator"), "CREATE_USER"));
                columns.Add(new global::Export.ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
            }

            // Non-modal export window fed the currently loaded table, which holds the current page
            // or whatever KeepSelectedItem, RemoveSelectedItem or Return left in it.
            ExportWindow window = new ExportWindow();
            (window.DataContext as ExportViewModel).DataSouce = DataTable;
            (window.DataContext as ExportViewModel).Columns = columns;
            (window.DataContext as ExportViewModel).Name = Language.Get("Lang.Tilte.RechargeRecord");
            window.Show();
        }
    }
}
