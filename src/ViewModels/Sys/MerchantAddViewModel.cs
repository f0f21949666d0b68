/*
 * Backs a dialog that creates or edits one merchant, bound to its view through notifying
 * properties and Prism commands. The opener sets Id first (null for a new merchant, a row id to
 * edit), and Query then decides whether saving is allowed and loads that row's fields by id.
 * SelectCustomer fills AccountId and AccountName from a customer picker. Save checks the required
 * fields and posts the values as JSON to the add or update endpoint, depending on Id. On success
 * it sets the window's DialogResult to true, which ends the modal dialog and tells the opener to
 * reload.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using PAY.Client.Utils;
using PAY.Client.Models;
using PAY.Client.Views.Customer;

namespace PAY.Client.ViewModels.Sys
{
    public class MerchantAddViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        public DelegateCommand SelectCustomerCommand { get; private set; }

        /// <summary>
        /// Holds a VisibilityModel string rather than a bool, so the view can bind it directly to
        /// the save button's visibility.
        /// </summary>
        private string _isHiddenSaveCommand;

        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set { _isHiddenSaveCommand = value; RaisePropertyChanged("IsHiddenSaveCommand"); }
        }

        /// <summary>
        /// Null marks a new merchant until Query runs and replaces it with 0. Save treats null, 0
        /// or a negative value as add and any positive value as update.
        /// </summary>
        private int? _id;

        public int? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>
        /// Filled by SelectCustomer or Query. Save refuses to post while it is null.
        /// </summary>
        private long?  _accountId;

        public long?  AccountId
        {
            get { return _accountId; }
            set { _accountId = value; RaisePropertyChanged("AccountId"); }
        }

        private string _accountName;

        public string AccountName
        {
            get { return _accountName; }
            set { _accountName = value; RaisePropertyChanged("AccountName"); }
        }

        /// <summary>
        /// Save rejects null, empty or whitespace-only values.
        /// </summary>
        private string _secretKey;

        public string SecretKey
        {
            get { return _secretKey; }
            set { _secretKey = value; RaisePropertyChanged("SecretKey"); }
        }

        /// <summary>
        /// Required by Save. Status and Memo are not checked and may be posted as null.
        /// </summary>
        private int?  _type;

        public int?  Type
        {
            get { return _type; }
            set { _type = value; RaisePropertyChanged("Type"); }
        }

        private int?  _status;

        public int?  Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }

        private string _memo;

        public string Memo
        {
            get { return _memo; }
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }

        public MerchantAddViewModel()
        {
            this.QueryCommand = new DelegateCommand(this.Query);
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
            this.SelectCustomerCommand = new DelegateCommand(this.SelectCustomer);
        }

        /// <summary>
        /// Opens the customer picker modally. Only a true dialog result copies the choice, so
        /// cancelling keeps the current account.
        /// </summary>
        private void SelectCustomer()
        {
            try
            {
                CustomerSelectWindow win = new CustomerSelectWindow();
                var isTrue = win.ShowDialog();
                if (isTrue == true)
                {
                    // A null ClientId clears AccountId instead of reading .Value from an empty
                    // nullable.
                    this.AccountId = win.ClientId==null? (long?) null : win.ClientId.Value;
                    this.AccountName = win.ClientName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }


        /// <summary>
        /// Needs Id to be set by the opener first, because it uses Id both to choose the permission
        /// and as the lookup key.
        /// </summary>
        public void Query()
        {
            try
            {
                // Starts collapsed on every call, so the button is shown only when the matching
                // permission check below passes.
                IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                if (!this.Id.HasValue)
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddMerchant")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                    // Replaces null with 0 so the lookup gets a concrete parameter. Save still
                    // sees 0 as "not positive" and takes the add branch.
                    this.Id = 0;
                }
                else
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateMerchant")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                }
                var sql = @"
                            select
	                                m.id,
                                    m.account_id,
                                    a.name as account_name,
                                    m.type,
                                    m.secret_key,
                                    m.status,
                                    m.memo
                                from
	                                t_merchant m
                                    left join t_account a on a.id = m.account_id where m.id = ?";

                // Id is bound to the single ? placeholder as the only element of the parameter
                // array.
                var data = DataRequest.QueryDictionary(sql, new object[] { this.Id }, true);
                // When the lookup returns null, every field keeps the value it already had.
                if (data != null)
                {
                    // Keys are read in upper case even though the SQL writes them in lower case,
                    // so renaming a column or alias means changing both places. Converter turns
                    // each raw value into the property's nullable type.
                    this.Id = Converter.Convert<int?>(data["ID"]); 
                    this.AccountId = Converter.Convert<long?>(data["ACCOUNT_ID"]); 
                    this.AccountName = Converter.Convert<string>(data["ACCOUNT_NAME"]); 
                    this.Type = Converter.Convert<int?>(data["TYPE"]); 
                    this.SecretKey = Converter.Convert<string>(data["SECRET_KEY"]); 
                    this.Status = Converter.Convert<int?>(data["STATUS"]); 
                    this.Memo = Converter.Convert<string>(data["MEMO"]); 
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

        }

        /// <summary>
        /// Both branches check AccountId, Type and SecretKey in that order and stop at the first
        /// missing one with a localised message. The update branch also sends Id. A non-success
        /// status leaves the dialog open and shows the server's message. Exceptions, including
        /// request failures, are shown and the dialog stays open.
        /// </summary>
        private void Save(Window win)
        {
            try
            {
                // For example, Id null or 0 after Query goes to add, and Id 42 goes to update.
                if (this.Id == null || this.Id <= 0)
                {
                    var obj = new
                    {
                        this.AccountId,
                        this.Type,
                        this.SecretKey,
                        this.Status,
                        this.Memo
                    };
                    if (obj.AccountId == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Merchant.Add.AccountName"));
                        return;
                    }
                    if (obj.Type == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Merchant.Add.Type"));
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(obj.SecretKey))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Merchant.Add.SecretKey"));
                        return;
                    }
                    // Newtonsoft takes the JSON property names from the anonymous type's members:
                    // AccountId, Type, SecretKey, Status and Memo, with no Id.
                    string postData = JsonConvert.SerializeObject(obj);
                    var result = DataRequest.Post<long?>("/merchant/add", postData, 60000, true);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.AddSuccess"));
                        // Setting DialogResult on a modal WPF window closes it, and ShowDialog in
                        // the opener returns true.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed") + " " + result.Message);
                    }
                }
                else
                {
                    var obj = new
                    {
                        this.Id,
                        this.AccountId,
                        this.Type,
                        this.SecretKey,
                        this.Status,
                        this.Memo
                    };
                    if (obj.AccountId == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Merchant.Add.AccountName"));
                        return;
                    }
                    if (obj.Type == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Merchant.Add.Type"));
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(obj.SecretKey))
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Merchant.Add.SecretKey"));
                        return;
                    }
                    // Same payload as the add branch, plus Id as its first property.
                    string postData = JsonConvert.SerializeObject(obj);
                    var result = DataRequest.Post<int?>("/merchant/update", postData, 60000, true);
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
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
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
    }
}
