/*
 * View model for a paged, filtered list of gateway payment records. Query turns the bound filter
 * properties into one SQL condition with ? placeholders, counts the matches, fixes TotalPage and
 * CurrentPage, then loads one page on a BackgroundWorker into DataTable. The paging commands
 * change CurrentPage and call Query. Keep, remove and save read each row's IsSelected column to
 * reshape DataTable, or to copy the chosen rows into SaveData, which Return shows again. Notify
 * posts the ids of selected rows to a notify endpoint and then runs Query again. The constructor
 * sets the notify button's visibility from a permission and sets the starting page size and page,
 * but it loads nothing.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using PAY.Client.Models;
using PAY.Client.Utils;
using PAY.Client.Views.Customer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using PAY.Client.Data;

namespace PAY.Client.ViewModels.Trading
{
    /// <summary>
    /// 网关查询
    /// </summary>
    internal class GatewayPaymentListViewModel : NotificationObject
    {
        /// <summary>
        /// Holds a visibility value (VisibilityModel.COLLAPSED or VISIBLE) that the constructor
        /// sets from a permission check, not a flag.
        /// </summary>
        private string _isHiddenNotifyCommand;

        /// <summary>
        /// 账户名称关键字
        /// </summary>
        private string _accountName;

        /// <summary>
        /// 订单号
        /// </summary>
        private string _tno;

        /// <summary>
        /// 状态
        /// </summary>
        private int? _status;

        /// <summary>
        /// 创建开始时间
        /// </summary>
        private DateTime? _createTimeBegin;

        /// <summary>
        /// 创建结束时间
        /// </summary>
        private DateTime? _createTimeEnd;

        /// <summary>
        /// 选中数据的备份
        /// </summary>
        private DataTable _saveData;

        /// <summary>
        /// 网关支付数据
        /// </summary>
        private DataTable _dataTable;

        /// <summary>
        /// 选中行
        /// </summary>
        private DataRowView _row;

        /// <summary>
        /// 每页大小
        /// </summary>
        private int _pageSize;

        /// <summary>
        /// 当前页码
        /// </summary>
        private int _currentPage;

        /// <summary>
        /// 总页码数
        /// </summary>
        private int _totalPage;

        /// <summary>
        /// 总记录数
        /// </summary>
        private int _totalCount;

        public DelegateCommand SaveSelectedCommand { get; private set; }

        public DelegateCommand ReturnCommand { get; private set; }

        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand SelectCustomerCommand { get; private set; }

        public DelegateCommand NotifyCommand { get; private set; }

        public DelegateCommand FirstPageCommand { get; private set; }

        public DelegateCommand PreviousPageCommand { get; private set; }

        public DelegateCommand NextPageCommand { get; private set; }

        public DelegateCommand LastPageCommand { get; private set; }

        public DelegateCommand SelectPageSizeCommand { get; private set; }

        /// <summary>
        /// True from the start of a page load until the newest worker completes.
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// Visibility text for the saved-selection area. The SaveData setter writes "Visible" and
        /// Return writes "Collapsed".
        /// </summary>
        private string _visible = "Collapsed";

        /// <summary>
        /// 回执查询
        /// </summary>
        public GatewayPaymentListViewModel()
        {

            // The notify command stays hidden unless the user holds the permission whose name
            // comes from the localized key.
            IsHiddenNotifyCommand = VisibilityModel.COLLAPSED;
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddReceipt")))
            {
                IsHiddenNotifyCommand = VisibilityModel.VISIBLE;
            }
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            QueryCommand = new DelegateCommand(Query);
            SelectCustomerCommand = new DelegateCommand(SelectCustomer);
            NotifyCommand = new DelegateCommand(Notify);
            FirstPageCommand = new DelegateCommand(FirstPageAction);
            PreviousPageCommand = new DelegateCommand(PreviousPageAction);
            NextPageCommand = new DelegateCommand(NextPageAction);
            LastPageCommand = new DelegateCommand(LastPageAction);
            SelectPageSizeCommand = new DelegateCommand(SelectPageSizeAction);
            // The default page size is the second entry of EnumProvider's page-size list. It must
            // be non-zero, because Query divides by PageSize.
            PageSize = new EnumProvider().PageNumber[1].Value.Value;
            // Only page 1 is set here. Rows appear once a query or paging command calls Query.
            CurrentPage = 1;
        }

        /// <summary>
        /// Bound by the view to show or hide the notify command. It raises a change on every set,
        /// even when the value is unchanged.
        /// </summary>
        public string IsHiddenNotifyCommand
        {
            get { return _isHiddenNotifyCommand; }
            set
            {
                _isHiddenNotifyCommand = value;
                RaisePropertyChanged("IsHiddenNotifyCommand");
            }
        }

        /// <summary>
        /// Keyword matched in Query, with case ignored, against both the account name and the
        /// account number. SelectCustomer can also fill it.
        /// </summary>
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                RaisePropertyChanged("AccountName");
            }
        }

        public string Tno
        {
            get { return _tno; }
            set
            {
                _tno = value;
                RaisePropertyChanged("Tno");
            }
        }

        /// <summary>
        /// Null means no status filter. Otherwise Query keeps only rows whose status equals this
        /// value.
        /// </summary>
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// The begin and end dates are compared against the day part of each record's create date,
        /// so both bounds are inclusive.
        /// </summary>
        public DateTime? CreateTimeBegin
        {
            get { return _createTimeBegin; }
            set
            {
                _createTimeBegin = value;
                RaisePropertyChanged("CreateTimeBegin");
            }
        }

        public DateTime? CreateTimeEnd
        {
            get { return _createTimeEnd; }
            set
            {
                _createTimeEnd = value;
                RaisePropertyChanged("CreateTimeEnd");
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

        /// <summary>
        /// The SaveData setter writes the backing field and raises "Visible" itself, without going
        /// through this setter.
        /// </summary>
        public string Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }
        /// <summary>
        /// 选中数据的备份
        /// </summary>
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                // The area is only ever shown here. A null or empty table leaves Visible as it
                // was; it is not collapsed.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }

        /// <summary>
        /// 网关支付表格
        /// </summary>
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
        /// 选中行
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        /// <summary>
        /// 每页大小
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                // The paging properties raise a change only when the value differs, so setting the
                // same page number causes no rebinding.
                if (_pageSize != value)
                {
                    _pageSize = value;
                    RaisePropertyChanged("PageSize");
                }
            }
        }

        /// <summary>
        /// 当前页码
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

        /// <summary>
        /// 总页数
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

        /// <summary>
        /// 总数
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    RaisePropertyChanged("TotalCount");
                }
            }
        }

        /// <summary>
        /// 首页
        /// </summary>
        private void FirstPageAction()
        {
            CurrentPage = 1;
            Query();
        }
        /// <summary>
        /// 前一页
        /// </summary>
        private void PreviousPageAction()
        {
            // The decrement goes through the setter. On page 1 it briefly makes 0 and is pulled
            // back to 1, so Query just reloads page 1.
            CurrentPage--;
            if (CurrentPage == 0)
            {
                CurrentPage = 1;
            }
            Query();
        }

        /// <summary>
        /// 后一页
        /// </summary>
        private void NextPageAction()
        {
            CurrentPage++;
            // TotalPage is 0 before the first query, so there is no clamp here then. In that case
            // Query clamps CurrentPage once it has counted rows.
            if (TotalPage > 0 && CurrentPage > TotalPage)
            {
                CurrentPage = TotalPage;
            }
            Query();
        }

        /// <summary>
        /// 末页
        /// </summary>
        private void LastPageAction()
        {
            // Does nothing until a query has set TotalPage. After any query TotalPage is at least
            // 1.
            if (TotalPage > 0)
            {
                CurrentPage = TotalPage;
                Query();
            }
        }

        /// <summary>
        /// 页码大小
        /// </summary>
        private void SelectPageSizeAction()
        {
            // A new page size changes every row offset, so paging restarts at page 1 with the size
            // already bound to PageSize.
            FirstPageAction();
        }



        private void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // Each IsSelected value is parsed from its string form. Anything other than a true
                // or false text throws, and the catch shows the message.
                List<DataRow> selectedRows = DataTable.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString()))
                    .ToList();

                // Clone copies only the columns. Values are copied through ItemArray into new
                // rows, because a DataRow belongs to a single table. Unselected rows leave the
                // view only, not the database.
                DataTable data = DataTable.Clone();
                foreach (DataRow r in selectedRows)
                {
                    data.Rows.Add(r.ItemArray);
                }

                DataTable = data;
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

                // The matches go into a list first, so removing rows does not change Rows while it
                // is still being enumerated.
                List<DataRow> selectedRows = DataTable.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString()))
                    .ToList();

                foreach (DataRow r in selectedRows)
                {
                    DataTable.Rows.Remove(r);
                }

                // Assigning the same table back raises PropertyChanged, so bindings refresh after
                // the in-place removals.
                DataTable = DataTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 保存选中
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

                List<DataRow> selectedRows = DataTable.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString()))
                    .ToList();

                // Same copy as KeepSelectedItem, but stored in SaveData. A non-empty copy also
                // shows the saved area through the setter.
                DataTable data = DataTable.Clone();
                foreach (DataRow r in selectedRows)
                {
                    data.Rows.Add(r.ItemArray);
                }

                SaveData = data;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 返回
        /// </summary>
        public void Return()
        {
            try
            {
                // After this, DataTable and SaveData are the same object, so a later
                // RemoveSelectedItem also removes rows from SaveData. If nothing was saved,
                // DataTable becomes null.
                DataTable = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The newest query's worker; an older one that finishes later does not replace its rows.
        /// </summary>
        private BackgroundWorker _queryWorker;

        private void Query()
        {
            try
            {
                // Values must be added in the same order as the ? placeholders appended to
                // where. The same where text and the same argument array are used for both the
                // count query and the page query.
                List<dynamic> queryArgs = new List<dynamic>();
                // Both SQL texts add where after "where 1=1", so each filter can begin with "and".
                string where = "";
                if (!String.IsNullOrWhiteSpace(AccountName))
                {
                    where += " and ( upper(t2.name) like upper('%' || ? ||'%') or  upper(t2.account) like upper('%' || ? ||'%'))";
                    // Added twice because the condition has two placeholders, one for the name and
                    // one for the account.
                    queryArgs.Add(AccountName);
                    queryArgs.Add(AccountName);
                }
                if (this.CreateTimeBegin.HasValue)
                {
                    where += " and trunc(p.create_date) >= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                    queryArgs.Add(this.CreateTimeBegin);
                }

                if (this.CreateTimeEnd.HasValue)
                {
                    where += " and trunc(p.create_date) <= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                    queryArgs.Add(this.CreateTimeEnd);
                }

                if (!string.IsNullOrWhiteSpace(Tno))
                {
                    where += " and upper(p.tno) like upper('%' || ? ||'%') ";
                    queryArgs.Add(this.Tno);
                }
                if (Status.HasValue)
                {
                    where += " and p.status = ? ";
                    queryArgs.Add(this.Status);
                }     
                // Under Q_Amount, only accounts managed by the logged-in user are listed. The user
                // name is read from the serialized login settings. Its value is added before its
                // text, but it is still the last placeholder.
                if (UserPermition.HasPermition("Q_Amount"))
                {
                    LoginSettingModel user = SerializeUtils.Get<LoginSettingModel>();
                    queryArgs.Add(user.Name);
                    where += " and ( t2.manager_name = ? )";
                }
                string sqlCount = $@"select count(*) as total_Count from t_gateway_payment p
                                    left join t_account t2
                                                  on p.pay_account = t2.account
                                     where 1=1  {where} ";

                Dictionary<string, dynamic> dict = DataRequest.QueryDictionary(sqlCount, queryArgs.ToArray());
                // The count comes back under the upper-case key TOTAL_COUNT. A null value counts
                // as 0 rows.
                TotalCount = Converter.Convert<int>(dict["TOTAL_COUNT"] == null ? "0" : dict["TOTAL_COUNT"]);
                // Pages rounded up. Example: 45 rows at 20 per page gives 3 pages, 40 gives 2.
                // With no rows it gives 1, so CurrentPage is never pulled below 1.
                TotalPage = Math.Max(1, (TotalCount + PageSize - 1) / PageSize);
                // When new filters shrink the result, this pulls an out-of-range page back to the
                // last page. For example, page 5 with only 2 pages left becomes page 2.
                if (CurrentPage > TotalPage)
                {
                    CurrentPage = TotalPage;
                }

                // Oracle rownum paging, newest id first. The inner query keeps the first
                // PageSize*CurrentPage rows and the outer one drops the first
                // PageSize*(CurrentPage-1). For example, size 20 and page 3 give rows 41–60. Page
                // values are interpolated integers, so the only placeholders are those in where.
                string sql = $@"
               select * from (select aa.*,rownum as rn from (
                               select 
                                    p.id,
                                    p.app_id,
                                    p.pay_account as account,
                                    t2.name    as account_name,
                                    p.tno,
                                    p.order_no,
                                    p.order_url,
                                    p.info,
                                    p.notify_url,
                                    p.url_return,
                                    p.sign,
                                    p.status,
                                    p.memo,
                                    p.create_user,
                                    p.create_date,
                                    p.modify_user,
                                    p.modify_date
                                    from t_gateway_payment p
                                    left join t_account t2
                                                  on p.pay_account = t2.account
                                     where 1=1  {where}
                                    order by p.id  desc
                              )aa where rownum<=({PageSize}*{CurrentPage}) ) where rn >{PageSize}*({CurrentPage}-1) ";

                // The interpolated string is never empty here, so a worker always starts.
                if (!String.IsNullOrEmpty(sql))
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // Runs on the worker thread. It clears the grid and sets the loading
                            // flag before the request. If the request throws, the message is shown
                            // from here, e.Result stays null and the grid is left empty.
                            DataTable = null;
                            IsLoading = true;
                            e.Result = DataRequest.Query(sql, queryArgs.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        // Results from a superseded worker are dropped, so quick paging cannot
                        // show an older page over a newer one.
                        if (sender != _queryWorker) return;
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    // Stored before RunWorkerAsync, so this worker is already the current one when
                    // its completion handler checks.
                    _queryWorker = bw;
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void SelectCustomer()
        {
            try
            {
                // Only fills the account keyword after the dialog is confirmed. No query runs
                // until the user asks for one.
                CustomerSelectWindow window = new CustomerSelectWindow();
                if (window.ShowDialog() == true)
                {
                    this.AccountName = window.ClientName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Notify()
        {
            try
            {
                // The selected rows are read twice, once for ids and once for statuses, in the
                // same row order. If DataTable is null, this throws and the catch shows the
                // message.
                List<string> idList = DataTable.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString()))
                    .Select(i => i["ID"].ToString()).ToList();
                if (idList.Count > 0)
                {
                    List<int?> receiptStateList = DataTable.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString()))
                    .Select(i => Converter.Convert<int?>(i["STATUS"])).ToList();
                    foreach (var receiptState in receiptStateList)
                    {
                        // A single selected row with a status other than 1 blocks the whole
                        // request. Rows whose status is null pass the check.
                        if (receiptState != null && receiptState != 1)
                        {
                            MessageBox.Show(Language.Get("Lang.Msg.GatewayPayment.1"));
                            return;
                        }
                    }

                    MessageBoxResult mbr = MessageBox.Show(Language.Get("Lang.ConfirmNotifySelected"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (mbr == MessageBoxResult.OK)
                    {
                        List<dynamic> ids = new List<dynamic>();
                        foreach (var id in idList)
                        {
                            // Each id is wrapped in its own object, so two ids 5 and 7 serialize
                            // as [{"id":5},{"id":7}].
                            Dictionary<string, long> temp = new Dictionary<string, long>();
                            temp.Add("id", long.Parse(id.ToString()));
                            ids.Add(temp);
                        }
                        string postData = JsonConvert.SerializeObject(ids);
                        Result<int?> r = DataRequest.Post<int?>("/gatewayPayment/notify", postData, 60000, true);
                        // Only a "success" status counts as done. Any other status shows the
                        // failure text followed by the server's message.
                        if (r.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.DoSuccess"));
                            // Reloads with the current filters and page, so the changed statuses
                            // show on the same page.
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DoFailed") + " " + r.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
