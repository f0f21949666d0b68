 /*
  * Backs a WPF list of recharge applications. It builds Oracle SQL from the filter properties,
  * counts the matching rows, and then loads one page on a BackgroundWorker into the bound
  * DataTable. Grid commands act on rows whose IsSelected column parses as true: they narrow the
  * shown table, park a copy in SaveData for a later restore, delete unaudited applications through
  * a POST, or open the detail, add, transfer, customer-pick and export windows. Permission checks
  * made once in the constructor decide which action buttons are shown. Paging, a page-size change,
  * a successful deletion, and a detail or add dialog closed with true all end by calling Query,
  * which also clamps CurrentPage to the page count it has just computed.
  */
 using Export;
 using Microsoft.Practices.Prism.Commands;
 using Microsoft.Practices.Prism.ViewModel;
 using Newtonsoft.Json;
 using Newtonsoft.Json.Linq;
 using PAY.Client.Data;
 using PAY.Client.Ext;
 using PAY.Client.Models;
 using PAY.Client.Models.Settings;
 using PAY.Client.Utils;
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
 

 namespace PAY.Client.ViewModels.Trading
 {
     /// <summary>
     /// 充值申请
     /// </summary>
     public class RechargeApplyListViewModel : NotificationObject
     {
         /// <summary>
         /// Raw text of the amount filter. Query uses it only when it matches NUM_REGEX and
         /// otherwise sets it to null.
         /// </summary>
         private String _amount;
         /// <summary>
         /// Starts every action button collapsed and shows each one only if the user holds the
         /// matching permission. It then wires the commands, sets the default Status filter to 0,
         /// takes the page size from the PageNumber list and runs the first query at page 1.
         /// PageSize must be set before Query runs, because Query divides by it and a value of 0
         /// would throw there.
         /// </summary>
         public RechargeApplyListViewModel()
         {
 
             // Collapsed is the starting state, so a missing permission leaves the button hidden.
             IsHiddenExamineCommand = VisibilityModel.COLLAPSED;
             IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
             IsHiddenAddCommand = VisibilityModel.COLLAPSED;
             // The permission is identified by the text Language.TryGet returns for the key, not
             // by the key itself.
             if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AuditRecharge")))
             {
                 IsHiddenExamineCommand = VisibilityModel.VISIBLE;
             }
             if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.DelRecharge")))
             {
                 IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
             }
             if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddRecharge")))
             {
                 IsHiddenAddCommand = VisibilityModel.VISIBLE;
             }
             // ExportCommand receives the DataGrid itself, so Export can read the grid's
             // column-settings id from it.
             this.ExportCommand = new DelegateCommand<DataGrid>(this.Export);
             this.TransferCommand = new DelegateCommand(Transfer);
             this.RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
             this.KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
             this.SaveSelectedCommand = new DelegateCommand(SaveSelected);
             this.ReturnCommand = new DelegateCommand(Return);
             this.QueryCommand = new DelegateCommand(Query);
             // Both double-click commands run the same LeftDoubleClick handler.
             this.LeftDoubleClickCommand = new DelegateCommand(LeftDoubleClick);
             this.SelectCustomerCommand = new DelegateCommand(SelectCustomer);
             this.MouseDoubleClickModifyCommand = new DelegateCommand(LeftDoubleClick);
             this.DeleteCommand = new DelegateCommand(Delete);
             this.AddCommand = new DelegateCommand(Add);
             // With 0 as the default, the list first opens filtered to status 0, which is also the
             // only non-null status Delete accepts.
             this.Status = 0;
             //翻页
             FirstPageCommand = new DelegateCommand(FirstPageAction);
             PreviousPageCommand = new DelegateCommand(PreviousPageAction);
             NextPageCommand = new DelegateCommand(NextPageAction);
             LastPageCommand = new DelegateCommand(LastPageAction);
             //每页记录数量变更
             SelectPageSizeCommand = new DelegateCommand(SelectPageSizeAction);
             var enumProvider = new EnumProvider();
             // Index 1 takes the second entry of the page-size list, and its value becomes the
             // initial number of rows per page.
             PageSize = enumProvider.PageNumber[1].Value.Value;
             CurrentPage = 1;
             // The first page loads as soon as the view model is constructed.
             Query();
         }
 
         /// <summary>
         /// Query may set this to null, and the change notification then clears the bound text box.
         /// </summary>
         public String Amount
         {
             get { return this._amount; }
             set
             {
                 this._amount = value;
                 RaisePropertyChanged("Amount");
             }
         }
 
         /// <summary>
         /// Holds one of the VisibilityModel strings that the constructor assigns. The other two
         /// button flags below work the same way.
         /// </summary>
         private String _isHiddenExamineCommand;
         /// <summary>  是否隐藏  审批/// </summary>  
         public String IsHiddenExamineCommand
         {
             get { return this._isHiddenExamineCommand; }
             set
             {
                 this._isHiddenExamineCommand = value;
                 RaisePropertyChanged("IsHiddenExamineCommand");
             }
         }
 
 
 
         private String _isHiddenDeleteCommand;
         /// <summary>  是否隐藏  删除/// </summary>  
         public String IsHiddenDeleteCommand
         {
             get { return this._isHiddenDeleteCommand; }
             set
             {
                 this._isHiddenDeleteCommand = value;
                 RaisePropertyChanged("IsHiddenDeleteCommand");
             }
         }
 
 
 
 
         private String _isHiddenAddCommand;
         /// <summary>  是否隐藏  添加/// </summary>  
         public String IsHiddenAddCommand
         {
             get { return this._isHiddenAddCommand; }
             set
             {
                 this._isHiddenAddCommand = value;
                 RaisePropertyChanged("IsHiddenAddCommand");
             }
         }
 
 
         /// <summary>
         /// Set to true by the worker when a page request starts. Only the completion handler of
         /// the newest query sets it back to false.
         /// </summary>
         private Boolean _isLoading = false;
         /// <summary>  是否正在加载数据  </summary>
         public Boolean IsLoading
         {
             get { return this._isLoading; }
             set
             {
                 this._isLoading = value;
                 RaisePropertyChanged("IsLoading");
             }
         }
 
         #region 验证状态先缓存数据属性
         /// <summary>
         /// Query matches this case-insensitively as a substring of the account name.
         /// SelectCustomer can fill it from the customer dialog.
         /// </summary>
         private String _accountName;
         /// <summary> 客户名称 </summary>
         public String AccountName
         {
             get { return this._accountName; }
             set
             {
                 this._accountName = value;
                 RaisePropertyChanged("AccountName");
             }
         }
 
         /// <summary>
         /// Matched case-insensitively as a substring of the user who created the application.
         /// </summary>
         private String _createName;
         /// <summary> 申请人 </summary>
         public String CreateName
         {
             get { return this._createName; }
             set
             {
                 this._createName = value;
                 RaisePropertyChanged("CreateName");
             }
         }
         /// <summary>
         /// Inclusive bound, compared in Query against the creation date truncated to the day.
         /// CreateTimeEnd works the same way from the other side.
         /// </summary>
         private DateTime? _createTimeBegin;
         /// <summary> 申请时间开始 </summary>
         public DateTime? CreateTimeBegin
         {
             get { return this._createTimeBegin; }
             set
             {
                 this._createTimeBegin = value;
                 RaisePropertyChanged("CreateTimeBegin");
             }
         }
         private DateTime? _createTimeEnd;
         /// <summary> 申请时间结束 </summary>
         public DateTime? CreateTimeEnd
         {
             get { return this._createTimeEnd; }
             set
             {
                 this._createTimeEnd = value;
                 RaisePropertyChanged("CreateTimeEnd");
             }
         }
         /// <summary>
         /// Inclusive bound on the verify date, truncated to the day in the same way as the
         /// creation-date bounds.
         /// </summary>
         private DateTime? _verifyTimeBegin;
         /// <summary> 审核时间开始 </summary>
         public DateTime? VerifyTimeBegin
         {
             get { return this._verifyTimeBegin; }
             set
             {
                 this._verifyTimeBegin = value;
                 RaisePropertyChanged("VerifyTimeBegin");
             }
         }
         private DateTime? _verifyTimeEnd;
         /// <summary> 审核时间结束 </summary>
         public DateTime? VerifyTimeEnd
         {
             get { return this._verifyTimeEnd; }
             set
             {
                 this._verifyTimeEnd = value;
                 RaisePropertyChanged("VerifyTimeEnd");
             }
         }
         /// <summary>
         /// Null means no status filter. Any other value adds an equality filter on t.status.
         /// </summary>
         private int? _status;
         /// <summary>
         /// 状态
         /// </summary>
         public int? Status
         {
             get { return this._status; }
             set
             {
                 this._status = value;
                 RaisePropertyChanged("Status");
             }
         }
         #endregion
         #region 验证状态先缓存数据属性
         /// <summary>
         /// A detached copy of the rows chosen with SaveSelected. It survives later queries, so
         /// Return can bring those rows back.
         /// </summary>
         private DataTable _saveData;
         /// <summary> 
         /// 保存DataTable数据
         /// </summary>
         public DataTable SaveData
         {
             get { return this._saveData; }
             set
             {
                 this._saveData = value;
                 // Only a non-empty table shows the restore button. Assigning null or an empty
                 // table leaves Visible as it was, and only Return collapses it again.
                 if (_saveData != null && _saveData.Rows.Count > 0)
                 {
                     _visible = "Visible";
                     RaisePropertyChanged("Visible");
                 }
                 RaisePropertyChanged("SaveData");
             }
         }
          /// <summary>
          /// A string rather than a Visibility value, holding either Collapsed or Visible.
          /// </summary>
          private string _visible = "Collapsed";
         /// <summary> 
         /// 是否含有保留数据：Collapsed(否) Visible(是)
         /// </summary>
         public string Visible
         {
             get { return this._visible; }
             set
             {
                 this._visible = value;
                 RaisePropertyChanged("Visible");
             }
         }
 
         #endregion
         #region 数据表格绑定
 
         /// <summary>
         /// The table the grid shows. Queries and the selection commands replace it wholesale, and
         /// every assignment raises a change, even when the same instance is assigned again.
         /// </summary>
         private DataTable _dataTable;
         /// <summary> 
         /// 数据表格绑定 
         /// </summary>
         public DataTable DataTable
         {
             get { return this._dataTable; }
             set
             {
                 this._dataTable = value;
                 RaisePropertyChanged("DataTable");
             }
         }
         #endregion
         #region 选择数据行
 
         /// <summary>
         /// The grid's current row, which LeftDoubleClick uses to pick the detail to open.
         /// </summary>
         private DataRowView _row;
         /// <summary> 
         /// 当前选择行 
         /// </summary>
         public DataRowView Row
         {
             get { return this._row; }
             set
             {
                 this._row = value;
                 RaisePropertyChanged("Row");
             }
         }
         #endregion
         #region 翻页支持
         /// <summary>
         /// These paging setters raise notifications only when the value changes, so assigning the
         /// same page number does not refresh bindings.
         /// </summary>
         private Int32 _pageSize;                            //每页行数
         private Int32 _currentPage;                         //当前页数
         private Int32 _totalPage;                           //总页数
         private Int32 _totalCount;                          //总行数
 
         public Int32 PageSize
         {
             get { return _pageSize; }
             set
             {
                 if (this._pageSize != value)
                 {
                     this._pageSize = value;
                     RaisePropertyChanged("PageSize");
                 }
             }
         }
         public Int32 CurrentPage
         {
             get { return _currentPage; }
             set
             {
                 if (this._currentPage != value)
                 {
                     this._currentPage = value;
                     RaisePropertyChanged("CurrentPage");
                 }
             }
         }
         public Int32 TotalPage
         {
             get { return _totalPage; }
             set
             {
                 if (this._totalPage != value)
                 {
                     this._totalPage = value;
                     RaisePropertyChanged("TotalPage");
                 }
             }
         }
         public Int32 TotalCount
         {
             get { return _totalCount; }
             set
             {
                 if (this._totalCount != value)
                 {
                     this._totalCount = value;
                     RaisePropertyChanged("TotalCount");
                 }
             }
         }
         /// <summary>
         /// Resets to page 1 and reloads.
         /// </summary>
         private void FirstPageAction()
         {
             CurrentPage = 1;
             Query();
         }
         /// <summary>
         /// Decrements and clamps at 1, so on page 1 it simply reloads page 1.
         /// </summary>
         private void PreviousPageAction()
         {
             CurrentPage--;
             if (CurrentPage == 0) CurrentPage = 1;
             Query();
         }
         /// <summary>
         /// Increments and, once a page count is known, clamps to the last page. Query clamps again
         /// with the fresh count. For example, on page 3 of 3 the value goes to 4 and back to 3,
         /// and page 3 is reloaded.
         /// </summary>
         private void NextPageAction()
         {
             CurrentPage++;
             if (TotalPage > 0 && CurrentPage > TotalPage) CurrentPage = TotalPage;
             Query();
         }
         /// <summary>
         /// Does nothing while TotalPage is still 0, that is, before any count has been computed.
         /// </summary>
         private void LastPageAction()
         {
             if (TotalPage > 0)
             {
                 CurrentPage = TotalPage;
                 Query();
             }
         }
         /// <summary>
         /// A page-size change restarts at page 1, because the old page number may lie past the new
         /// last page.
         /// </summary>
         private void SelectPageSizeAction()
         {
             FirstPageAction();
         }
         #endregion
         #region 导出
 
         /// <summary>
         /// 导出
         /// </summary>
         /// <param name="grid">导出的数据</param>
         private void Export(DataGrid grid)
         {
             // Export needs loaded rows, so a null or column-less table stops here with a message.
             if (DataTable == null || DataTable.Columns.Count == 0)
             {
                 MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                 return;
             }
             // Reads the grid's attached column-settings id. A null id skips the saved layout
             // lookup, and the default column set is used.
             String id = (String)grid.GetValue(ColumnManager.IdProperty);
 
             // Saved column layouts are keyed by grid id. When the model, the id or the key is
             // missing, columns stays empty.
             var model = SerializeUtils.Deserialize<ColumnSettingModel>();
             List<Column> columns = new List<Column>();
             if (model != null && id != null)
             {
                 if (model.Setting.ContainsKey(id))
                 {
                     columns = model.Setting[id];
                 }
             }
             var list = new List<ExcelGridTextColumn>();
             // Each saved column becomes an export column, in the saved order. Headers equal to
             // the localized state, recharge source or receipt way names get a converter that
             // turns the stored code into display text.
             foreach (var column in columns)
             {
 
                 if (column.Header.Equals(Language.Get("Lang.State")))
                 {
                     list.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", (object value) => ResourceUtils.Status("RechargeApply", value)));
                 }
                 else if (column.Header.Equals(Language.Get("Lang.RechargeSource")))
                 {
                     list.Add(new ExcelGridTextColumn(Language.Get("Lang.RechargeSource"), "TYPE", (object value) => ResourceUtils.Enum("RechargeSource", value)));
                 }
                 else if (column.Header.Equals(Language.Get("Lang.ReceiptWay")))
                 {
                     list.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiptWay"), "PAY_WAY", (object value) => ResourceUtils.Enum("ReceiptWay", value)));
                 }
                 else
                 {
                     // Every other column exports the raw value found at the column's binding
                     // path.
                     list.Add(new ExcelGridTextColumn(column.Header, column.Path));
                 }
             }
 
             // With no saved layout, a fixed set of fifteen columns is exported instead.
             if (list.Count.Equals(0))
             {
                 #region  查询数据条件和显示CheckBox列对象集合
                 if (DataTable == null || DataTable.Columns.Count == 0)
                 {
                     MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                     return;
                 }
                 // Field names are the upper-case column names returned by the page query, because
                 // Oracle upper-cases unquoted aliases such as AccountType.
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.CreationTime"), "CREATE_DATE"));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "ACCOUNT_NAME"));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.RechargeSource"), "TYPE", (object value) => ResourceUtils.Enum("RechargeSource", value)));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.RechargeAmount"), "AMOUNT"));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.RechargeApplyDetail.List.RechargeTime"), "RECHARGE_DATE"));//实收时间   
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.AccountType"), "ACCOUNTTYPE"));//账户类型   
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", (object value) => ResourceUtils.Status("RechargeApply", value)));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.CollectionAccount"), "COLLECTION_ACCOUNT"));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.Description"), "DESCRIPTION"));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.VerifyTime"), "VERIFY_DATE"));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiptWay"), "PAY_WAY", (object value) => ResourceUtils.Enum("ReceiptWay", value)));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.Creator"), "CREATE_USER"));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
                 list.Add(new ExcelGridTextColumn(Language.Get("Lang.VerifyUser"), "VERIFY_USER"));
                 #endregion
             }
             // The export window receives the DataTable as it is now. It therefore exports the
             // current page, or what the selection commands left of it, and not every matching
             // row.
             ExportWindow exportWindow = new ExportWindow();
             (exportWindow.DataContext as ExportViewModel).DataSouce = DataTable;
             (exportWindow.DataContext as ExportViewModel).Columns = list;
             (exportWindow.DataContext as ExportViewModel).Name = Language.Get("Lang.MainMenuItem.RechargeApplication");
             exportWindow.Show();
         }
         #endregion
         #region  转账
         /// <summary>
         /// All commands are created once in the constructor and cannot be replaced from outside.
         /// </summary>
         public DelegateCommand SaveSelectedCommand { get; private set; }
         public DelegateCommand ReturnCommand { get; private set; }
         public DelegateCommand KeepSelectedItemCommand { get; private set; }
         public DelegateCommand RemoveSelectedItemCommand { get; private set; }
         public DelegateCommand TransferCommand { get; private set; }
         public DelegateCommand QueryCommand { get; private set; }
         public DelegateCommand<DataGrid> ExportCommand { get; private set; }
         public DelegateCommand SelectCustomerCommand { get; private set; }
         public DelegateCommand LeftDoubleClickCommand { get; private set; }
         public DelegateCommand DeleteCommand { get; private set; }
         public DelegateCommand AddCommand { get; private set; }
         public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }
         public DelegateCommand FirstPageCommand { get; private set; }
         public DelegateCommand PreviousPageCommand { get; private set; }
         public DelegateCommand NextPageCommand { get; private set; }
         public DelegateCommand LastPageCommand { get; private set; }
         public DelegateCommand SelectPageSizeCommand { get; private set; }
        
         /// <summary>
         /// 转账
         /// </summary>
         private void Transfer()
         {
             // Opens the transfer dialog modally. Its result is not read, and the list is not
             // reloaded afterwards.
             TransferAccountsWindow transferAccountsWindow = new TransferAccountsWindow();
             transferAccountsWindow.ShowDialog();
         }
         #endregion
         #region 保留当前选择
         /// <summary>
         /// 保留当前选择（只保留选择对象）
         /// </summary>
         private void KeepSelectedItem()
         {
             // Boolean.Parse throws on an IsSelected value that is not True or False, and the
             // catch shows that exception's message.
             try
             {
                 if (DataTable == null)
                 {
                     MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                     return;
                 }
                 // ToList collects the checked rows before the grid's table is replaced.
                 var selectedRows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                 // Clone copies only the schema, so the new table starts empty. The rows are then
                 // copied by value through ItemArray, and the old table is left untouched.
                 DataTable dataTable = DataTable.Clone();
                 foreach (var row in selectedRows)
                 {
                     dataTable.Rows.Add(row.ItemArray);
                 }
                 // The grid now shows only the checked rows. A later Query brings the full page
                 // back.
                 DataTable = dataTable;
             }
             catch (Exception ex)
             {
                 MessageBox.Show(ex.Message);
             }
         }
         #endregion
         #region 移除当前选择
         /// <summary>
         /// 移除当前选择（选择对象移除）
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
                 // The rows are gathered into a list first, because removing rows while
                 // enumerating the table would break the enumeration.
                 var selectedRows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                 foreach (var row in selectedRows)
                 {
                     // Removes the rows from the local table only; nothing is sent to the server.
                     DataTable.Rows.Remove(row);
                 }
                 // Reassigning the same instance raises the DataTable change notification, so
                 // bindings refresh.
                 DataTable = DataTable;
             }
             catch (Exception ex)
             {
                 MessageBox.Show(ex.Message);
             }
         }
         #endregion
         #region 保存选择数据
         /// <summary>
         /// 保存选择数据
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
                 // Copies the rows the same way as KeepSelectedItem, but the grid keeps showing
                 // all rows and the copy goes to SaveData.
                 var selectedRows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                 DataTable dataTable = DataTable.Clone();
                 foreach (var row in selectedRows)
                 {
                     dataTable.Rows.Add(row.ItemArray);
                 }
                 // The restore button appears only if at least one row was checked. With none
                 // checked, SaveData becomes an empty table and the button state does not change.
                 SaveData = dataTable;
             }
             catch (Exception ex)
             {
                 MessageBox.Show(ex.Message);
             }
         }
         /// <summary>
         /// 保存选择数据
         /// </summary>
         public void Return()
         {
             try
             {
                 // Puts the saved copy back as the grid's table and hides the restore button.
                 // SaveData stays set, so Return can be used again.
                 DataTable = SaveData;
                 Visible = "Collapsed";
             }
             catch (Exception ex)
             {
                 MessageBox.Show(ex.Message);
             }
         }
 
 
         #endregion
         #region 获取数据
 
         /// <summary>
         /// The newest query's worker; an older one that finishes later does not replace its rows.
         /// </summary>
         private BackgroundWorker _queryWorker;

         /// <summary>
         /// 查询充值记录列表
         /// </summary>
         private void Query()
         {
             // Runs a count query synchronously, then loads the page on a background worker. Both
             // queries use the same parameters list, so each filter must append its value in the
             // same order that its ? placeholder appears in condition.
             try
             {
                 List<Object> parameters = new List<object>();
                 String condition = "";
                 // Each filter adds its clause and its value together, which keeps placeholders
                 // and values aligned.
                 if (!String.IsNullOrWhiteSpace(AccountName))
                 {
                     parameters.Add(AccountName);
                     // The value is bound as a parameter and wrapped in % on the server, which
                     // gives a case-insensitive substring search.
                     condition += " and upper(t1.name) like upper('%' || ? ||'%') ";
                 }
                 if (!String.IsNullOrWhiteSpace(CreateName))
                 {
                     parameters.Add(CreateName);
                     condition += " and upper(t.create_user) like upper('%' || ? ||'%') ";
                 }
                 if (CreateTimeBegin.HasValue)
                 {
                     parameters.Add(CreateTimeBegin);
                     // trunc drops the time of day, so the bounds compare whole calendar days and
                     // both ends are inclusive. For example, a begin and an end on the same date
                     // match every application created on that day.
                     condition += " and trunc(t.create_date) >= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                 }
 
                 if (CreateTimeEnd.HasValue)
                 {
                     parameters.Add(CreateTimeEnd);
                     condition += " and trunc(t.create_date) <= to_date(?,'yyyy-MM-dd HH24:MI:SS')";
                 }
 
                 if (VerifyTimeBegin.HasValue)
                 {
                     parameters.Add(VerifyTimeBegin);
                     condition += " and trunc(t.verify_date) >= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                 }
 
                 if (VerifyTimeEnd.HasValue)
                 {
                     parameters.Add(VerifyTimeEnd);
                     condition += " and trunc(t.verify_date) <= to_date(?,'yyyy-MM-dd  HH24:MI:SS')";
                 }
                 // Users with this permission see only accounts whose manager_name equals the
                 // logged-in user's Name.
                 if (UserPermition.HasPermition("Q_Amount"))
                 {
                     LoginSettingModel userInfo = SerializeUtils.Get<LoginSettingModel>();
                     parameters.Add(userInfo.Name);
                     condition += " and ( t1.manager_name = ? )";
                 }
 
                 if (Status != null)
                 {
                     parameters.Add(Status);
                     condition += " and t.status = ?";
                 }
 
                 // For example, 100, 12.5 and 0.75 pass. Input such as 0, 012, 1.234 or text with
                 // surrounding spaces fails, clears the box, and adds no amount filter.
                 if (!String.IsNullOrWhiteSpace(Amount))
                 {
                     if (Regex.IsMatch(Amount, NUM_REGEX))
                     {
                         // Compares against the stored amount exactly, while the page query
                         // displays the amount truncated to two decimals.
                         condition += " and t.amount = ?";
                         parameters.Add(Amount.Trim());
                     }
                     else
                     {
                         Amount = null;
                     }
                 }
                 // Counts rows over the same join and conditions as the page query. The 1 = 1 term
                 // lets every optional clause begin with and.
                 String sql = String.Format(@"select count(*) as total_Count  from t_recharge_apply t
                     inner join t_account t1 on t.account_id = t1.id
                     where 1 = 1  {0}  ", condition);
                 var dictionary = DataRequest.QueryDictionary(sql, parameters.ToArray());
                 // A null count is read as 0. The key is upper-case because Oracle returns the
                 // unquoted alias in upper case.
                 TotalCount = Converter.Convert<int>(dictionary["TOTAL_COUNT"] == null ? "0" : dictionary["TOTAL_COUNT"]);
                 // Pages rounded up, never below 1. For example, 45 rows at 20 per page give 3
                 // pages, 40 give 2, and 0 rows give 1 page. The clamp on the next line therefore
                 // never sets CurrentPage to 0.
                 TotalPage = Math.Max(1, (TotalCount + PageSize - 1) / PageSize);
                 if (CurrentPage > TotalPage) CurrentPage = TotalPage;
 
                 // Uses Oracle rownum paging: the inner query orders by newest id first, the
                 // middle one keeps the first PageSize*CurrentPage rows and numbers them rn, and
                 // the outer one drops the earlier pages. For example, with 20 rows per page on
                 // page 3 it keeps rows 1 to 60, then those with rn above 40, which leaves rows 41
                 // to 60. PageSize and CurrentPage are formatted into the text as integers, and
                 // only the filters use placeholders.
                 string sqlString = string.Format(@"
                     select * from (select aa.*,rownum as rn from( select t.id,
                           t.account_id,
                           t1.account,
                           t1.name as account_name,
                            t1.manager_name,
                            t1.memo as accountMemo,
                           t.collection_account,
                           trunc(t.amount,2) as amount,
                           t.description,
                           t.create_date,
                           t.create_user,
                           t.verify_user,
                           t.verify_date,
                           t.recharge_date,
                           t.status,
                           t.type,
                           t.memo,
                            decode(substr(t1.account,-5),'ssend', '海外仓发货费专项钱包', 'orage','仓储费专项钱包','zzeub','专款专用钱包','nsure','保险费专项钱包','_1103','1103专项钱包','erate','操作费钱包','主钱包') as AccountType,
                           t.image_id
                      from t_recharge_apply t
                     inner join t_account t1 on t.account_id = t1.id
 
                     where 1 = 1  {0}  order by t.id desc) aa where rownum<=({1}*{2}) ) where rn >{3}*({4}-1) ", condition, PageSize, CurrentPage, PageSize, CurrentPage
                     );
                 if (!String.IsNullOrEmpty(sqlString))
                 {
                     // A new worker is created for each query. Earlier workers keep running, and
                     // the completion handler drops their results.
                     BackgroundWorker backgroundWorker = new BackgroundWorker();
                     // DoWork runs on a thread-pool thread. It clears the grid and sets IsLoading
                     // before the request. If the request throws, the message is shown and
                     // e.Result stays null, so the grid ends up empty.
                     backgroundWorker.DoWork += (sender, e) =>
                     {
                         try
                         {
                             DataTable = null;
                             IsLoading = true;
 
                             e.Result = DataRequest.Query(sqlString, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
 
                         }
                         catch (Exception ex)
                         {
                             MessageBox.Show(ex.Message);
                         }
                     };
                     // RunWorkerCompleted is raised through the synchronization context captured
                     // when RunWorkerAsync was called.
                     backgroundWorker.RunWorkerCompleted += (sender, e) =>
                     {
                         // Results of a superseded query are discarded. IsLoading stays true in
                         // that case, because the newer query is still running.
                         if (sender != _queryWorker) return;
                         DataTable = (DataTable)e.Result;
                         IsLoading = false;
                     };
                     // The field is set before RunWorkerAsync, so the completion check sees this
                     // worker as the newest until another Query replaces it.
                     _queryWorker = backgroundWorker;
                     backgroundWorker.RunWorkerAsync();
                 }
 
             }
             catch (Exception ex)
             {
                 // Failures while building the SQL or running the count end here, before any
                 // worker starts, so the previous page stays on screen.
                 MessageBox.Show(ex.Message);
             }
         }
         #endregion
         #region 选择客户
         /// <summary>
         /// 选择客户
         /// </summary>
         private void SelectCustomer()
         {
             // Only a dialog closed with true copies the chosen client name into the filter. No
             // query runs until the user starts one.
             try
             {
                 CustomerSelectWindow customerSelectWindow = new CustomerSelectWindow();
                 if (customerSelectWindow.ShowDialog() == true)
                 {
                     AccountName = customerSelectWindow.ClientName;
                 }
 
             }
             catch (Exception ex)
             {
                 MessageBox.Show(ex.Message);
             }
         }
         #endregion
         #region 编辑相关账户明细
         /// <summary>
         /// 双击查看充值明细
         /// </summary>
         private void LeftDoubleClick()
         {
             try
             {
                 // At least one row must be checked, but the detail that opens belongs to the
                 // grid's current Row, not to the checked rows.
                 var selectedIds = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                 if (selectedIds.Count == 0)
                 {
                     MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                     return;
                 }
                 // The current row must have an ID, which is converted to int? for the detail view
                 // model.
                 if (Row != null && Row["ID"] != null)
                 {
                     var window = new RechargeApplyDetailWindow();
                     ((RechargeApplyDetailViewModel)window.DataContext).Id = Converter.Convert<int?>(Row["ID"]);
                     var result = window.ShowDialog();
                     // Only a dialog closed with true reloads the list.
                     if (result == true)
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
         #endregion
         #region  删除
         /// <summary>
         ///  删除
         /// </summary>
         private void Delete()
         {
             try
             {
                 // Collects the ID of every checked row as text.
                 var ids = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                 if (ids.Count > 0)
                 {
                     // Deletion is all or nothing: a single checked row whose status is non-null
                     // and not 0 cancels the whole request before the confirmation appears.
                     var statuses = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).Select(i => Converter.Convert<int?>(i["STATUS"])).ToList();
 
                     foreach (var status in statuses)
                     {
                         if (status.HasValue && status != 0)
                         {
                             //已审核  增加不能删除
                             MessageBox.Show(Language.Get("Lang.Tip.Msg1"));
                             return;
                         }
                     }
                     var confirm = MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                     if (confirm == MessageBoxResult.OK)
                     {
                         List<long> DeleteIDs = new List<long>();
                         foreach (var id in ids)
                         {
                             // long.Parse throws on an ID that is not an integer, and the outer
                             // catch shows that message.
                             DeleteIDs.Add(long.Parse(id.ToString()));
                         }
                         // The request body is a JSON array of the ids, for example [12,15].
                         String postData = JsonConvert.SerializeObject(DeleteIDs);
                         var result = DataRequest.Post<int?>("/recharge/apply/delete", postData, 60 * 1000, true);//超时1分钟，可能一次性处理数据较多
                         // Only the status text success counts as success and reloads the page.
                         // Any other status shows the failure text followed by result.Message.
                         if (result.Status == "success")
                         {
                             MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                             Query();
                         }
                         else
                         {
                             MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                         }
                     }
                 }
                 else
                 {
                     MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                 }
             }
             catch (Exception ex)
             {
                 MessageBox.Show(ex.Message);
             }
         }
         #endregion
         #region 新增充值
         /// <summary>
         /// 新增充值
         /// </summary>
         private void Add()
         {
             try
             {
                 // The add dialog reloads the list only when it closes with true.
                 var window = new AddRechargeInputWindow();
                 var result = window.ShowDialog();
                 if (result == true)
                 {
                     Query();
                 }
             }
             catch (Exception ex)
             {
                 MessageBox.Show(ex.Message);
             }
         }
         #endregion
         /// <summary>
         /// Accepts a positive integer without leading zeros, or a number with one or two decimals
         /// whose integer part is 0 or has no leading zero. Query uses it to decide whether Amount
         /// becomes a filter.
         /// </summary>
         private static String NUM_REGEX = "^(([1-9][0-9]*)|(([0]\\.\\d{1,2}|[1-9][0-9]*\\.\\d{1,2})))$";
     }
 }
