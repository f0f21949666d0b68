/*
 * Backs a customer account list screen with filter fields, paging state and commands that a view
 * binds to. Query turns the filters into one where clause with positional parameters. It runs a
 * count query on the calling thread to set TotalCount and TotalPage and to pull CurrentPage back
 * into range, then loads one page of rows on a BackgroundWorker. The paging commands change
 * CurrentPage and call Query, and Create and Update call Query again when their dialog returns
 * true. Export writes the table that is currently loaded to Excel, and the constructor sets three
 * visibility strings from the user's permissions.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PAY.Client.Views.Customer;
using PAY.Client.Utils;
using PAY.Client.Models;
using PAY.Client.Views;
using Export;
using PAY.Client.Data;

namespace PAY.Client.ViewModels.Customer
{

    public class CustomerListViewModel : NotificationObject
    {
        #region 权限
        /// <summary>
        /// Visibility string for the add button; the constructor starts it at COLLAPSED and sets it
        /// to VISIBLE only when the user has the matching permission.
        /// </summary>
        private string _isHiddenAddCommand;
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                RaisePropertyChanged("IsHiddenAddCommand");
            }
        }
        private string _isHiddenUpdateCommand;
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }

        private string _isHiddenExportCommand;
        public string IsHiddenExportCommand
        {
            get { return _isHiddenExportCommand; }
            set
            {
                _isHiddenExportCommand = value;
                RaisePropertyChanged("IsHiddenExportCommand");
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// Holds only the rows of the current page, not every match, and Export writes exactly
        /// these rows.
        /// </summary>
        DataTable _dataTable;

        /// <summary>
        /// The selected grid row; Update reads its ID and AUTH_ID columns to choose the record to
        /// edit.
        /// </summary>
        DataRowView _row;

        /// <summary>
        /// True while a page fetch is running; only the completion handler of the newest worker
        /// sets it back to false.
        /// </summary>
        private bool _isLoading = false;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        public DelegateCommand SelectCommand { get; private set; }

        public DelegateCommand CreateCommand { get; private set; }

        public DelegateCommand UpdateCommand { get; private set; }

        public DelegateCommand ExportCommand { get; private set; }

        public DelegateCommand FirstPageCommand { get; private set; }

        public DelegateCommand PreviousPageCommand { get; private set; }

        public DelegateCommand NextPageCommand { get; private set; }

        public DelegateCommand LastPageCommand { get; private set; }

        public DelegateCommand SelectPageSizeCommand { get; private set; }

        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }

        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// Null stands for a mixed selection and leaves the rows as they are; true or false is
        /// written into the IsSelected column of every loaded row.
        /// </summary>
        private bool? _IsSelectAll = false;
        public bool? IsSelectAll
        {
            get
            {
                return _IsSelectAll;
            }
            set
            {
                _IsSelectAll = value;
                if (_IsSelectAll != null && DataTable != null)
                {
                    foreach (DataRow item in DataTable.Rows)
                    {
                        item["IsSelected"] = value;
                    }
                }
                this.RaisePropertyChanged("IsSelectAll");
            }
        }

        private string _account;
        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                this.RaisePropertyChanged("Account");
            }
        }

        private string _phone;
        public string Phone
        {
            get { return _phone; }
            set
            {
                _phone = value;
                this.RaisePropertyChanged("Phone");
            }
        }

        private string email;
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                this.RaisePropertyChanged("Email");
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        private DateTime? sdate;
        public DateTime? Sdate
        {
            get { return sdate; }
            set
            {
                sdate = value;
                this.RaisePropertyChanged("Sdate");
            }
        }

        private DateTime? edate;
        public DateTime? Edate
        {
            get { return edate; }
            set
            {
                edate = value;
                this.RaisePropertyChanged("Edate");
            }
        }

        /// <summary>
        /// When null, Query filters on status = 1; any other value is appended to the SQL as a
        /// number.
        /// </summary>
        private int? _status;
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// Only the value 1 adds the positive-balance filter; null and every other value add no
        /// filter.
        /// </summary>
        private int? _isHasAmount;
        public int? IsHasAmount
        {
            get { return _isHasAmount; }
            set
            {
                _isHasAmount = value;
                this.RaisePropertyChanged("IsHasAmount");
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value really changes; Query divides by it, so it
        /// must stay above zero.
        /// </summary>
        private int _pageSize;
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
                    this.RaisePropertyChanged("PageSize");
                }
            }
        }

        /// <summary>
        /// One-based page number; Query lowers it to TotalPage when it goes past the last page.
        /// </summary>
        private int _currentPage;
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
                    this.RaisePropertyChanged("CurrentPage");
                }

            }
        }

        /// <summary>
        /// Zero until the first count query finishes, and at least 1 after that.
        /// </summary>
        private int _totalPage;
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
                    this.RaisePropertyChanged("TotalPage");
                }

            }
        }

        private int _totalCount;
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
                    this.RaisePropertyChanged("TotalCount");
                }

            }
        }
        #endregion

        #region 构造函数
        public CustomerListViewModel()
        {
            #region 默认权限：不授权
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenExportCommand = VisibilityModel.COLLAPSED;
            #endregion
            #region 角色权限
            // Each permission is looked up by a localized key, so a missing permission leaves its
            // button at the COLLAPSED default set just above.
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddCustomer")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }

            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateCustomer")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }

            // The export button's visibility follows the DeleteCustomer permission key.
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.DeleteCustomer")))
            {
                IsHiddenExportCommand = VisibilityModel.VISIBLE;
            }
            #endregion
            SelectCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand(Update);
            CreateCommand = new DelegateCommand(Create);
            ExportCommand = new DelegateCommand(Export);
            FirstPageCommand = new DelegateCommand(FirstPageAction);
            PreviousPageCommand = new DelegateCommand(PreviousPageAction);
            NextPageCommand = new DelegateCommand(NextPageAction);
            LastPageCommand = new DelegateCommand(LastPageAction);
            SelectPageSizeCommand = new DelegateCommand(SelectPageSizeAction);
            // Takes the second entry of the page-size list, so that list needs at least two
            // entries whose Value is set.
            PageSize = new EnumProvider().PageNumber[1].Value.Value;
            // No query runs here, so the grid stays empty until a command calls Query.
            CurrentPage = 1;
        }
        #endregion


        private void FirstPageAction()
        {
            CurrentPage = 1;
            Query();
        }

        private void PreviousPageAction()
        {

            // Going back from page 1 gives 0, which is set back to 1, so the same page is loaded
            // again.
            CurrentPage--;
            if (CurrentPage == 0)
            {

                CurrentPage = 1;
            }
            Query();
        }

        private void NextPageAction()
        {
            // The upper bound is checked only once TotalPage is known; before the first count,
            // page 2 is asked for and Query lowers it if there are fewer pages.
            CurrentPage++;
            if (TotalPage > 0 && CurrentPage > TotalPage)
            {

                CurrentPage = TotalPage;
            }
            Query();
        }

        private void LastPageAction()
        {
            // Does nothing before the first count, because TotalPage is still 0.
            if (TotalPage > 0)
            {

                CurrentPage = TotalPage;
                Query();
            }

        }

        private void SelectPageSizeAction()
        {
            // Goes back to page 1 because the old page number may be past the last page at the new
            // size.
            FirstPageAction();
        }

        /// <summary>
        /// The newest query's worker; an older one that finishes later does not replace its rows.
        /// </summary>
        private BackgroundWorker _queryWorker;

        public void Query()
        {
            try
            {
                // Every '?' added to whereClause must be matched by one value added to lstWhere in
                // the same order, because the parameters are positional and both queries share
                // them.
                string whereClause = "";
                List<object> lstWhere = new List<object>();
                #region where条件
                // Users with Q_Client see only accounts whose manager_name equals the name in the
                // saved login settings.
                if (UserPermition.HasPermition("Q_Client"))
                {                    
                    LoginSettingModel user = SerializeUtils.Get<LoginSettingModel>();
                    lstWhere.Add(user.Name);
                    whereClause += " and ( t.manager_name = ? )";
                }
                if (!string.IsNullOrWhiteSpace(Account))
                {
                    // The wildcards are joined to the bound value inside SQL, so the text matches
                    // anywhere in the column.
                    whereClause += " and t.account like '%'||?||'%'";
                    lstWhere.Add(Account);
                }
                if (!string.IsNullOrWhiteSpace(Phone))
                {
                    whereClause += " and t.phone like '%'||?||'%'";
                    lstWhere.Add(Phone);
                }
                if (!string.IsNullOrWhiteSpace(Email))
                {
                    whereClause += " and t.email like '%'||?||'%'";
                    lstWhere.Add(Email);
                }
                if (!string.IsNullOrWhiteSpace(Name))
                {
                    whereClause += " and t.name like '%'||?||'%'";
                    lstWhere.Add(Name);
                }
                if (Sdate != null)
                {
                    // trunc compares whole days, so both bounds include their day; a record
                    // created late on the Edate day still matches.
                    whereClause += string.Format(" and trunc(t.create_date) >= to_date('{0}','yyyy-MM-dd')", Sdate.Value.ToString("yyyy-MM-dd"));
                }
                if (Edate != null)
                {
                    whereClause += string.Format(" and trunc(t.create_date) <= to_date('{0}','yyyy-MM-dd')", Edate.Value.ToString("yyyy-MM-dd"));
                }
                if (IsHasAmount == 1)
                {
                    whereClause += " and t.balance>0";
                }
                if (Status != null)
                {
                    whereClause += " and t.status = " + Status;
                }
                else
                {
                    whereClause += " and t.status = 1";
                }
                #endregion

                #region 数据总条数
                string sqlCount = $@"
                               select count(*) as total_Count from t_account t where 1=1 {whereClause}
                         ";
                Dictionary<string, object> dicCount = DataRequest.QueryDictionary(sqlCount, lstWhere.ToArray());
                // A null count is read as 0; the key is upper case because Oracle upper-cases an
                // unquoted column alias.
                TotalCount = Converter.Convert<int>(dicCount["TOTAL_COUNT"] == null ? "0" : dicCount["TOTAL_COUNT"]);
                // Rounds up: TotalCount 45 with PageSize 20 gives (45+19)/20 = 3 pages, and a
                // count of 0 still gives 1 page.
                TotalPage = Math.Max(1, (TotalCount + PageSize - 1) / PageSize);
                // When narrower filters leave 2 pages while page 5 is shown, CurrentPage becomes 2
                // before the page query is built.
                if (CurrentPage > TotalPage)
                {

                    CurrentPage = TotalPage;
                }
                #endregion
                // Rownum paging: the inner query sorts by id descending, the middle keeps the
                // first PageSize*CurrentPage rows and numbers them rn, and the outer drops the
                // earlier pages; PageSize 20 on page 3 gives rn 41 to 60. The decode call maps the
                // last five characters of the account to a wallet-type label, with one default
                // label for all other accounts.
                string sql = $@"
                    select * from(select aa.*,rownum as rn from(select t.id,
                           t.account,
                           decode(substr(t.account,-5),'ssend', '海外仓发货费专项钱包', 'orage','仓储费专项钱包','zzeub','专款专用钱包','nsure','保险费专项钱包','_1103','1103专项钱包','erate','操作费钱包','主钱包') as AccountType,
                           t.password,
                           t.auth_id,
                           t.phone,
                           t.email,
                           t.balance,
                           t.create_user,
                           t.create_date,
                           t.modify_user,
                           t.modify_date,
                           t.manager_name,
                           t.status,
                           t.memo,
                           t.name
                      from t_account t
                     where 1=1 {whereClause} order by t.id desc)aa where rownum<=({PageSize}*{CurrentPage})) where rn >{PageSize}*({CurrentPage}-1)";
                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // The grid is cleared and the loading flag raised before the fetch
                            // starts, so old rows are not shown while waiting.
                            DataTable = null;
                            IsLoading = true;
                            // If this call throws, e.Result stays null and the completion handler
                            // sets DataTable to null after the message is shown.
                            e.Result = DataRequest.Query(sql, lstWhere.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        // When Query runs again before an earlier fetch ends, the earlier worker's
                        // result is dropped, so rows from an older filter or page never replace
                        // newer ones.
                        if (sender != _queryWorker) return;

                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    // Stored before the worker starts so that its completion handler finds itself
                    // in _queryWorker.
                    _queryWorker = bw;
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Update()
        {
            try
            {
                // Nothing happens unless a row is selected and both of its key columns are
                // non-null.
                if (Row != null && Row["ID"] != null && Row["AUTH_ID"] != null)
                {
                    int? id = Converter.Convert<int?>(Row["ID"]);
                    int? authId = Converter.Convert<int?>(Row["AUTH_ID"]);
                    CustomerInputWindow dialog = new CustomerInputWindow();
                    CustomerInputViewModel vm = dialog.DataContext as CustomerInputViewModel;
                    // The ids go to the dialog's view model before ShowDialog, so the dialog opens
                    // on that record.
                    vm.Id = id;
                    vm.AuthId = authId;
                    // Reloads with the current filters and page only when the dialog reports
                    // success.
                    if (dialog.ShowDialog() == true)
                    {

                        Query();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void Create()
        {
            try
            {
                CustomerInputWindow dialog = new CustomerInputWindow();
                // A true result means a record was saved, so the list is loaded again to show it.
                if (dialog.ShowDialog() == true)
                {

                    Query();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        void Export()
        {
            try
            {
                // Stops with a message when nothing has been loaded yet, such as before the first
                // query or while a fetch has cleared the table.
                if (DataTable == null || DataTable.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                    return;
                }
                List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreateTime"), "CREATE_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Account"), "ACCOUNT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.AccountType"), "ACCOUNTTYPE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Balance"), "BALANCE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Name"), "NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.MobliePhone"), "PHONE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Email"), "EMAIL"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));                
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Creator"), "CREATE_USER"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ModifyUser"), "MODIFY_USER"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ModifyTime"), "MODIFY_DATE"));
                // The raw status value is turned into display text through the Default status
                // resource before it is written.
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", new ExcelGridConverter((value) =>
                {

                    return ResourceUtils.Status("Default", value);

                })));

                // The header keys above are localized, and each column reads the upper-case field
                // name returned by the page query.
                ExportUtils.ToExcel(DataTable, columns, Language.Get("Lang.Tilte.CleintInfo"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
