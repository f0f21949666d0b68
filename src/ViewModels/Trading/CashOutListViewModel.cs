/*
 * Lists cash-out records in a WPF screen. The filter properties become an Oracle-style SQL
 * condition with positional parameters, a count query sizes the pager, and a paged query runs on a
 * BackgroundWorker whose result replaces DataTable. The page commands move CurrentPage and run
 * Query again. The selection commands filter the loaded rows by their IsSelected column, either in
 * place or into SaveData, which Return puts back. Detail and Create open the input window and
 * query again when it closes with true, and Export writes whatever DataTable holds to Excel.
 */
using Export;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using PAY.Client.Models;
using PAY.Client.Utils;
using PAY.Client.Views.Customer;
using PAY.Client.Views.Trading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using PAY.Client.Data;

namespace PAY.Client.ViewModels.Trading
{
    /// <summary>
    /// Represents a view model to cash out list.
    /// </summary>
    public class CashOutListViewModel : NotificationObject
    {
        /// <summary>
        /// Accepts a positive whole number with no leading zero, or a number with one or two
        /// decimal places. For example "12", "0.5" and "3.25" match, while "0", "012" and "1.234"
        /// do not. Query uses it to decide whether Amount becomes a filter.
        /// </summary>
        private static string NUM_REGEX = @"^(([1-9][0-9]*)|(([0]\.\d{1,2}|[1-9][0-9]*\.\d{1,2})))$";

        private string _amount;
        private string _isHiddenAddCommand;
        private string _isHiddenExportCommand;
        private String _accountName;
        private DateTime? _payDateBegin;
        private DateTime? _payDateEnd;
        private DateTime? _operationDateBegin;
        private DateTime? _operationDateEnd;
        private int? _acceptType;
        private String _documentNumber;
        private String _managerName;
        /// <summary>
        /// Rows kept by SaveSelected; Return puts this same table object back into DataTable.
        /// </summary>
        private DataTable _saveData;
        private DataTable _dataTable;
        private DataRowView _row;

        private bool _isLoading = false;
        /// <summary>
        /// Holds the text "Collapsed" or "Visible". The SaveData setter switches it to "Visible"
        /// and Return switches it back.
        /// </summary>
        private string _visible = "Collapsed";

        /// <summary>
        /// Represents the command to save selected item.
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }

        /// <summary>
        /// Represents the command to cancel save selected item.
        /// </summary>
        public DelegateCommand ReturnCommand { get; private set; }

        /// <summary>
        /// Represents the command to keep selected item.
        /// </summary>
        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        /// <summary>
        /// Represents the command to remove selected item.
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        /// <summary>
        /// Represents the command to create data.
        /// </summary>
        public DelegateCommand CreateCommand { get; private set; }

        /// <summary>
        /// Represents the command to export.
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }

        /// <summary>
        /// Represents the command to detail selected item.
        /// </summary>
        public DelegateCommand DetailCommand { get; private set; }

        /// <summary>
        /// Represents the command to Query data.
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// Represents the command to select client.
        /// </summary>
        public DelegateCommand SelectCustomerCommand { get; private set; }

        /// <summary>
        /// Represents the command to modify by mouse double click.
        /// </summary>
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        /// <summary>
        /// Each command button starts collapsed and becomes visible only when the user has the
        /// matching permission, whose name is looked up through Language.TryGet. All commands are
        /// wired before the pager values are set, and no query runs here; rows first appear when a
        /// command calls Query.
        /// </summary>
        public CashOutListViewModel()
        {
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenExportCommand = VisibilityModel.COLLAPSED;
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddCashOut")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.ExportCashOut")))
            {
                IsHiddenExportCommand = VisibilityModel.VISIBLE;
            }
            // 详情命令.
            DetailCommand = new DelegateCommand(Detail);
            // 新建命令.
            CreateCommand = new DelegateCommand(Create);
            // 移除选中项
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            // 保留选中项
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            // 保存选中项.
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            // 取消保存选中项.
            ReturnCommand = new DelegateCommand(Return);
            // 查询.
            QueryCommand = new DelegateCommand(Query);
            // 导出.
            ExportCommand = new DelegateCommand(Export);
            // 选择客户.
            SelectCustomerCommand = new DelegateCommand(SelectCustomer);
            // 鼠标双击.
            MouseDoubleClickModifyCommand = new DelegateCommand(Detail);

            // The paging commands all end in Query, except LastPageAction, which does nothing
            // until a query has set TotalPage.
            FirstPageCommand = new DelegateCommand(FirstPageAction);
            PreviousPageCommand = new DelegateCommand(PreviousPageAction);
            NextPageCommand = new DelegateCommand(NextPageAction);
            LastPageCommand = new DelegateCommand(LastPageAction);
            SelectPageSizeCommand = new DelegateCommand(SelectPageSizeAction);

            // The default page size is the second entry of the page size options. CurrentPage
            // starts at 1, so the first query reads rows 1 to PageSize.
            PageSize = new EnumProvider().PageNumber[1].Value.Value;
            CurrentPage = 1;
        }

        #region 查询条件.
        /// <summary>
        /// Get or set the amount.
        /// </summary>
        public String Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                _amount = value;
                // Kept as text so Query can check it against NUM_REGEX before using it; Query
                // clears it when it does not match.
                RaisePropertyChanged(() => Amount);
            }
        }
        /// <summary>
        /// Get or set the IsHiddenAddCommand.
        /// </summary>
        public String IsHiddenAddCommand
        {
            get
            {
                return _isHiddenAddCommand;
            }
            set
            {
                // Holds one of the VisibilityModel values set in the constructor, not a bool.
                _isHiddenAddCommand = value;
                RaisePropertyChanged(() => IsHiddenAddCommand);
            }
        }

        /// <summary>
        /// Get or set the IsHiddenExportCommand.
        /// </summary>
        public String IsHiddenExportCommand
        {
            get
            {
                return _isHiddenExportCommand;
            }
            set
            {
                _isHiddenExportCommand = value;
                RaisePropertyChanged(() => IsHiddenExportCommand);
            }
        }

        /// <summary>
        /// Get or set wether loading data.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                // The worker sets this to true when a query starts, and the completion handler
                // sets it back to false only for the newest query.
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        /// <summary>
        /// Get or set the AccountName.
        /// </summary>
        public String AccountName
        {
            get
            {
                return _accountName;
            }
            set
            {
                // Query matches it case-insensitively as a substring of the account name.
                // SelectCustomer can also fill it from the customer dialog.
                _accountName = value;
                RaisePropertyChanged(() => AccountName);
            }
        }
        /// <summary>
        /// Get or set PayDateBegin.
        /// </summary>
        public DateTime? PayDateBegin
        {
            get
            {
                return _payDateBegin;
            }
            set
            {
                // Query compares it with trunc(c.pay_date), the day part of the stored pay date;
                // null adds no filter.
                _payDateBegin = value;
                RaisePropertyChanged(() => PayDateBegin);
            }
        }
        /// <summary>
        /// Get or set PayDateEnd.
        /// </summary>
        public DateTime? PayDateEnd
        {
            get
            {
                return _payDateEnd;
            }
            set
            {
                _payDateEnd = value;
                RaisePropertyChanged(() => PayDateEnd);
            }
        }
        /// <summary>
        /// Get or set OperationDateBegin.
        /// </summary>
        public DateTime? OperationDateBegin
        {
            get
            {
                return _operationDateBegin;
            }
            set
            {
                // Query compares it with the day part of c.create_date, just as the pay dates are
                // compared with pay_date.
                _operationDateBegin = value;
                RaisePropertyChanged(() => OperationDateBegin);
            }
        }
        /// <summary>
        /// Get or set OperationDateEnd.
        /// </summary>
        public DateTime? OperationDateEnd
        {
            get
            {
                return _operationDateEnd;
            }
            set
            {
                _operationDateEnd = value;
                RaisePropertyChanged(() => OperationDateEnd);
            }
        }
        /// <summary>
        /// Get or set the AcceptType.
        /// </summary>
        public int? AcceptType
        {
            get
            {
                return _acceptType;
            }
            set
            {
                // Query compares it with c.accept_way for equality; null means no filter.
                _acceptType = value;
                RaisePropertyChanged(() => AcceptType);
            }
        }
        /// <summary>
        /// Get or set the DocumentNumber.
        /// </summary>
        public String DocumentNumber
        {
            get
            {
                return _documentNumber;
            }
            set
            {
                // Query uses it as an exact match on c.doc_num, so partial numbers find nothing.
                _documentNumber = value;
                RaisePropertyChanged(() => DocumentNumber);
            }
        }
        /// <summary>
        /// Get or set the ManagerName.
        /// </summary>
        public String ManagerName
        {
            get
            {
                return _managerName;
            }
            set
            {
                // Query matches this exactly against the cash-out row's manager_name, not the
                // account's manager_name used by the Q_Amount restriction.
                _managerName = value;
                RaisePropertyChanged(() => ManagerName);
            }
        }
        /// <summary>
        /// Get or set the Visible.
        /// </summary>
        public string Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                RaisePropertyChanged(() => Visible);
            }
        }
        /// <summary>
        /// Get or set the SaveData.
        /// </summary>
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                // Only a non-empty table turns Visible to "Visible". Null or an empty table leaves
                // it unchanged, so only Return collapses it again.
                if (_saveData !=null && _saveData.Rows.Count>0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged(() => Visible);
                }
                RaisePropertyChanged(() => SaveData);
            }
        }
        /// <summary>
        /// Get or set the dataTable.
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                // Replaced by the query worker, by KeepSelectedItem and by Return. The setter
                // raises a change even when the same table is assigned again, which
                // RemoveSelectedItem relies on.
                _dataTable = value;
                RaisePropertyChanged(() => DataTable);
            }
        }
        /// <summary>
        /// Get or set the row.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                // The current grid row; Detail reads its ID column.
                _row = value;
                RaisePropertyChanged(() => Row);
            }
        }
        #endregion

        #region 分页查询.

        /// <summary>
        /// Pager state. PageSize and CurrentPage feed the rownum bounds in Query, and Query
        /// recomputes TotalCount and TotalPage from the count query. Each setter below raises its
        /// notification only when the value actually changes.
        /// </summary>
        private int _pageSize;

        private int _currentPage;

        private int _totalPage;

        private int _totalCount;

        /// <summary>
        /// 每页显示数.
        /// </summary>
        public int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    RaisePropertyChanged(() => PageSize);
                }
            }
        }
        /// <summary>
        /// 当前页.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    RaisePropertyChanged(() => CurrentPage);
                }
            }
        }
        /// <summary>
        /// 总共页数.
        /// </summary>
        public int TotalPage
        {
            get
            {
                return _totalPage;
            }
            set
            {
                if (_totalPage != value)
                {
                    _totalPage = value;
                    RaisePropertyChanged(() => TotalPage);
                }
            }
        }
        /// <summary>
        /// 数据库获取总数.
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    RaisePropertyChanged(() => TotalCount);
                }
            }
        }


        /// <summary>
        /// Represents the command to first page.
        /// </summary>
        public DelegateCommand FirstPageCommand { get; private set; }

        /// <summary>
        /// Represents the command to previous page.
        /// </summary>
        public DelegateCommand PreviousPageCommand { get; private set; }

        /// <summary>
        /// Represents the command to next page.
        /// </summary>
        public DelegateCommand NextPageCommand { get; private set; }

        /// <summary>
        /// Represents the command to last page.
        /// </summary>
        public DelegateCommand LastPageCommand { get; private set; }

        /// <summary>
        /// Represents the command to select page size..
        /// </summary>
        public DelegateCommand SelectPageSizeCommand { get; private set; }
        /// <summary>
        /// 首页.
        /// </summary>
        private void FirstPageAction()
        {
            CurrentPage = 1;
            Query();
        }
        /// <summary>
        /// 上一页.
        /// </summary>
        private void PreviousPageAction()
        {
            // From page 1 this gives 0, which the next check turns back to 1, so the first page is
            // queried again.
            CurrentPage -= 1;
            if (CurrentPage == 0)
            {
                CurrentPage = 1;
            }
            Query();
        }
        /// <summary>
        /// 下一页.
        /// </summary>
        private void NextPageAction()
        {
            // Before any query TotalPage is 0, so the check is skipped and Query clamps the page
            // instead. With 3 pages, moving on from page 3 gives 4, which is set back to 3.
            CurrentPage += 1;
            if (TotalPage > 0 && CurrentPage > TotalPage)
            {
                CurrentPage = TotalPage;
            }
            Query();
        }
        /// <summary>
        /// 末页.
        /// </summary>
        private void LastPageAction()
        {
            // TotalPage is 0 until the first query has run, and the command does nothing until
            // then.
            if (TotalPage > 0)
            {
                CurrentPage = TotalPage;
                Query();
            }
        }
        /// <summary>
        /// Select page size.
        /// </summary>
        private void SelectPageSizeAction()
        {
            // After the page size changes, the old page number may lie past the new last page, so
            // the list restarts at page 1.
            FirstPageAction();
        }

        #endregion

        #region 选中.
        /// <summary>
        /// Keep selected item.
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                // Without a loaded table there is nothing to filter. Each row's IsSelected text
                // must parse with bool.Parse ("True" or "False", any case). Any other value, such
                // as the empty text of a DBNull, throws and is shown by the catch below.
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // 保留选中项
                var selectedRows = DataTable.AsEnumerable().Where(i =>bool.Parse(i["IsSelected"].ToString())).ToList();

                // Clone copies only the columns, so the new table holds just the selected rows,
                // and the unselected ones are dropped when it replaces DataTable.
                DataTable SelectData = DataTable.Clone();
                foreach (var row in selectedRows)
                {
                    // ItemArray copies the values into a new row, because a row that already
                    // belongs to one table cannot be added to another.
                    SelectData.Rows.Add(row.ItemArray);
                }
                DataTable = SelectData;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Remove selected item.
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
                // 移除选中项
                var selectedRows = DataTable.AsEnumerable().Where(i =>bool.Parse(i["IsSelected"].ToString())).ToList();

                // The selected rows were first copied into a list, so removing them here does not
                // change the sequence being enumerated.
                foreach (var row in selectedRows)
                {
                    DataTable.Rows.Remove(row);
                }
                // Assigning the same table back raises the DataTable notification again after the
                // rows were removed.
                DataTable = DataTable;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Save selected item.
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
                // 保留选中项
                var selectedRows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                // Unlike KeepSelectedItem, this leaves DataTable as it is. The selected rows go to
                // a new table in SaveData, whose setter turns Visible on when the table is not
                // empty.
                DataTable SelectData = DataTable.Clone();
                foreach(var row in selectedRows)
                {
                    SelectData.Rows.Add(row.ItemArray);
                }
                SaveData = SelectData;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            
        }
        /// <summary>
        /// return cancel save selected item.
        /// </summary>
        public void Return()
        {
            try
            {

                // The table is assigned, not copied, so later Keep or Remove steps on DataTable
                // also change SaveData. Before any SaveSelected, SaveData is null and DataTable
                // becomes null.
                DataTable = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

        #endregion

        /// <summary>
        /// 选择客户.
        /// </summary>
        private void SelectCustomer()
        {
            try
            {
                // AccountName changes only when the dialog closes with true, and no query runs
                // until the user asks for one.
                var window = new CustomerSelectWindow();
                if (window.ShowDialog() == true)
                {
                    AccountName = window.ClientName;
                }
            }
            catch (Exception exception)
            {
                System.Windows.MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// The newest query's worker; an older one that finishes later does not replace its rows.
        /// </summary>
        private BackgroundWorker _queryWorker;

        /// <summary>
        /// Represents the method to query.
        /// </summary>
        private void Query()
        {
            try
            {
                
                // Each filter appends one " and ..." clause with a positional ? and adds its value
                // to parameters, so the list order must follow the clause order. The count query
                // and the page query share the same condition and therefore the same list.
                var parameters = new List<object>();

                //表单验证
                var condition = string.Empty;
                if (!string.IsNullOrWhiteSpace(AccountName))
                {
                    condition += " and upper(a.name) like upper('%' || ? ||'%') ";
                    parameters.Add(AccountName);
                }
                if (PayDateBegin.HasValue)
                {
                    // trunc drops the time of pay_date, so rows are compared by day.
                    condition += " and trunc(c.pay_date) >= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                    parameters.Add(PayDateBegin);
                }
                if (PayDateEnd.HasValue)
                {
                    parameters.Add(PayDateEnd);
                    condition += " and trunc(c.pay_date) <= to_date(?,'yyyy-MM-dd   HH24:MI:SS')";
                }
                if (OperationDateBegin.HasValue)
                {
                    parameters.Add(OperationDateBegin);
                    condition += " and trunc(c.create_date) >= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                }
                if (OperationDateEnd.HasValue)
                {
                    parameters.Add(OperationDateEnd);
                    condition += " and trunc(c.create_date) <= to_date(?,'yyyy-MM-dd HH24:MI:SS')";
                }
                if (AcceptType.HasValue)
                {
                    parameters.Add(AcceptType);
                    condition += " and c.accept_way = ?";
                }
                if (!string.IsNullOrWhiteSpace(DocumentNumber))
                {
                    condition += " and c.doc_num = ?";
                    parameters.Add(DocumentNumber);
                }
                if (!string.IsNullOrWhiteSpace(ManagerName))
                {
                    condition += " and c.manager_name = ?";
                    parameters.Add(ManagerName);
                }
                if (!string.IsNullOrWhiteSpace(Amount))
                {
                    // A valid amount filters on the trimmed text. An invalid one clears Amount,
                    // which raises its change, and adds no filter.
                    if (Regex.IsMatch(Amount, NUM_REGEX))
                    {
                        condition += " and c.amount = ?";
                        parameters.Add(Amount.Trim());
                    }
                    else
                        Amount = null;
                }
                // With the Q_Amount permission, rows are further limited to accounts whose
                // manager_name equals the name in the saved login settings.
                if (UserPermition.HasPermition("Q_Amount"))
                {
                    var login = SerializeUtils.Get<LoginSettingModel>();
                    parameters.Add(login.Name);
                    condition += " and ( a.manager_name = ? )";
                }
                // "where 1 = 1" lets every filter clause start with "and", whether or not any
                // clause came before it.
                var countSql = string.Format(@"select count(*) as total_Count from t_cash_out c
                                      left join t_account a on a.id=c.account_id
                                where 1 = 1 {0} ",
                    condition);
                var countdict = DataRequest.QueryDictionary(countSql, parameters.ToArray());
                // Oracle returns the unquoted alias total_Count as TOTAL_COUNT, which is the key
                // read here; a null value counts as 0.
                TotalCount = Converter.Convert<int>(countdict["TOTAL_COUNT"] == null ? "0" : countdict["TOTAL_COUNT"]);//总记录数
                // Pages rounded up, so there is always at least one page. 45 rows at 20 per page
                // gives 3, 40 rows gives 2, and 0 rows gives 1.
                TotalPage = Math.Max(1, (TotalCount + PageSize - 1) / PageSize);//总页数
                // A page past the last is pulled back before the page query is built. For example,
                // page 5 becomes 2 when the filters now leave only 2 pages.
                if (CurrentPage > TotalPage)
                {
                    CurrentPage = TotalPage;//如果当前页数大于总页数，则当前页数为总页数
                }

                // The inner query orders rows by newest id and keeps rownum up to
                // PageSize*CurrentPage, and the outer query drops rn up to
                // PageSize*(CurrentPage-1). With PageSize 20 and CurrentPage 3, the result is rows
                // 41 to 60. The page numbers are formatted into the text, while filter values stay
                // parameters.
                var sql = string.Format(@"
                                     select * from (select aa.*,rownum as rn from (select c.id,
                                           c.account_id,
                                           a.name as account_name,
                                           nvl(c.amount,0.00) as amount,
                                           nvl(c.original_amount,c.amount) as original_amount,
                                           c.currency,
                                           c.accept_way,
                                           c.accept_no,
                                           c.accept_user,
                                           c.accept_bank,
                                           c.doc_num,
                                           c.description,
                                           c.manager_name,
                                           c.pay_account,
                                           c.pay_date,
                                           c.create_user,
                                           c.create_date,
                                           c.modify_user,
                                           c.modify_date,
                                           nvl(c.status,0) as status,
                                           c.memo
                                      from t_cash_out c
                                      left join t_account a on a.id=c.account_id
                                where 1 = 1 {0} order by c.id desc) aa where rownum<=({1}*{2}) ) 
                            where rn >{3}*({4}-1) ",
                    condition, PageSize, CurrentPage, PageSize, CurrentPage);

                if (!string.IsNullOrEmpty(sql))
                {
                    // A new worker runs for each query. It is stored in _queryWorker before it
                    // starts, so the completion check below can tell the newest one apart.
                    var worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // These run inside DoWork before the request, so the old rows are
                            // cleared as loading begins.
                            DataTable = null;
                            IsLoading = true;
                            // The selection commands below read an "IsSelected" column from each
                            // returned row.
                            // If the query throws, e.Result stays null. The completed handler then
                            // sets DataTable to null and still turns IsLoading off.
                            e.Result = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        // A completed worker that is no longer the newest is ignored, which leaves
                        // both the rows and IsLoading to the newer query.
                        if (sender != _queryWorker) return;
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    _queryWorker = worker;
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                // Errors while building the condition or running the count query are shown here;
                // errors in the page request are caught inside DoWork instead.
                System.Windows.MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Represents the method to create cash out.
        /// </summary>
        private void Create()
        {
            // Id is given a converted null rather than a row's ID. The list is queried again only
            // when the dialog returns true.
            var window = new CashOutInputWindow();
            (window.DataContext as CashOutInputViewModel).Id = Converter.Convert<long?>(null);
            if (window.ShowDialog() == true)
            {
                Query();
            }
        }

        /// <summary>
        /// Represents the method to detail cash out.
        /// </summary>
        private void Detail()
        {
            // Does nothing without a current row, or when its ID converts to null or -1. Otherwise
            // the input window opens with that ID, and a true dialog result reloads the current
            // page.
            if (Row != null)
            {
                var id = Converter.Convert<long?>(Row["ID"]);
                if (id != null && id != -1)
                {
                    var window = new CashOutInputWindow();
                    (window.DataContext as CashOutInputViewModel).Id = Converter.Convert<long?>(Row["ID"]);
                    if (window.ShowDialog() == true)
                    {
                        Query();
                    }
                }
            }
        }


        /// <summary>
        /// Represents the method to export.
        /// </summary>
        private void Export()
        {
            try
            {
                // A table with no columns counts as no query result; a table with columns but no
                // rows still goes on to export.
                if (DataTable == null || DataTable.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                    return;
                }

                // 导出模式.
                var model = new List<ExcelGridTextColumn>();
                // 操作日期
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.OperationDate"), "CREATE_DATE"));
                // 入账日期
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.PayOperationDate"), "PAY_DATE"));
                // 对方户名
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.ClientName"), "ACCOUNT_NAME"));
                // 接款方式
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.AcceptType"), "ACCEPT_WAY", new ExcelGridConverter(delegate(object value)
                {
                    // Each ACCEPT_WAY value is passed through ResourceUtils.Enum with the
                    // "AcceptType" key instead of being written as it is.
                    return ResourceUtils.Enum("AcceptType", value);
                })));
                // 出账金额.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.Amount"), "AMOUNT"));
                // 原币种金额.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.OriginalAmount"), "ORIGINAL_AMOUNT"));
                // 币种.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.Currency"), "CURRENCY"));
                // Each entry pairs a localized header with one of the upper-case column names
                // returned by the page query.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.DocNum"), "DOC_NUM"));
                // 单位客户.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.AcceptUser"), "ACCEPT_USER"));
                // 对方账号.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.AcceptNo"), "ACCEPT_NO"));
                // 对方行名.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.AcceptBank"), "ACCEPT_BANK"));
                // 摘要.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.Description"), "DESCRIPTION"));
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.PayAccount"), "PAY_ACCOUNT"));
                //客服人员.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.CashOut.List.ManagerName"), "MANAGER_NAME"));
                // 备注.
                model.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));

                // Only the rows now in DataTable are exported, which is the current page or
                // whatever Keep, Remove or Return left in it.
                ExportUtils.ToExcel(DataTable, model, Language.Get("Lang.CashOut.List.CashOut"));
            }
            catch (Exception exception)
            {
                System.Windows.MessageBox.Show(exception.Message);
            }
        }
    }
}
