/*
 * Backs the merchant list screen. It loads merchants, each joined to its account name, into a
 * DataTable on a BackgroundWorker, and shows or hides the add, update and delete buttons according
 * to the user's permissions. Query loads every merchant. Search, exposed to the view as
 * SearchAction, adds a text filter. Both store their worker in _queryWorker, so only the newest
 * load updates the grid. Add and Update open MerchantAddWindow and reload only when it returns
 * true. Delete posts the ids of rows marked in their IsSelected column and reloads on success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using PAY.Client.Views;
using PAY.Client.Utils;
using PAY.Client.Models;
using PAY.Client.Views.Sys;

namespace PAY.Client.ViewModels.Sys
{
    public class MerchantListViewModel : NotificationObject
    {
        public DelegateCommand AddCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }

        public DelegateCommand UpdateCommand { get; private set; }

        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        /// <summary>
        /// Lets the view pass search text in. The constructor points it at Search.
        /// </summary>
        public Action<string> SearchAction { get; set; }

        /// <summary>
        /// Like the other IsHidden properties, it holds a VisibilityModel string that the
        /// constructor sets from one permission.
        /// </summary>
        private string _isHiddenAddCommand;

        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set { _isHiddenAddCommand = value; RaisePropertyChanged("IsHiddenAddCommand"); }
        }

        private string _isHiddenUpdateCommand;

        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set { _isHiddenUpdateCommand = value; RaisePropertyChanged("IsHiddenUpdateCommand"); }
        }

        private string _isHiddenDeleteCommand;

        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set { _isHiddenDeleteCommand = value; RaisePropertyChanged("IsHiddenDeleteCommand"); }
        }

        /// <summary>
        /// Set to true when a load begins. Only the newest worker's completion sets it back to
        /// false.
        /// </summary>
        private bool _isLoading = false;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }

        /// <summary>
        /// Set to null while a load runs. Delete reads its IsSelected and ID columns.
        /// </summary>
        private System.Data.DataTable _dataTable;

        public System.Data.DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; RaisePropertyChanged("DataTable"); }
        }

        /// <summary>
        /// The grid's current row. Update reads its ID, and null means nothing is selected.
        /// </summary>
        private System.Data.DataRowView _row;

        public System.Data.DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }

        public MerchantListViewModel()
        {
            // All three buttons start collapsed. Each permission check below shows only its own
            // button.
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddMerchant")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }

            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateMerchant")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }

            if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.DeleteMerchant")))
            {
                IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }

            // Query only starts a worker and returns, so the commands below are assigned before
            // any rows arrive.
            Query();

            this.AddCommand = new DelegateCommand(this.Add);

            this.DeleteCommand = new DelegateCommand(this.Delete);

            this.UpdateCommand = new DelegateCommand(this.Update);

            // A double-click runs the same Update as the button, so it also needs a selected Row.
            this.MouseDoubleClickModifyCommand = new DelegateCommand(this.Update);

            this.SearchAction = new Action<string>(this.Search);
        }

        /// <summary>
        /// The newest query's worker; an older one that finishes later does not replace its rows.
        /// </summary>
        private BackgroundWorker _queryWorker;

        /// <summary>
        /// Null or empty text gives "where 1=1", which keeps every row. Otherwise the text is
        /// upper-cased and each single quote is doubled, then matched between % wildcards against
        /// the account name, secret key and modify user.
        /// </summary>
        public void Search(string str)
        {
            var where = "";
            if (string.IsNullOrEmpty(str))
            {
                where = "where 1=1";
            }
            else
            {
                // For example, O'Neil becomes O''NEIL, giving like '%O''NEIL%' in each of the
                // three conditions.
                var escaped = str.ToUpper().Replace("'", "''");
                where = string.Format("where upper(a.name) like '%{0}%' or upper(m.secret_key) like '%{1}%'   or upper(m.modify_user) like '%{2}%'", escaped, escaped, escaped);
            }
            try
            {
                // Differs from Query's SQL only by the where clause. create_date is formatted as
                // text down to the minute, while modify_date is returned unformatted.
                var sql = string.Format(@"
                                 select
	                                 m.id,
                                    m.account_id,
                                    a.name as account_name,
                                    m.type,
                                    m.secret_key,
                                    m.status,
                                    m.memo,
                                    m.create_user,
                                    to_char(m.create_date,'yyyy-mm-dd hh24:mi') as create_date,
                                    m.modify_user,
                                    m.modify_date
                                from
	                                t_merchant m
                                    left join t_account a on a.id = m.account_id
                                    {0}
                                    order by m.id desc
                            ", where);

                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += delegate(object sender, DoWorkEventArgs e)
                    {
                        try
                        {
                            // Clears the table and raises IsLoading before the request, so the
                            // grid shows the loading state.
                            this.DataTable = null;
                            this.IsLoading = true;
                            // If this throws, the message is shown and e.Result stays null, so the
                            // completion handler sets DataTable to null.
                            e.Result = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    bw.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                        // When a newer Search or Query has replaced _queryWorker, this result is
                        // dropped and IsLoading is left for the newer worker to clear.
                        if (sender != _queryWorker) return;
                        this.DataTable = (System.Data.DataTable)e.Result;
                        this.IsLoading = false;
                    };

                    // Recorded before RunWorkerAsync, so the completion check compares against
                    // this worker.
                    _queryWorker = bw;
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Loads every merchant, newest id first. The constructor, Add, Update and Delete call it
        /// to refresh the grid.
        /// </summary>
        public void Query()
        {
            try
            {
                // Same columns and join as Search, without a where clause.
                var sql = @"
                                select
	                                 m.id,
                                    m.account_id,
                                    a.name as account_name,
                                    m.type,
                                    m.secret_key,
                                    m.status,
                                    m.memo,
                                    m.create_user,
                                    to_char(m.create_date,'yyyy-mm-dd hh24:mi') as create_date,
                                    m.modify_user,
                                    m.modify_date
                                from
	                                t_merchant m
                                    left join t_account a on a.id = m.account_id
                                    order by m.id desc
                            ";

                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += delegate(object sender, DoWorkEventArgs e)
                    {
                        try
                        {
                            this.DataTable = null;
                            this.IsLoading = true;
                            e.Result = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    bw.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                        if (sender != _queryWorker) return;
                        this.DataTable = (System.Data.DataTable)e.Result;
                        this.IsLoading = false;
                    };

                    _queryWorker = bw;
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Sets Id to null explicitly, so the dialog's Query treats it as a new merchant and checks
        /// the add permission.
        /// </summary>
        public void Add()
        {
            try
            {
                MerchantAddWindow merchantAddWindow = new MerchantAddWindow();
                (merchantAddWindow.DataContext as MerchantAddViewModel).Id = null;
                var isTrue = merchantAddWindow.ShowDialog();

                // Reloads only after a successful save. Closing or cancelling the dialog returns
                // false and skips the reload.
                if (isTrue == true)
                {
                    Query();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Edits only the highlighted Row, independent of the IsSelected checkboxes that Delete
        /// uses.
        /// </summary>
        public void Update()
        {
            int? id = null;
            if (this.Row != null)
            {
                // The grid's ID becomes the dialog's Id, so the dialog loads that merchant and
                // takes its update branch.
                id = Converter.Convert<int?>(Row["ID"]);
                MerchantAddWindow merchantAddWindow = new MerchantAddWindow();
                (merchantAddWindow.DataContext as MerchantAddViewModel).Id = id;
                var isTrue = merchantAddWindow.ShowDialog();

                if (isTrue == true)
                {
                    Query();
                }
            }
            else
            {
                // Shown when no row is selected, in which case no dialog opens.
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// Asks for OK/Cancel confirmation, and Cancel does nothing. A failed post shows the server
        /// message and leaves the grid unchanged.
        /// </summary>
        public void Delete()
        {
            try
            {
                // Boolean.Parse throws on any IsSelected text other than True or False. The outer
                // catch shows that message.
                var ids = this.DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (ids.Count > 0)
                {
                    var messageBoxResult = MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Merchant"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (messageBoxResult == MessageBoxResult.OK)
                    {
                        List<Object> items = new List<Object>();
                        // Each id becomes its own {"id": n} object, so selected ids 5 and 3 post
                        // as [{"id":5},{"id":3}].
                        foreach (var id in ids)
                        {
                            Dictionary<string, long> obj = new Dictionary<string, long>();
                            obj.Add("id", long.Parse(id.ToString()));
                            items.Add(obj);
                        }
                        try
                        {
                            string postData = JsonConvert.SerializeObject(items);
                            var result = DataRequest.Post<int?>("/merchant/delete", postData, 60000, true);

                            if (result.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                // Reloads so the deleted rows disappear and the selection marks
                                // start over.
                                Query();//刷新
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }
                        }
                        catch (Exception ex)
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
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
