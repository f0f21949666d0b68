/*
 * Drives the user list screen: it loads users whose STATUS is 1, with their organization and role
 * names, into a DataTable and filters them by keyword. It also opens the add, edit and password
 * dialogs for them. Button visibility is fixed once in the constructor from the caller's
 * permissions. Loading runs on a BackgroundWorker, and _queryWorker keeps only the newest load's
 * rows. After any dialog returns true, or after a successful delete, Query reloads the full
 * unfiltered list.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PAY.Client.Utils;
using PAY.Client.Views.Sys;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using PAY.Client.Models;

namespace PAY.Client.ViewModels.Sys
{
    public class UserManagementListViewModel : NotificationObject
    {
        #region 属性
        /// <summary>
        /// These four hold VisibilityModel strings for the add, update, delete and set-password
        /// buttons; within this class they are set only in the constructor.
        /// </summary>
        private string _isHiddenAddCommand;
        private string _isHiddenUpdateCommand;
        private string _isHiddenDeleteCommand;
        private string _isHiddenSetPasswordCommand;

        #endregion
        #region Properites属性
        /// <summary>
        /// True while a load is running; set in the worker's DoWork and cleared only by the
        /// completion handler of the newest worker.
        /// </summary>
        private bool _isLoading = false;
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand SetPasswordCommand { get; private set; }
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        /// <summary>
        /// 增加按钮是否隐藏
        /// </summary>
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                RaisePropertyChanged("IsHiddenAddCommand");
            }
        }
        /// <summary>
        /// 修改按钮是否隐藏
        /// </summary>
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }
        /// <summary>
        /// 删除按钮是否隐藏
        /// </summary>
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set
            {
                _isHiddenDeleteCommand = value;
                RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }
        /// <summary>
        /// 修改密码按钮是否隐藏
        /// </summary>
        public string IsHiddenSetPasswordCommand
        {
            get { return _isHiddenSetPasswordCommand; }
            set
            {
                _isHiddenSetPasswordCommand = value;
                RaisePropertyChanged("IsHiddenSetPasswordCommand");
            }
        }
        /// <summary>
        /// 是否显示进度条
        /// </summary>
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
        /// 备注：搜索是实现SearchAction属性，在Model层增加属性名
        /// </summary>
        public Action<string> SearchAction { get; set; }

        #endregion
        #region ctor构造
        /// <summary>
        /// _dataTable holds the loaded rows, including the IsSelected column Delete reads; _row is
        /// the selected row that Update and SetPassword use.
        /// </summary>
        private DataTable _dataTable;
        private DataRowView _row;
        public UserManagementListViewModel()
        {
            // All four buttons start collapsed and each is revealed independently, e.g. a caller
            // holding only UpdateUser sees just the update button.
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
            IsHiddenSetPasswordCommand = VisibilityModel.COLLAPSED;

            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddUser")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateUser")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.DeleteUser")))
            {
                IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateOtherUserPassword")))
            {
                IsHiddenSetPasswordCommand = VisibilityModel.VISIBLE;
            }
            AddCommand = new DelegateCommand(Add);
            DeleteCommand = new DelegateCommand(Delete);
            UpdateCommand = new DelegateCommand(Update);
            SetPasswordCommand = new DelegateCommand(SetPassword);
            // Double-click runs the same Update as UpdateCommand, so it also needs a selected Row.
            MouseDoubleClickModifyCommand = new DelegateCommand(Update);
            // SearchAction forwards its string to Search.
            SearchAction = new Action<string>(Search);
            // The first load starts from the constructor, so the list begins filling as soon as
            // the view model is created.
            Query();
        }


        #endregion
        #region 属性
        #region DataTable数据属性
        /// <summary>
        /// 数据体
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
        /// Row is the selected row; null means nothing is selected, which Update and SetPassword
        /// report with a message.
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
        #endregion
        #endregion
        #region 方法
        #region Action实现方法
        /// <summary>
        /// The newest query's worker; an older one that finishes later does not replace its rows.
        /// </summary>
        private BackgroundWorker _queryWorker;

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="str"></param>
        public void Search(string str)
        {
            // A null or empty search yields a blank condition, so the {0} placeholder adds nothing
            // and all users with STATUS 1 are listed.
            string strWhere = "";
            if (string.IsNullOrEmpty(str))
            {
                strWhere = " ";
            }
            else
            {
                // Upper-casing matches the UPPER() calls in the SQL so case is ignored; doubling
                // single quotes keeps the keyword inside the quoted LIKE pattern, e.g. ab'c
                // becomes AB''C and the pattern '%AB''C%'.
                string keyword = str.ToUpper().Replace("'", "''");
                // The same keyword fills all eight placeholders, so a row matches when any of user
                // name, account, organization name, role name, gender, creator, email or phone
                // contains it.
                strWhere = string.Format(@"AND (UPPER(S.NAME) LIKE '%{0}%' OR UPPER(S.ACCOUNT) LIKE '%{1}%'  OR UPPER(O.NAME) LIKE '%{2}%'  OR UPPER(R.NAME) LIKE '%{3}%'  OR UPPER(S.GENDER) LIKE '%{4}%'  OR UPPER(S.CREATE_USER) LIKE '%{5}%'  OR UPPER(S.EMAIL) LIKE '%{6}%'  OR UPPER(S.PHONE) LIKE '%{7}%')", keyword, keyword, keyword, keyword, keyword, keyword, keyword, keyword);
            }

            try
            {
                // {0} receives the keyword condition after the STATUS filter, so it narrows that
                // filter rather than replacing it; rows come highest ID first.
                string sql = string.Format(@"
                                SELECT
	                                S.ID,
	                                S.NAME,
	                                S.ACCOUNT,
	                                O.NAME AS ORGANIZATIONNAME,
	                                R.NAME AS ROLENAME,
	                                S.KIND,
	                                S.STATUS,
	                                S.GENDER,
	                                S.BIRTHDAY,
	                                S.PHONE,
	                                S.EMAIL,
	                                S.QQ,
	                                S.WECHAT,
	                                S.SKYPE,
                                    TO_CHAR(S.CREATE_DATE,'YYYY-MM-DD HH24:MI') AS CREATE_DATE,
	                                S.MSN
                                FROM
	                                T_USER S
                                LEFT JOIN T_ROLE R ON R. ID = S.ROLE_ID
                                LEFT JOIN T_ORGANIZATION O ON O. ID = S.ORGANIZATION_ID
                                WHERE S.STATUS=1  {0} ORDER BY S.ID DESC
                            ", strWhere);

                if (!string.IsNullOrEmpty(sql))
                {
                    // A fresh worker for each search; older workers keep running, but the check in
                    // the completion handler drops their result.
                    BackgroundWorker loading = new BackgroundWorker();
                    loading.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // The table is cleared and IsLoading raised when the worker starts, so
                            // the old rows disappear while the query runs.
                            DataTable = null;
                            IsLoading = true;
                            // The rows travel to RunWorkerCompleted through e.Result; if the query
                            // throws, the catch leaves Result null and DataTable ends up null.
                            e.Result = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    loading.RunWorkerCompleted += (sender, e) =>
                    {
                        // Drops results from any worker that is no longer the newest: if search A
                        // starts W1 and search B then starts W2, W1 finishing after W2 returns
                        // here and cannot overwrite B's rows.
                        if (sender != _queryWorker) return;
                        // DoWork catches its own exceptions, so e.Error is null and reading
                        // e.Result does not rethrow.
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    // The field is updated before the worker starts, so this worker is already the
                    // newest when its completion fires.
                    _queryWorker = loading;
                    loading.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// 查询
        /// </summary>
        private void Query()
        {
            // Loads every user with STATUS 1 and no keyword filter; it mirrors Search except for
            // the missing condition and the extra true argument to DataRequest.Query.
            try
            {
                string sql = @"
                                SELECT
	                                S. ID,
	                                S. NAME,
	                                S. ACCOUNT,
	                                O. NAME AS ORGANIZATIONNAME,
	                                R. NAME AS ROLENAME,
	                                S.KIND,
	                                S.STATUS,
	                                S.GENDER,
	                                S.BIRTHDAY,
	                                S.PHONE,
	                                S.EMAIL,
	                                S.QQ,
	                                S.WECHAT,
	                                S.SKYPE,
                                    TO_CHAR(S.CREATE_DATE,'YYYY-MM-DD HH24:MI') AS CREATE_DATE,
	                                S.MSN
                                FROM
	                                T_USER S
                                LEFT JOIN T_ROLE R ON R. ID = S.ROLE_ID
                                LEFT JOIN T_ORGANIZATION O ON O. ID = S.ORGANIZATION_ID
                                WHERE S.STATUS=1  ORDER BY S.ID DESC
                            ";
                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker loading = new BackgroundWorker();
                    loading.DoWork += (sender, e) =>
                    {
                        try
                        {
                            DataTable = null;
                            IsLoading = true;
                            e.Result = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    loading.RunWorkerCompleted += (sender, e) =>
                    {
                        // Shares _queryWorker with Search, so a reload started after a search also
                        // wins over that search's late result, and the other way round.
                        if (sender != _queryWorker) return;
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    _queryWorker = loading;
                    loading.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 增加
        /// </summary>
        private void Add()
        {
            // Opens the user dialog in add mode by setting its view model's Id to null before
            // showing it; if the DataContext is not a UserManagementAddViewModel, the as cast
            // gives null and the catch shows the exception.
            try
            {
                UserManagementAddWindow addUserInfoWindow = new UserManagementAddWindow();
                (addUserInfoWindow.DataContext as UserManagementAddViewModel).Id = null;
                // ShowDialog blocks until the dialog closes, and only a true result, i.e. a
                // successful save, triggers a reload.
                bool? result = addUserInfoWindow.ShowDialog();
                if (result == true)
                {
                    Query();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        private void Update()
        {
            // Edits the selected Row's user in the same dialog; passing its ID puts the dialog in
            // edit mode.
            int? id = null;
            if (Row != null)
            {
                id = Converter.Convert<int?>(Row["ID"]);
                UserManagementAddWindow addUserInfoWindow = new UserManagementAddWindow();
                (addUserInfoWindow.DataContext as UserManagementAddViewModel).Id = id;
                bool? result = addUserInfoWindow.ShowDialog();
                if (result == true)
                {
                    Query();
                }
            }
            else
            {
                // With no selected row nothing opens, and the Lang.PleaseCheckTheSata message is
                // shown instead.
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        private void SetPassword()
        {
            try
            {
                int? id = null;
                if (Row != null)
                {
                    // The password dialog gets the selected user's ID, which its own Query uses to
                    // load the account.
                    id = Converter.Convert<int?>(Row["ID"]);
                    UserSettingPpasswordWindow wind = new UserSettingPpasswordWindow();
                    (wind.DataContext as UserSettingPpasswordViewModel).Id = id;
                    // A true result reloads the list even though only the password changed.
                    bool? result = wind.ShowDialog();
                    if (result == true)
                    {
                        Query();
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 刪除
        /// </summary>
        private void Delete()
        {
            try
            {
                // Deletion targets rows whose IsSelected cell parses as true, not the highlighted
                // Row, e.g. ticked rows with IDs 5 and 9 give the list "5","9".
                var selectIDs = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                // With nothing ticked, the user gets a prompt instead of a confirmation.
                if (selectIDs.Count > 0)
                {
                    // Only OK proceeds; Cancel or closing the box leaves everything unchanged.
                    MessageBoxResult result = MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.User"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.OK)
                    {
                        // Each ID becomes a one-entry dictionary, so IDs 5 and 9 serialize as
                        // [{"id":5},{"id":9}].
                        var data = new System.Collections.Generic.List<object>();
                        foreach (string item in selectIDs)
                        {
                            var info = new System.Collections.Generic.Dictionary<string, long>();
                            // A non-numeric ID makes long.Parse throw here, outside the inner try,
                            // so the outer catch shows it.
                            info.Add("id", long.Parse(item.ToString()));
                            data.Add(info);
                        }
                        try
                        {
                            string json = JsonConvert.SerializeObject(data);
                            Result<int?> o_result = DataRequest.Post<int?>("/user/delete", json, 60000, true);
                            if (o_result.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                // MessageBox.Show blocks, so the reload starts only after the
                                // success message is dismissed.
                                Query();
                            }
                            else
                            {
                                // The server's Message is appended to the failure text, and the
                                // list is not reloaded.
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + o_result.Message);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
