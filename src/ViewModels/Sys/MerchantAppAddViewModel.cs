/*
 * Backs the add/edit dialog for one merchant app record. Query picks the mode from Id. It sets the
 * save button's visibility and the read-only flag from the user's permissions, and in edit mode it
 * loads the record's fields into the bound properties. SelectCustomerCommand opens a customer
 * picker to fill AccountId and AccountName. SaveCommand validates the fields, posts them as JSON
 * to an add or update endpoint, and closes the dialog with a true result on success. Id is the
 * shared mode switch: null or empty means add, anything else means edit, so it has to be set
 * before Query runs.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PAY.Client.Models;
using PAY.Client.Utils;
using PAY.Client.Views.Customer;

namespace PAY.Client.ViewModels.Sys
{
    public class MerchantAppAddViewModel : NotificationObject
    {
        #region 新增/修改模块
        /// <summary>
        /// Holds a VisibilityModel value rather than a bool; Query sets it to COLLAPSED first and
        /// to VISIBLE only when the user holds the permission for the current mode.
        /// </summary>
        private string _isHiddenSaveCommand;
        /// <summary>
        /// Null until Query runs, then false in add mode and true in edit mode.
        /// </summary>
        private bool? _isReadOnlyCommand;

        /// <summary>
        /// _appId is the record key sent as "id" in the save payload and is required in both modes,
        /// while _id only chooses between add and edit.
        /// </summary>
        private string _appId;
        private string _id;
        /// <summary>
        /// Null means no customer has been picked, which Save rejects.
        /// </summary>
        private long? _accountId;
        private string _accountName;
        private string _appName;
        private string _appKey;
        /// <summary>
        /// Status and memo are never validated and may be posted as null.
        /// </summary>
        private int? _status;
        private string _memo;

        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// Save and Close take the dialog Window as the command parameter so the view model can set
        /// its result or close it.
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand SelectCustomerCommand { get; private set; }
        
        #region 页面控制属性
        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set
            {
                _isHiddenSaveCommand = value;
                this.RaisePropertyChanged("IsHiddenSaveCommand");
            }
        }
        public bool? IsReadOnlyCommand
        {
            get { return _isReadOnlyCommand; }
            set { _isReadOnlyCommand = value; this.RaisePropertyChanged("IsReadOnlyCommand"); }
        }

        #endregion


        public string AppId
        {
            get { return _appId; }
            set
            {
                _appId = value;
                this.RaisePropertyChanged("AppId");
            }
        }

        /// <summary>
        /// Setting Id neither reloads nor changes the mode by itself; Query must run afterwards to
        /// apply the mode and load the record.
        /// </summary>
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        public Nullable<long> AccountId
        {
            get { return _accountId; }
            set
            {
                _accountId = value;
                this.RaisePropertyChanged("AccountId");
            }
        }

        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                this.RaisePropertyChanged("AccountName");
            }
        }

        public string AppName
        {
            get { return _appName; }
            set
            {
                _appName = value;
                this.RaisePropertyChanged("AppName");
            }
        }

        public string AppKey
        {
            get { return _appKey; }
            set
            {
                _appKey = value;
                this.RaisePropertyChanged("AppKey");
            }
        }

        public Nullable<int> Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }

        /// <summary>
        /// Only wires the commands; nothing is loaded here, so the dialog stays empty until Query
        /// is executed.
        /// </summary>
        public MerchantAppAddViewModel()
        {
            this.QueryCommand = new DelegateCommand(this.Query);
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
            this.SelectCustomerCommand = new DelegateCommand(this.SelectCustomer);
        }

        private void SelectCustomer()
        {
            try
            {
                CustomerSelectWindow win = new CustomerSelectWindow();
                // ShowDialog returns true only when the picker is confirmed; cancelling leaves the
                // current account as it was.
                if (win.ShowDialog() == true)
                {

                    // A null ClientId clears AccountId, so Save then refuses the form until
                    // another customer is picked.
                    this.AccountId = win.ClientId == null ? default(long?) : (long)(win.ClientId);
                    this.AccountName = win.ClientName;
                }
            }
            catch (Exception err)
            {
                // Failures while opening the picker are shown to the user and not rethrown.
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// 编辑或修改时的查询
        /// </summary>
        public void Query()
        {
            try
            {
                // Starts hidden so the button appears only when the permission check for the
                // current mode passes.
                this.IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                if (string.IsNullOrEmpty(this.Id))
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddMerchantApp")))
                    {
                        this.IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                    // Add mode leaves the fields editable.
                    this.IsReadOnlyCommand = false;
                }
                else
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateMerchantApp")))
                    {
                        this.IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                    this.IsReadOnlyCommand = true;
                    // The left join still returns the record when its account row is absent;
                    // account_name then comes back null.
                    string sql = @"
                            select
	                                m.id,
                                    m.account_id,
                                    a.name as account_name,
                                    m.app_name,
                                    m.app_key,
                                    m.status,
                                    m.memo
                                from
	                                t_merchant_app m
                                    left join t_account a on a.id = m.account_id where m.id = ? ";

                    // Id fills the single ? placeholder. A null result means no row matched, and
                    // the fields keep their current values.
                    Dictionary<string, object> dic = DataRequest.QueryDictionary(sql, new object[] { this.Id }, true);

                    if (dic != null)
                    {
                        // Columns are read by upper-case key, and a missing key makes the
                        // dictionary indexer throw, which the catch below reports. AppId takes the
                        // row's id, so a later save carries the loaded key.
                        this.AppId = Converter.Convert<string>(dic["ID"]);
                        this.AccountId = Converter.Convert<Nullable<long>>(dic["ACCOUNT_ID"]);
                        this.AccountName = Converter.Convert<string>(dic["ACCOUNT_NAME"]);
                        this.AppName = Converter.Convert<string>(dic["APP_NAME"]);
                        this.AppKey = Converter.Convert<string>(dic["APP_KEY"]);
                        this.Status = Converter.Convert<Nullable<int>>(dic["STATUS"]);
                        this.Memo = Converter.Convert<string>(dic["MEMO"]);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Both branches build the same payload and run the same checks in the same order, stopping
        /// at the first missing field: id, account, app name, then app key. Example: AppId "A1"
        /// with no customer picked shows the required message for the account name and posts
        /// nothing.
        /// </summary>
        private void Save(Window win)
        {
            try
            {

                // The endpoint follows Id, not AppId: an empty Id posts to add even though AppId
                // is also required.
                if (string.IsNullOrEmpty(this.Id))
                {
                    var param = new { id = AppId, accountId = AccountId, appName = AppName, appKey = AppKey, status = Status, memo = Memo };
                    // Whitespace counts as missing, so an id of "  " is rejected just like an
                    // empty one.
                    if (string.IsNullOrWhiteSpace(param.id))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.MerchantApp.Add.Id"));
                        return;
                    }
                    if (param.accountId == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.MerchantApp.Add.AccountName"));
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(param.appName))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.MerchantApp.Add.AppName"));
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(param.appKey))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.MerchantApp.Add.AppKey"));
                        return;
                    }
                    // Json.NET uses the anonymous type's member names and includes nulls by
                    // default, e.g.
                    // {"id":"A1","accountId":5,"appName":"x","appKey":"k","status":null,"memo":null}.
                    string postContent = JsonConvert.SerializeObject(param);
                    // Add expects a long? result with a 60000 ms timeout; only the exact Status
                    // "success" counts as success.
                    Result<long?> result = DataRequest.Post<long?>("/merchantApp/add", postContent, 60000, true);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.AddSuccess"));
                        // Setting DialogResult on a window shown with ShowDialog closes it and
                        // makes ShowDialog return true, which is what tells the list to refresh.
                        win.DialogResult = true;
                    }
                    else
                    {
                        // On failure the dialog stays open with its input intact, and the server's
                        // message is appended to the text.
                        MessageBox.Show(Language.Get("Lang.AddFailed") + " " + result.Message);
                    }
                }
                else
                {
                    var param = new { id = AppId, accountId = AccountId, appName = AppName, appKey = AppKey, status = Status, memo = Memo };
                    if (string.IsNullOrWhiteSpace(param.id))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.MerchantApp.Add.Id"));
                        return;
                    }
                    if (param.accountId == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.MerchantApp.Add.AccountName"));
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(param.appName))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.MerchantApp.Add.AppName"));
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(param.appKey))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.MerchantApp.Add.AppKey"));
                        return;
                    }
                    string postContent = JsonConvert.SerializeObject(param);
                    // Update posts the same payload shape to its own endpoint, expects an int?
                    // result, and uses the same success rule.
                    Result<int?> result = DataRequest.Post<int?>("/merchantApp/update", postContent, 60000, true);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns false and the list does not
        /// reload.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
        #endregion

    }
}
