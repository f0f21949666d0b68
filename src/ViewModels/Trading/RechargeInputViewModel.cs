/*
 * Loads one t_receipt row into a dictionary keyed by column name for editing and posts it back as
 * a new or changed receipt. QueryCommand runs from the window's Loaded handler. It sets the save
 * button's visibility from the AddReceipt permission, turns a null Id into 0 and replaces Data
 * with the row. SaveCommand converts Data's uppercase column keys to typed values and stops at the
 * first missing required field. It then serializes the values to JSON and posts them to
 * /recharge/add or /recharge/update, depending on the ID. A "success" status sets DialogResult to
 * true, and CloseCommand closes the window without it.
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
    /// 收款录入（t_receipt）：Id 为空时新增，否则修改
    /// </summary>
    public class RechargeInputViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        private string _isHiddenSaveCommand;

        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set { _isHiddenSaveCommand = value; RaisePropertyChanged("IsHiddenSaveCommand"); }
        }

        /// <summary>
        /// Key of the receipt to load. Query turns null into 0, and Save makes the add or update
        /// decision from Data's ID, not from this property.
        /// </summary>
        private int? _id;

        public int? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>
        /// Save looks up fixed keys such as "PAY_WAY" and "RECEIPT_DATE" through the indexer, so
        /// Data must hold every column of the query; a missing key throws and the catch shows the
        /// message.
        /// </summary>
        private Dictionary<string, Object> _data = new Dictionary<string, object>();

        public Dictionary<string, Object> Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        public RechargeInputViewModel()
        {
            this.QueryCommand = new DelegateCommand(this.Query);
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }

        public void Query()
        {
            try
            {
                // Hidden by default; only a successful permission check shows the button.
                IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddReceipt")))
                {
                    IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                }
                if (!this.Id.HasValue)
                {
                    this.Id = 0;
                }
                var sql = @"
                            select
                                t.id,
                                t.account_id,
                                t.amount,
                                t.original_amount,
                                t.currency,
                                t.invoice_num,
                                t.doc_num,
                                t.ref_num,
                                t.description,
                                t.pay_way,
                                t.receipt_date,
                                t.collection_account,
                                t.status,
                                t.memo
                            from
                                t_receipt t where t.id = ?";

                // The Id fills the single ? parameter; on an exception the old Data stays in place
                // and the message is shown.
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
                // Read as int? to match the Id property; a null, zero or negative value means a
                // new receipt.
                var id = Converter.Convert<int?>(this.Data["ID"]);
                var obj = new
                {
                    Id = id,
                    AccountId = Converter.Convert<int?>(this.Data["ACCOUNT_ID"]),
                    Amount = Converter.Convert<decimal?>(this.Data["AMOUNT"]),
                    OriginalAmount = Converter.Convert<decimal?>(this.Data["ORIGINAL_AMOUNT"]),
                    Currency = Converter.Convert<string>(this.Data["CURRENCY"]),
                    InvoiceNum = Converter.Convert<string>(this.Data["INVOICE_NUM"]),
                    DocNum = Converter.Convert<string>(this.Data["DOC_NUM"]),
                    RefNum = Converter.Convert<string>(this.Data["REF_NUM"]),
                    Description = Converter.Convert<string>(this.Data["DESCRIPTION"]),
                    PayWay = Converter.Convert<int?>(this.Data["PAY_WAY"]),
                    ReceiptDate = Converter.Convert<DateTime?>(this.Data["RECEIPT_DATE"]),
                    CollectionAccount = Converter.Convert<string>(this.Data["COLLECTION_ACCOUNT"]),
                    Memo = Converter.Convert<string>(this.Data["MEMO"]),
                };
                // Checked in the order AccountId, Amount, PayWay, ReceiptDate; the first null one
                // is reported and nothing is posted. Optional fields such as InvoiceNum or RefNum
                // are sent as null.
                if (obj.AccountId == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.ClientAccount"));
                    return;
                }
                if (obj.Amount == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Amount"));
                    return;
                }
                if (obj.PayWay == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.ReceiptWay"));
                    return;
                }
                if (obj.ReceiptDate == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.ReceiptDate"));
                    return;
                }
                string postData = JsonConvert.SerializeObject(obj);
                // For example, an ID of 0 posts to "/recharge/add" and an ID of 7 posts to
                // "/recharge/update".
                var isAdd = id == null || id <= 0;
                var result = DataRequest.Post<int?>(isAdd ? "/recharge/add" : "/recharge/update", postData, 60000, true);
                // The status must equal "success" exactly; otherwise the failure text is shown
                // with the server's message and the window stays open.
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get(isAdd ? "Lang.AddSuccess" : "Lang.UpdateSuccess"));
                    // Closes a modally shown window and lets ShowDialog report the successful save
                    // as true.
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
        /// Closes without setting DialogResult, so a modal caller sees false.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
