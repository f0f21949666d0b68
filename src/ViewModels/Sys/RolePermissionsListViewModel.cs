/*
 * Runs the role list screen. Rows from t_role are loaded into a DataTable on a BackgroundWorker
 * and can be filtered by a keyword. The user can add, edit or delete roles, or open the
 * permission-settings dialog for one ticked role. Query and Search share DataTable, IsLoading and
 * _queryWorker, and only the most recently started load may publish its rows. Editing works from
 * the current Row, while delete and permission settings read the IsSelected column of the loaded
 * table. After a dialog returns true or a delete succeeds, Query reloads the list.
 */
using PAY.Client.Utils;
using PAY.Client.Views.Sys;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using static PAY.Client.Models.VisibilityModel;

namespace PAY.Client.ViewModels.Sys
{
    public class RolePermissionsListViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        /// <summary>
        /// Opens the permission-settings dialog, but only when exactly one role is ticked.
        /// </summary>
        public DelegateCommand SettingCommand { get; private set; }
        /// <summary>
        /// 双击修改
        /// </summary>
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        /// <summary>
        /// 搜索处理
        /// </summary>
        public Action<string> SearchAction { get; set; }




        /// <summary>
        /// Each of the four IsHidden properties holds COLLAPSED or VISIBLE as a string. Each is set
        /// once in the constructor from one permission and not changed afterwards in this class.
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

        private string _isHiddenDeleteCommand;
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set
            {
                _isHiddenDeleteCommand = value;
                RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }

        private string _isHiddenSettingCommand;
        public string IsHiddenSettingCommand
        {
            get { return _isHiddenSettingCommand; }
            set
            {
                _isHiddenSettingCommand = value;
                RaisePropertyChanged("IsHiddenSettingCommand");
            }
        }
        /// <summary>
        /// 是否Loading
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// True while a load is running. Only the newest worker's completion sets it back to false.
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

        /// <summary>
        /// 数据集展示列表
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// Set to null when each load starts and replaced with the newest worker's result, which is
        /// null if that query threw.
        /// </summary>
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
        /// 当前行
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// Only Update reads this. Delete and SettingPerm use the ticked rows instead.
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

        /// <summary>
        /// All four buttons start collapsed, and each becomes visible only when
        /// UserPermition.HasPermition accepts the permission name that Language.TryGet returns for
        /// its key. The add and update keys are the same ones RolePermissionsAddViewModel checks
        /// for its save button. The first load starts on a worker before the commands are assigned.
        /// </summary>
        public RolePermissionsListViewModel()
        {
            this.IsHiddenAddCommand = COLLAPSED;
            this.IsHiddenUpdateCommand = COLLAPSED;
            this.IsHiddenDeleteCommand = COLLAPSED;
            this.IsHiddenSettingCommand = COLLAPSED;
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddRole")))
            {
                this.IsHiddenAddCommand = VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateRole")))
            {
                this.IsHiddenUpdateCommand = VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.DeleteRole")))
            {
                this.IsHiddenDeleteCommand = VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdatepPerRole")))
            {
                this.IsHiddenSettingCommand = VISIBLE;
            }
            Query();
            this.AddCommand = new DelegateCommand(Add);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.UpdateCommand = new DelegateCommand(Update);
            this.SettingCommand = new DelegateCommand(SettingPerm);
            // Double-click reuses Update, so it edits the current Row exactly as the edit button
            // does.
            this.MouseDoubleClickModifyCommand = new DelegateCommand(Update);


            // The view passes its search text through SearchAction, which runs a filtered load.
            this.SearchAction = Search;
        }

        /// <summary>
        /// The newest query's worker; an older one that finishes later does not replace its rows.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _queryWorker;

        /// <summary>
        /// 查询
        /// </summary>
        public void Search(string str)
        {
            // A null or empty text gives "where 1=1", which returns every role, the same rows as
            // Query.
            string where = "";
            if (string.IsNullOrEmpty(str))
            {
                where = "where 1=1";

            }
            else
            {
                // The keyword is upper-cased to match upper() on each column, and single quotes
                // are doubled to stay inside the literal. For example, "ad" becomes "AD" and
                // matches any role whose name, description or modify_user contains AD in any
                // letter case.
                string keyword = str.ToUpper().Replace("'", "''");
                where = string.Format(@"where upper(t.name) like '%{0}%' or upper(t.description) like '%{1}%'   or upper(t.modify_user) like '%{2}%'", keyword, keyword, keyword);
            }
            try
            {
                string sql = string.Format(@"
                                select
	                                t.id,
	                                t.name,
	                                t.description,
	                                t.create_user,
	                                to_char(t.create_date,'yyyy-mm-dd hh24:mi') as create_date,
	                                t.modify_user,
	                                to_char(t.modify_date,'yyyy-mm-dd hh24:mi') as modify_date
                                from
	                                t_role t   {0} order by t.id desc
                            ", where);
                if (!string.IsNullOrEmpty(sql))
                {
                    // A new worker is created on each call. Any earlier worker still running is
                    // ignored when it completes.
                    System.ComponentModel.BackgroundWorker bwAPI = new System.ComponentModel.BackgroundWorker();
                    bwAPI.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // Clears the grid and shows the loading state first. If the query
                            // throws, the message is shown and e.Result stays null, so the grid
                            // ends up empty and IsLoading returns to false.
                            DataTable = null;
                            IsLoading = true;
                            e.Result = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    bwAPI.RunWorkerCompleted += (sender, e) =>
                    {
                        // Only the worker stored last in _queryWorker may publish. If a search
                        // starts after the initial load and finishes first, the initial load's
                        // later result is dropped.
                        if (sender != _queryWorker) return;
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    // Recorded before the worker starts so the completion check can compare
                    // against it.
                    _queryWorker = bwAPI;
                    bwAPI.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void Query()
        {
            try
            {
                // Selects the same columns as Search, so both loads produce the same table shape
                // for the grid, ordered by id with the highest first.
                string sql = @"
                                select
	                                t.id,
	                                t.name,
	                                t.description,
	                                t.create_user,
	                                to_char(t.create_date,'yyyy-mm-dd hh24:mi') as create_date,
	                                t.modify_user,
	                                to_char(t.modify_date,'yyyy-mm-dd hh24:mi') as modify_date
                                from
	                                t_role t order by t.id desc
                            ";
                // Same worker and stale-result pattern as Search, without the empty-sql check.
                System.ComponentModel.BackgroundWorker bwAPI = new System.ComponentModel.BackgroundWorker();
                bwAPI.DoWork += (sender, e) =>
                {
                    try
                    {
                        DataTable = null;
                        IsLoading = true;
                        e.Result = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };
                bwAPI.RunWorkerCompleted += (sender, e) =>
                {
                    if (sender != _queryWorker) return;
                    DataTable = (DataTable)e.Result;
                    IsLoading = false;
                };
                _queryWorker = bwAPI;
                bwAPI.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        private void Add()
        {
            try
            {
                // A null Id makes RolePermissionsAddViewModel.Query check the add-role permission
                // and load with id 0, so the dialog's save creates a new role. The list reloads
                // only if ShowDialog returns true.
                RolePermissionsAddWindow win = new RolePermissionsAddWindow();
                (win.DataContext as RolePermissionsAddViewModel).Id = null;
                var result = win.ShowDialog();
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

        /// <summary>
        /// 修改回调
        /// </summary>
        private void Update()
        {
            // Opens the edit dialog for the current Row's ID, or only shows a prompt when no row
            // is current. The list reloads only on a true dialog result.
            int? id = null;
            if (Row != null)
            {
                id = Converter.Convert<int?>(Row["ID"]);
                RolePermissionsAddWindow win = new RolePermissionsAddWindow();
                (win.DataContext as RolePermissionsAddViewModel).Id = id;
                var result = win.ShowDialog();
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

        /// <summary>
        /// 设置权限
        /// </summary>
        private void SettingPerm()
        {
            // Keys are 1-based row positions and values are the id text. For example, ticking rows
            // 2 and 5 gives two entries, keyed "2" and "5", so the count check below rejects it.
            Dictionary<string, string> selectedData = new Dictionary<string, string>();
            // A null DataTable stops the loop before the first row, leaving zero entries and
            // leading to the no-selection message.
            for (int i = 0; DataTable != null && i < DataTable.Rows.Count; i++)
            {
                if (bool.Parse(DataTable.Rows[i]["IsSelected"].ToString()))
                {
                    selectedData.Add((i + 1).ToString(), DataTable.Rows[i]["id"].ToString());
                }
            }
            // More than one ticked row shows a message and opens nothing. Zero ticked rows falls
            // through to the final branch, which shows a different message.
            if (selectedData.Count > 1)
            {
                MessageBox.Show("只能修改一条数据哟！");
            }
            else if (selectedData.Count == 1)
            {
                // With exactly one entry, the loop body runs once. The id text is converted to
                // long? for SettingPermissionsViewModel.Id.
                foreach (var item in selectedData)
                {
                    long? id = Converter.Convert<long?>(item.Value);
                    PermissionsSettingWindow win = new PermissionsSettingWindow();
                    (win.DataContext as SettingPermissionsViewModel).Id = id;
                    // The list reloads only when the settings dialog returns true.
                    var result = win.ShowDialog();
                    if (result == true)
                    {
                        Query();
                    }
                }
            }
            else
            {
                MessageBox.Show("请选择需要处理的数据");
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void Delete()
        {
            try
            {
                // Collects the ID text of rows whose IsSelected cell parses as true. bool.Parse
                // throws on anything but True or False, and the outer catch reports it.
                var checks = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                // When no row is ticked, only a prompt is shown and no request is sent.
                if (checks.Count > 0)
                {
                    MessageBoxResult result = MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Role"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.OK)
                    {
                        {
                            // Builds one {"id": n} object per ticked row, so ids 4 and 9 are sent
                            // as [{"id":4},{"id":9}] in one POST.
                            var arr = new System.Collections.Generic.List<dynamic>();
                            foreach (var item in checks)
                            {
                                System.Collections.Generic.Dictionary<string, long> data = new System.Collections.Generic.Dictionary<string, long>();
                                data.Add("id", long.Parse(item.ToString()));
                                arr.Add(data);
                            }
                            try
                            {
                                string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(arr);
                                // The list reloads only when Status is "success". Otherwise the
                                // server's Message is appended to the failure text.
                                var ret = DataRequest.Post<int?>("/role/delete", jsonData);
                                if (ret.Status == "success")
                                {
                                    MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                    Query();
                                }
                                else
                                {
                                    MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + ret.Message);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed request or serialization shows the message and returns
                                // without reloading.
                                MessageBox.Show(ex.Message);
                                return;
                            }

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
    }
}
