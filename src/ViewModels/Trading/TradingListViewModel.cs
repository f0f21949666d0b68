/*
 * Runs a trading-history search screen. The filter fields become a parameterized Oracle where
 * clause, which is used first to count the matching rows and then to fetch one page on a
 * background worker into DataTable. The paging commands move CurrentPage and call Query again, and
 * Query clamps CurrentPage against the page count it computes. The keep, remove and save commands
 * act on the rows checked in the IsSelected column. Save copies the checked rows into SaveData,
 * which reveals a panel through Visible, and Return puts SaveData back as the grid. Export takes
 * its column list from saved column settings, or from a fixed default list, and opens an export
 * window on the current DataTable.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using NLog;
using PAY.Client.Models;
using PAY.Client.Models.Settings;
using PAY.Client.Utils;
using PAY.Client.Views;
using PAY.Client.Views.Customer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Text.RegularExpressions;
using Export;
using PAY.Client.Data;

namespace PAY.Client.ViewModels.Trading
{
    /// <summary>
    /// Every bound property raises PropertyChanged under its own name, so a setter is what
    /// refreshes the view; assigning the backing field alone does not.
    /// </summary>
    public class TradingListViewModel : NotificationObject
    {
        /// <summary>
        /// Copies the checked rows into SaveData and leaves DataTable unchanged.
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }

        public DelegateCommand ReturnCommand { get; private set; }


        /// <summary>
        /// Keep replaces DataTable with only the checked rows, and remove deletes the checked rows
        /// from it; neither one queries the database again.
        /// </summary>
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand SelectCustomerCommand { get; private set; }

        //改属性当调用的时候要导出的
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }


        /// <summary>
        /// Each paging command ends by calling Query, except LastPageCommand, which does nothing
        /// while TotalPage is 0.
        /// </summary>
        public DelegateCommand FirstPageCommand { get; private set; }
        public DelegateCommand PreviousPageCommand { get; private set; }
        public DelegateCommand NextPageCommand { get; private set; }
        public DelegateCommand LastPageCommand { get; private set; }
        /// <summary>
        /// Goes back to page 1 and queries again, so a newly chosen PageSize takes effect from the
        /// first page.
        /// </summary>
        public DelegateCommand SelectPageSizeCommand { get; private set; }

        /// <summary>
        /// Raw text typed by the user; Query turns it into a filter only when it matches NUM_REGEX,
        /// and clears it otherwise.
        /// </summary>
        private string _amount;

        /// <summary>
        /// Set to true inside the worker before the database call and set back to false when the
        /// newest worker completes.
        /// </summary>
        private bool _isLoading = false;

        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        /// <summary>
        /// Wires each command to its private handler.
        /// </summary>
        public TradingListViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SelectCustomerCommand = new DelegateCommand(SelectCustomer);
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            FirstPageCommand = new DelegateCommand(FirstPageAction);
            PreviousPageCommand = new DelegateCommand(PreviousPageAction);
            NextPageCommand = new DelegateCommand(NextPageAction);
            LastPageCommand = new DelegateCommand(LastPageAction);
            SelectPageSizeCommand = new DelegateCommand(SelectPageSizeAction);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);

            // Paging starts on page 1 with the default page size.
            PageSize = new EnumProvider().PageNumber[1].Value.Value;
            // Set after PageSize. The setter raises only on a change, so going from 0 to 1
            // notifies the view.
            CurrentPage = 1;

        }

        /// <summary>
        /// 交易金额
        /// </summary>
        public string Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                _amount = value;
                RaisePropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Drives the loading indicator while a page query is running.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private string _accountName;

        /// <summary>
        /// 账户名称
        /// </summary>
        public string AccountName
        {
            get
            {
                return _accountName;
            }
            set
            {
                _accountName = value;
                RaisePropertyChanged("AccountName");
            }
        }

        private DateTime? _tradingDateBegin;

        /// <summary>
        /// 交易日期（始）
        /// </summary>
        public DateTime? TradingDateBegin
        {
            get
            {
                return _tradingDateBegin;
            }
            set
            {
                _tradingDateBegin = value;
                RaisePropertyChanged("TradingDateBegin");
            }
        }

        private DateTime? _tradingDateEnd;

        /// <summary>
        /// 交易日期（末）
        /// </summary>
        public DateTime? TradingDateEnd
        {
            get
            {
                return _tradingDateEnd;
            }
            set
            {
                _tradingDateEnd = value;
                RaisePropertyChanged("TradingDateEnd");
            }
        }

        /// <summary>
        /// A null value means no type filter; otherwise the value is compared with
        /// t.transaction_type.
        /// </summary>
        private int? _tradingType;
        /// <summary>
        /// 交易类型
        /// </summary>
        public int? TradingType
        {
            get
            {
                return _tradingType;
            }
            set
            {
                _tradingType = value;
                RaisePropertyChanged("TradingType");
            }
        }

        private string _id;

        /// <summary>
        /// 交易编号
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        private string _referenceNo;

        /// <summary>
        /// 参考号
        /// </summary>
        public string ReferenceNo
        {
            get
            {
                return _referenceNo;
            }
            set
            {
                _referenceNo = value;
                RaisePropertyChanged("ReferenceNo");
            }
        }

        /// <summary>
        /// The rows shown in the grid. Query results include an IsSelected column, which
        /// IsSelectAll and the selection commands read and write.
        /// </summary>
        private DataTable _dataTable;

        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        /// <summary>
        /// Holds a visibility name as text. It starts as "Collapsed", SaveData switches it to
        /// "Visible", and Return sets it back.
        /// </summary>
        private string _visible = "Collapsed";

        public string Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        private DataTable _saveData;

        public DataTable SaveData
        {
            get
            {
                return _saveData;
            }
            set
            {
                _saveData = value;
                // Only a table with rows reveals the panel. A null or empty SaveData leaves
                // Visible unchanged, so an empty save does not hide a panel that is already shown.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }

        private DataRowView _row;
      

        /// <summary>
        /// The grid's current row, kept only for binding.
        /// </summary>
        public DataRowView Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        private bool? _IsSelectAll = false;
        /// <summary>
        /// A null (indeterminate) value leaves every row unchanged, as does a missing table; true
        /// or false is written into each row's IsSelected.
        /// </summary>
        public bool? IsSelectAll
        {
            get
            {
                return _IsSelectAll;
            }
            set
            {
                _IsSelectAll = value;
                if (_IsSelectAll.HasValue && DataTable != null)
                {
                    foreach (DataRow item in DataTable.Rows)
                    {
                        item["IsSelected"] = value;
                    }
                }

                RaisePropertyChanged("IsSelectAll");
            }
        }

        private int _pageSize;
        /// <summary>
        /// 分页大小
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                // Setting the same value again raises no notification; this holds for all four
                // paging properties.
                if (_pageSize != value)
                {
                    _pageSize = value;
                    RaisePropertyChanged("PageSize");
                }
            }
        }

        private int _currentPage;
        /// <summary>
        /// 当前的页数
        /// </summary>
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    RaisePropertyChanged("CurrentPage");
                }
            }
        }

        private int _totalPage;

        /// <summary>
        ///总共的页数
        /// </summary>
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                if (_totalPage != value)
                {
                    _totalPage = value;
                    RaisePropertyChanged("TotalPage");
                }
            }
        }

        private int _totalCount;
        /// <summary>
        /// 记录总条数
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
                    RaisePropertyChanged("TotalCount");
                }
            }
        }


        #region 点击翻页按钮
        private void FirstPageAction()
        {
            CurrentPage = 1;
            Query();
        }

        private void PreviousPageAction()
        {
            // From page 1 this gives 0, which is put back to 1, so the first page is queried
            // again.
            CurrentPage = CurrentPage - 1;
            if (CurrentPage == 0)
            {
                CurrentPage = 1;
            }

            Query();
        }

        private void NextPageAction()
        {
            CurrentPage = CurrentPage + 1;
            // Before the first count, TotalPage is 0 and there is no upper bound here; Query
            // clamps CurrentPage after it counts.
            if (TotalPage>0 && CurrentPage > TotalPage)
            {
                CurrentPage = TotalPage;
            }
            Query();
        }

        private void LastPageAction()
        {
            // Without a count there is no known last page, so nothing happens.
            if (TotalPage > 0)
            {
                CurrentPage = TotalPage;
                Query();
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds DataTable from only the checked rows and drops all the others.
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    // A search must come before any selection work.
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));

                    return;
                }

                // IsSelected is read as text and parsed. Any value other than "True" or "False"
                // (ignoring case and surrounding spaces) throws a FormatException, which the catch
                // below shows, and the table is left as it was.
                List<DataRow> selectedRows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                // Clone copies only the schema, and adding ItemArray copies the values, so the new
                // rows belong to the new table and the old table is not changed.
                DataTable newTable = DataTable.Clone();
                foreach (DataRow row in selectedRows)
                {
                    newTable.Rows.Add(row.ItemArray);
                }

                DataTable = newTable;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void RemoveSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));

                    return;
                }

                // The matches are collected into a list first, so rows are not removed while the
                // table is being enumerated.
                List<DataRow> selectedRows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                foreach (DataRow row in selectedRows)
                {
                    DataTable.Rows.Remove(row);
                }

                // Reassigns the same instance only to raise PropertyChanged, so the grid redraws
                // after the removals.
                DataTable = DataTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Works like KeepSelectedItem but puts the copy into SaveData, whose setter may reveal the
        /// saved panel.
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

                List<DataRow> selectedRows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                DataTable newTable = DataTable.Clone();
                foreach (DataRow row in selectedRows)
                {
                    newTable.Rows.Add(row.ItemArray);
                }

                SaveData = newTable;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Return()
        {
            try
            {
                // If nothing was saved, SaveData is null and the grid becomes empty.
                DataTable = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// 点击gotoPages按钮事件
        /// </summary>
        private void SelectPageSizeAction()
        {
            // Switching page size always restarts at page 1 so the old page number cannot fall
            // past the end.
            FirstPageAction();
        }

        /// <summary>
        /// The newest query's worker; an older one that finishes later does not replace its rows.
        /// </summary>
        private BackgroundWorker _queryWorker;

        /// <summary>
        /// 根据条件搜索
        /// </summary>
        private void Query()
        {
            try
            {
                // Each condition starts with " and " so it can follow the fixed "where 1 = 1" in
                // both SQL statements.
                string where = "";

                // The values are bound positionally, so their order must match the order of the ?
                // placeholders in where. Each block appends its text and its value together, which
                // keeps the two aligned.
                List<object> paraList = new List<object>();
                #region

                if (!string.IsNullOrWhiteSpace(AccountName))
                {
                    where += " and t1.name = ?";

                    paraList.Add(AccountName);
                }

                // A DateTime value is bound to a to_date placeholder, and trunc drops the time
                // from create_date, so both ends of the range compare whole days.
                if (TradingDateBegin.HasValue)
                {
                    paraList.Add(TradingDateBegin);
                    where += " and trunc(t.create_date) >= to_date(?,'yyyy-MM-dd HH24:MI:SS')";
                }

                if (TradingDateEnd.HasValue)
                {
                    paraList.Add(TradingDateEnd);
                    where += " and trunc(t.create_date) <= to_date(?,'yyyy-MM-dd HH24:MI:SS')";
                }

                if (TradingType.HasValue)
                {
                    paraList.Add(TradingType);
                    where += " and t.transaction_type = ?";
                }
                if (!string.IsNullOrWhiteSpace(Id))
                {
                    where += " and t.id = ?";

                    paraList.Add(Id);
                }

                if (!string.IsNullOrWhiteSpace(ReferenceNo))
                {
                    List<string> strIN = new List<string>();
                    // Splits on CRLF only. Blank lines are skipped and each entry is trimmed, so
                    // "A1\r\n\r\n B2 " gives A1 and B2. Lines separated by a bare "\n" stay as one
                    // entry.
                    string[] sArray = Regex.Split(ReferenceNo, "\\r\\n", RegexOptions.IgnoreCase);
                    foreach (var i in sArray)
                    {
                        if (i.ToString().Trim().Equals(""))
                        {
                            continue;
                        }
                        else
                        {
                            strIN.Add(i.ToString().Trim());
                        }
                    }
                    where += " and (" + SqlUtils.getOracleSQLIn(strIN, "t.reference_no") + ")";
                }

                if (!string.IsNullOrWhiteSpace(Amount))
                {
                    // Allows a positive integer with no leading zero, or a decimal with one or two
                    // fraction digits: "12", "12.5" and "0.05" match, while "0", "012" and "1.234"
                    // do not. The match runs on the untrimmed text, so surrounding spaces make it
                    // fail.
                    if (Regex.IsMatch(Amount, NUM_REGEX))
                    {
                        where += " and t.amount = ?";
                        paraList.Add(Amount.Trim());
                    }
                    else
                    {
                        // Clearing the field through the property empties the text box and drops
                        // the amount filter for this query.
                        Amount = null;
                    }
                    
                }

                
                //  权限控制，经理可查看
                if (UserPermition.HasPermition("Q_Amount"))
                {
                    // A user with the Q_Amount permission sees only the accounts whose
                    // manager_name equals the logged-in name.
                    LoginSettingModel user = SerializeUtils.Get<LoginSettingModel>();
                    paraList.Add(user.Name);
                    where += " and ( t1.manager_name = ? )";
                }
                #endregion

                // Uses the same joins and where clause as the page query, so TotalCount and the
                // page rows describe the same set.
                string sql_count =$@"select count(*) as total_Count from t_transaction_history t
                     left join t_account t1
                        on t.account_id = t1.id 
                     left join t_account t2 on t.other_account_id = t2.id 
                     where 1 = 1  { where } ";

                var dic = DataRequest.QueryDictionary(sql_count, paraList.ToArray());

                // Oracle returns the unquoted alias in upper case, so the key is TOTAL_COUNT; a
                // null count is read as 0.
                TotalCount = Converter.Convert<int>(dic["TOTAL_COUNT"] == null ? "0" : dic["TOTAL_COUNT"]);

                // Pages rounded up: 45 rows at 20 per page gives 3, 40 rows gives 2, and 0 rows
                // gives 1. So TotalPage is never 0 after a count.
                TotalPage = Math.Max(1, (TotalCount + PageSize - 1) / PageSize);
                // Keeps the page inside the new result. For example, on page 5 a narrower filter
                // that yields 2 pages moves the view to page 2.
                if (CurrentPage > TotalPage)
                {
                    CurrentPage = TotalPage;
                }

                // Oracle rownum paging. The inner query orders by the numeric id, newest first,
                // and keeps rows up to PageSize*CurrentPage; the outer query drops the first
                // PageSize*(CurrentPage-1). With PageSize 20 and page 3 this returns rows 41 to
                // 60. Only the int page values are inlined, and the filter values stay as
                // parameters. AccountType maps the last five characters of the account to a wallet
                // label and falls back to a default label.
                string sql = $@"
                    select * from (select aa.*,rownum as rn from (select t.id,
                           t.account_id,
                           t1.account,
                           t.amount,
                           t1.name as account_name,
                           t1.memo as accountMemo,
                           t.before_amount,
                           t.after_amount,
                           t.other_account_id,
                            nvl(t2.name,t1.name) as other_account_name,
                           t.transaction_type,
                           t.create_user,
                           t.create_date,
                           t.memo,
                           t.reference_no,
                           decode(substr(t1.account,-5),'ssend', '海外仓发货费专项钱包', 'orage','仓储费专项钱包','zzeub','专款专用钱包','nsure','保险费专项钱包','_1103','1103专项钱包','erate','操作费钱包','主钱包') as AccountType
                      from t_transaction_history t
                     left join t_account t1
                        on t.account_id = t1.id 
                     left join t_account t2 on t.other_account_id = t2.id 
                     where 1 = 1  { where } order by  to_number(t.id) desc) aa where rownum<=({PageSize}*{CurrentPage}) ) where rn >{PageSize}*({CurrentPage}-1) ";

                if (!string.IsNullOrEmpty(sql))
                {
                    // Each query gets its own worker, so several can be running at the same time.
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // Empties the grid and shows the loading state before the database
                            // call starts.
                            DataTable = null;
                            IsLoading = true;
                            // The page rows come back with the IsSelected column added, starting
                            // as false, which the selection commands rely on.
                            e.Result = DataRequest.Query(sql, paraList.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        catch (Exception ex)
                        {
                            // On failure e.Result is never set, so the completion handler later
                            // receives null.
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };

                    backgroundWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        // Ignores any worker that is not the most recent one, so a slow earlier
                        // query cannot overwrite newer rows or clear the loading flag.
                        if (sender != _queryWorker) return;

                        // A failed query leaves a null result here, so the grid stays empty.
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };

                    // Stored before the worker starts, so the completion check always compares
                    // against this worker.
                    _queryWorker = backgroundWorker;
                    backgroundWorker.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 选择客户选择框
        /// </summary>
        private void SelectCustomer()
        {
            try
            {
                // AccountName changes only when the dialog returns true; choosing a customer does
                // not start a search.
                CustomerSelectWindow window = new CustomerSelectWindow();
                if (window.ShowDialog() == true)
                {
                    AccountName = window.ClientName;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }

        }

        /// <summary>
        /// 导出查询界面
        /// </summary>
        /// <param name="grid"></param>

        private void Export(DataGrid grid)
        {
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.QueryEmpty"));
            }
            else
            {
                // The grid's id attached property selects which saved column layout to use.
                string id = (string)grid.GetValue(Ext.ColumnManager.IdProperty);

                ColumnSettingModel columnSetting = SerializeUtils.Deserialize<ColumnSettingModel>();
                List<Column> columns = new List<Column>();

                // When there are no saved settings, no id, or no entry for this grid, the list
                // stays empty and the default columns below are used.
                if (columnSetting != null && id != null)
                {
                    if (columnSetting.Setting.ContainsKey(id))
                    {
                        columns = columnSetting.Setting[id];
                    }
                }

                List<ExcelGridTextColumn> gridColumns = new List<ExcelGridTextColumn>();
                foreach (var item in columns)
                {
                    // The trading-type column gets a converter that turns the stored code into its
                    // enum text through ResourceUtils.
                    if (item.Header.Equals(Language.Get("Lang.TradingType")))
                    {
                        gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TradingType"), "TRANSACTION_TYPE", new ExcelGridConverter(
                                    delegate (Object value)
                                    {
                                        return ResourceUtils.Enum("TradingType", value);
                                    }
                                )));
                    }
                    else
                    {
                        gridColumns.Add(new ExcelGridTextColumn(item.Header, item.Path));
                    }

                }
                if (gridColumns.Count.Equals(0))
                {
                    if (DataTable == null || DataTable.Columns.Count == 0)
                    {
                        System.Windows.MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                        return;
                    }

                    // These paths match the upper-case names Oracle gives the select list, so for
                    // example the accountMemo alias becomes ACCOUNTMEMO.
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TradingTime"), "CREATE_DATE"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TradingNumber"), "ID"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "ACCOUNT_NAME"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.PayAccount"), "ACCOUNT"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.AccountType"), "ACCOUNTTYPE"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.AccountMemo"), "ACCOUNTMEMO"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Amount"), "AMOUNT"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Balance"), "AFTER_AMOUNT"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TradingType"), "TRANSACTION_TYPE", new ExcelGridConverter(
                                    delegate (Object value)
                                    {
                                        return ResourceUtils.Enum("TradingType", value);
                                    }
                                )));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.otherAccountName"), "OTHER_ACCOUNT_NAME"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFERENCE_NO"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
                    gridColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Creator"), "CREATE_USER"));
                }

                // Opened without blocking, and handed the current DataTable, which is the loaded
                // page after any keep or remove.
                var dlg = new ExportWindow();
                (dlg.DataContext as ExportViewModel).DataSouce = DataTable;
                (dlg.DataContext as ExportViewModel).Columns = gridColumns;
                (dlg.DataContext as ExportViewModel).Name = Language.Get("Lang.Tilte.TransactionRecord");
                dlg.Show();

            }
        }

        /// <summary>
        /// A positive amount: either an integer with no leading zero, or an integer or "0" followed
        /// by one or two decimal places.
        /// </summary>
        private static string NUM_REGEX = @"^(([1-9][0-9]*)|(([0]\.\d{1,2}|[1-9][0-9]*\.\d{1,2})))$";
    }
}
