/*
 * Loads one t_cash_out row into a dictionary keyed by column name, lets it be edited, and sends it
 * back to the server as a new or changed record. The window's Loaded handler runs QueryCommand.
 * Query sets the save button's visibility from the user's permission, turns a null Id into 0 and
 * replaces Data with the queried row. SaveCommand reads the uppercase column keys back out of Data
 * and converts each one to a typed value. It stops at the first missing required field, then posts
 * JSON to the add or update endpoint chosen by the ID. A successful save sets the window's
 * DialogResult to true, and CloseCommand closes the window without setting it.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System.Windows;
using System;
using System.Collections.Generic;
using PAY.Client.Utils;
using PAY.Client.Models;

namespace PAY.Client.ViewModels.Trading
{
    /// <summary>
    /// 出账录入（t_cash_out）：Id 为空时新增，否则修改
    /// </summary>
    public class CashOutInputViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// Backing field for the save button's visibility; it holds a VisibilityModel string and
        /// stays null until Query runs.
        /// </summary>
        private string _isHiddenSaveCommand;

        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set { _isHiddenSaveCommand = value; RaisePropertyChanged("IsHiddenSaveCommand"); }
        }

        /// <summary>
        /// Key of the row to load. Query turns null into 0 so the SQL parameter is never null, and
        /// Save chooses add or update from the ID in Data, not from this property.
        /// </summary>
        private long? _id;

        public long? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>
        /// Starts empty rather than null, but Save reads "ID", "ACCOUNT_ID" and the other keys
        /// through the indexer, so it needs the dictionary that Query returns; with the empty one
        /// the first lookup throws and the catch shows the message.
        /// </summary>
        private Dictionary<string, Object> _data = new Dictionary<string, object>();

        public Dictionary<string, Object> Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        public CashOutInputViewModel()
        {
            this.QueryCommand = new DelegateCommand(this.Query);
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }

        public void Query()
        {
            try
            {
                // Set to collapsed first, so the button stays hidden unless the permission check
                // below succeeds.
                IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddCashOut")))
                {
                    IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                }
                if (!this.Id.HasValue)
                {
                    this.Id = 0;
                }
                var sql = @"
                            select
                                c.id,
                                c.account_id,
                                c.amount,
                                c.original_amount,
                                c.currency,
                                c.accept_way,
                                c.accept_no,
                                c.accept_user,
                                c.accept_bank,
                                c.doc_num,
                                c.description,
                                c.manager_name,
                                c.pay_account,
                                c.pay_date,
                                c.status,
                                c.memo
                            from
                                t_cash_out c where c.id = ?";

                // The Id is the single ? parameter; if the query throws, Data keeps its previous
                // value and the exception text is shown.
                this.Data = DataRequest.QueryDictionary(sql, new object[] { this.Id }, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        public void Save(Window win)
        {
            if (this.Data == null)
            {
                return;
            }

            try
            {
                // The same ID picks the endpoint below: for example, null or 0 leads to add and 42
                // leads to update.
                var id = Converter.Convert<long?>(this.Data["ID"]);
                var obj = new
                {
                    Id = id,
                    AccountId = Converter.Convert<int?>(this.Data["ACCOUNT_ID"]),
                    Amount = Converter.Convert<decimal?>(this.Data["AMOUNT"]),
                    OriginalAmount = Converter.Convert<decimal?>(this.Data["ORIGINAL_AMOUNT"]),
                    Currency = Converter.Convert<string>(this.Data["CURRENCY"]),
                    AcceptWay = Converter.Convert<int?>(this.Data["ACCEPT_WAY"]),
                    AcceptNo = Converter.Convert<string>(this.Data["ACCEPT_NO"]),
                    AcceptUser = Converter.Convert<string>(this.Data["ACCEPT_USER"]),
                    AcceptBank = Converter.Convert<string>(this.Data["ACCEPT_BANK"]),
                    DocNum = Converter.Convert<string>(this.Data["DOC_NUM"]),
                    Description = Converter.Convert<string>(this.Data["DESCRIPTION"]),
                    ManagerName = Converter.Convert<string>(this.Data["MANAGER_NAME"]),
                    PayAccount = Converter.Convert<string>(this.Data["PAY_ACCOUNT"]),
                    PayDate = Converter.Convert<DateTime?>(this.Data["PAY_DATE"]),
                    Memo = Converter.Convert<string>(this.Data["MEMO"]),
                };
                // The four required fields are checked in this order and only the first missing
                // one is reported per click; the other fields may be null and are serialized as
                // null.
                if (obj.AccountId == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.ClientAccount"));
                    return;
                }
                if (obj.Amount == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.CashOut.List.Amount"));
                    return;
                }
                if (obj.AcceptWay == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.CashOut.List.AcceptType"));
                    return;
                }
                if (obj.PayDate == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.CashOut.List.PayOperationDate"));
                    return;
                }
                string postData = JsonConvert.SerializeObject(obj);
                // Any ID of zero or below counts as new, so -1 also goes to /cashOut/add.
                var isAdd = id == null || id <= 0;
                var result = DataRequest.Post<int?>(isAdd ? "/cashOut/add" : "/cashOut/update", postData, 60000, true);
                // Only the exact status "success" counts; anything else leaves the window open and
                // appends the server's message to the failure text.
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get(isAdd ? "Lang.AddSuccess" : "Lang.UpdateSuccess"));
                    // Setting DialogResult closes a modally shown window and makes ShowDialog
                    // return true to the caller.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get(isAdd ? "Lang.AddFailed" : "Lang.UpdateFailed") + " " + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so a modal caller's ShowDialog returns false.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
