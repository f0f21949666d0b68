/*
 * Backs the merchant app list. It loads the merchant app rows with their account names into a
 * DataTable on a background worker, filters them by keyword through Search, and opens the add/edit
 * dialog or posts deletes for checked rows. The add, update and delete buttons get their
 * visibility once in the constructor, from the user's permissions. Search and Query share
 * _queryWorker, so only the most recently started load writes DataTable. Add, Update and Delete
 * reload through Query after a successful dialog or delete, which drops any keyword filter.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PAY.Client.Models;
using PAY.Client.Utils;
using PAY.Client.Views.Sys;
using System.Windows;
using System.Data;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace PAY.Client.ViewModels.Sys
{
    /// <summary>
    /// 商户 列表页面
    /// </summary>
    public class MerchantAppListViewModel : NotificationObject
    {
        #region 列表模块
        private bool _isLoading = false;
        private string _isHiddenAddCommand;
        private string _isHiddenUpdateCommand;
        private string _isHiddenDeleteCommand;
        /// <summary>
        /// Rows carry an ID column, read by Update and Delete, and an IsSelected column, read by
        /// Delete.
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// The single current row: Update edits only this row, while Delete goes by the IsSelected
        /// flags instead.
        /// </summary>
        private DataRowView _row;

        #region 事件
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        /// <summary>
        /// Double-click runs the same Update as the update button.
        /// </summary>
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        /// <summary>
        /// Assigned to Search in the constructor; invoking it with a keyword starts a filtered
        /// load.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        #endregion

        #region 页面控制属性
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                this.RaisePropertyChanged("IsHiddenAddCommand");
            }
        }

        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                this.RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }

        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set
            {
                _isHiddenDeleteCommand = value;
                this.RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; this.RaisePropertyChanged("IsLoading"); }
        }

        #endregion

        #region 属性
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

        #endregion

        #endregion

        /// <summary>
        /// Each visibility starts COLLAPSED and turns VISIBLE only if its own permission is held.
        /// Permissions are read only here, not on each refresh.
        /// </summary>
        public MerchantAppListViewModel()
        {
            this.IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            this.IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            this.IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddMerchantApp")))
            {
                this.IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateMerchantApp")))
            {
                this.IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.DeleteMerchantApp")))
            {
                this.IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }
            // Query starts the first load before the commands are assigned; the load runs on a
            // worker, so the constructor returns before any rows arrive.
            this.Query();
            this.AddCommand = new DelegateCommand(this.Add);
            this.DeleteCommand = new DelegateCommand(this.Delete);
            this.UpdateCommand = new DelegateCommand(this.Update);
            this.MouseDoubleClickModifyCommand = new DelegateCommand(this.Update);
            this.SearchAction = new Action<string>(Search);
        }

        /// <summary>
        /// The newest query's worker; an older one that finishes later does not replace its rows.
        /// </summary>
        private BackgroundWorker _queryWorker;

        /// <summary>
        /// A null or empty keyword uses "where 1=1", which matches every row. Otherwise the keyword
        /// is upper-cased and its single quotes are doubled, then matched as a substring against
        /// the upper-cased account name, app name, app key and modify user. For example, "o'k"
        /// becomes O''K and each column is tested with like '%O''K%'.
        /// </summary>
        public void Search(string str)
        {
            string where = "";
            if (string.IsNullOrEmpty(str))
            {
                where = "where 1=1";
            }
            else
            {
                string keyword = str.ToUpper().Replace("'", "''");
                where = string.Format("where upper(a.name) like '%{0}%' or upper(m.app_name) like '%{1}%'   or upper(m.app_key) like '%{2}%'   or upper(m.modify_user) like '%{3}%'", keyword, keyword, keyword, keyword);
            }
            try
            {
                // The where clause fills the {0} slot ahead of order by, so filtered results stay
                // in descending id order.
                string sql = string.Format(@"
                                select
	                                m.id,
                                    m.account_id,
                                    a.name as account_name,
                                    m.app_name,
                                    m.app_key,
                                    m.status,
                                    m.memo,
                                    m.create_user,
                                    to_char(m.create_date,'yyyy-mm-dd hh24:mi') as create_date,
                                    m.modify_user,
                                    m.modify_date
                                from
	                                t_merchant_app m
                                    left join t_account a on a.id = m.account_id 
                                    {0}
                                    order by m.id desc
                            ", where);

                if (!string.IsNullOrEmpty(sql))
                {
                    // Each call creates a fresh worker, and _queryWorker is assigned before
                    // RunWorkerAsync so the completed handler can compare its sender against it.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // The grid empties and the loading flag rises as soon as the load
                            // begins.
                            this.DataTable = null;
                            this.IsLoading = true;

                            // If the query throws, the message is shown and e.Result stays null,
                            // so the completed handler sets DataTable to null and still clears
                            // IsLoading.
                            e.Result = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                        }
                        catch (Exception err)
                        {
                            MessageBox.Show(err.Message);
                        }
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        // BackgroundWorker raises this on the thread that started it. A superseded
                        // worker returns without clearing IsLoading and leaves that to the newest
                        // worker.
                        if (sender != _queryWorker) return;
                        this.DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    _queryWorker = bw;
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// The same load as Search with an empty keyword, but without any where clause. Every
        /// refresh after add, update or delete comes through here and so shows all rows again.
        /// </summary>
        public void Query()
        {           
            try
            {
                string sql = @"
                                select
	                                m.id,
                                    m.account_id,
                                    a.name as account_name,
                                    m.app_name,
                                    m.app_key,
                                    m.status,
                                    m.memo,
                                    m.create_user,
                                    to_char(m.create_date,'yyyy-mm-dd hh24:mi') as create_date,
                                    m.modify_user,
                                    m.modify_date
                                from
	                                t_merchant_app m
                                    left join t_account a on a.id = m.account_id 
                                    order by m.id desc
                            ";

                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            this.DataTable = null;
                            this.IsLoading = true;

                            e.Result = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                        }
                        catch (Exception err)
                        {
                            MessageBox.Show(err.Message);
                        }
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        if (sender != _queryWorker) return;
                        this.DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    _queryWorker = bw;
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }
        /// <summary>
        /// Id is set to null so the dialog opens in add mode; the list reloads only when the dialog
        /// reports success.
        /// </summary>
        public void Add()
        {
            try
            {
                MerchantAppAddWindow win = new MerchantAppAddWindow();
                (win.DataContext as MerchantAppAddViewModel).Id = null;
                if (win.ShowDialog() == true)
                {
                    Query();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Opens the dialog in edit mode for the current row's ID; with no current row it only
        /// shows the prompt.
        /// </summary>
        public void Update()
        {
            string id = null;
            if (Row != null)
            {
                // If ID converts to an empty string, the dialog treats it as add mode, because its
                // mode test is string.IsNullOrEmpty.
                id = Converter.Convert<string>(Row["ID"]);
                MerchantAppAddWindow win = new MerchantAppAddWindow();
                (win.DataContext as MerchantAppAddViewModel).Id = id;
                if (win.ShowDialog() == true)
                {
                    Query();
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        public void Delete()
        {
            try
            {
                // Each IsSelected value goes through bool.Parse, so a value other than True or
                // False throws and the outer catch reports it. A null DataTable also ends in that
                // catch.
                List<string> strs = (from i in DataTable.AsEnumerable() where bool.Parse(i["IsSelected"].ToString()) select i["ID"].ToString()).ToList();
                if (strs.Count > 0)
                {
                    // One confirmation covers all checked rows; Cancel sends nothing.
                    MessageBoxResult mbr = MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.MerchantApp"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (mbr == MessageBoxResult.OK)
                    {
                        // The payload is a JSON array of single-key objects; for example, checked
                        // IDs 7 and 9 become [{"id":"7"},{"id":"9"}].
                        List<object> paramList = new List<object>();
                        foreach (string str in strs)
                        {
                            var param = new Dictionary<string, string>();
                            param.Add("id", str.ToString());
                            paramList.Add(param);
                        }
                        try
                        {
                            string postData = JsonConvert.SerializeObject(paramList);

                            // Success is judged only by the Status string, and on success the list
                            // reloads through Query.
                            Result<int?> result = DataRequest.Post<int?>("/merchantApp/delete", postData, 60000, true);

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
                        catch (Exception err)
                        {
                            MessageBox.Show(err.Message);
                            return;
                        }

                    }
                }
                else
                {
                    // No row is checked, so only the prompt is shown and no request is sent.
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        
    }
}
