/*
 * View model for a recharge-entry dialog. It collects a customer, recharge type, amount, currency,
 * receiving bank account, transfer time, memo and a receipt image, then posts them as JSON to
 * "/recharge/apply/add". Loading the view fills BankAccountDic, which is keyed by currency.
 * Picking a currency fills BankNameList and defaults the receiving bank, and picking a bank name
 * copies that entry's account name and number. The image can come from a file dialog, a drag or
 * the clipboard. Each of these writes the private ImageData, ImageName and ImageType fields that
 * Save later posts, and checks the image's MD5 against existing applications before Save checks it
 * again.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections.Generic;
using Microsoft.Win32;
using PAY.Client.Data;
using PAY.Client.Utils;
using PAY.Client.Views.Customer;
using PAY.Client.Models;
using System.Drawing;
using System.Text;
using System.Security.Cryptography;
using static PAY.Client.Utils.Language;
using PAY.Client.Ext;
using System.ComponentModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Reflection;

namespace PAY.Client.ViewModels.Trading
{
    public class AddRechargeInputViewModel : NotificationObject
    {
        #region binded property

        /// <summary>
        /// Recharge type sent as "type"; Save refuses to post while it is null.
        /// </summary>
        private int? _tradingType = null;
        public int? TradingType
        {
            get { return _tradingType; }
            set
            {
                _tradingType = value;
                this.RaisePropertyChanged("TradingType");
            }
        }

        private string _isHiddenSaveCommand = null;
        /// <summary>
        /// 经纪人是否可见充值保存按钮
        /// </summary>
        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set { _isHiddenSaveCommand = value; this.RaisePropertyChanged("IsHiddenSaveCommand"); }
        }

        private bool? _isReadOnlyAmount = null;
        /// <summary>
        /// 交易金额只读
        /// </summary>
        public bool? IsReadOnlyAmount
        {
            get { return _isReadOnlyAmount; }
            set { _isReadOnlyAmount = value; this.RaisePropertyChanged("IsReadOnlyAmount"); }
        }


        /// <summary>
        /// 数据
        /// </summary>
        private Dictionary<string, object> _data;
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// 费用ID，为空时新增
        /// </summary>
        private int? _id = null;
        /// <summary>
        /// Id of the record being edited; a null value means the dialog is creating a new entry.
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
                // IsCreateModel has no setter of its own and is computed from _id, so its change
                // notification must be raised here whenever Id changes.
                this.RaisePropertyChanged("IsCreateModel");
            }
        }

        /// <summary>
        /// 是否新建状态
        /// </summary>
        public bool IsCreateModel
        {
            get
            {
                // True only while no Id is set; for example, Id = 5 gives false.
                return !_id.HasValue;
            }
        }

        /// <summary>
        /// 客户Id
        /// </summary>
        private int? _accountId = null;
        /// <summary>
        /// Filled from the customer picker in SelectCustomer and required by Save, which posts it
        /// as "accountId".
        /// </summary>
        public int? AccountId
        {
            get { return _accountId; }
            set
            {
                _accountId = value;
                this.RaisePropertyChanged("AccountId");
            }
        }

        /// <summary>
        /// 客户
        /// </summary>
        private string _accountName = null;
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                this.RaisePropertyChanged("AccountName");
            }
        }

        /// <summary>
        /// 充值金额
        /// </summary>
        private decimal? _amount = null;
        /// <summary>
        /// Required by Save; a null amount stops the post with a "required" message.
        /// </summary>
        public decimal? Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                this.RaisePropertyChanged("Amount");
            }
        }

        /// <summary>
        /// 备注信息
        /// </summary>
        private string _memo;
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
        /// 币种
        /// </summary>
        private string _currency = null;
        /// <summary>
        /// Key into BankAccountDic when the currency is clicked, and posted as "arriveCurrency".
        /// </summary>
        public string Currency
        {
            get { return _currency; }
            set
            {
                _currency = value;
                this.RaisePropertyChanged("Currency");
            }
        }

        /// <summary>
        /// 银行卡开户地
        /// </summary>
        private string _rechargeAccountAddr;
        /// <summary>
        /// Holds the selected receiving bank name; ClickBankName matches it against BankNameList,
        /// and Save posts it as "collectionAccount" and requires it to be non-null.
        /// </summary>
        public string RechargeAccountAddr
        {
            get { return _rechargeAccountAddr; }
            set
            {
                _rechargeAccountAddr = value;
                this.RaisePropertyChanged("RechargeAccountAddr");
            }
        }

        /// <summary>
        /// 收款账户名称
        /// </summary>
        private string _rechargeAccountName;
        /// <summary>
        /// Filled from the matching BankNameList entry in ClickBankName; it is not part of the
        /// payload Save posts.
        /// </summary>
        public string RechargeAccountName
        {
            get { return _rechargeAccountName; }
            set
            {
                _rechargeAccountName = value;
                this.RaisePropertyChanged("RechargeAccountName");
            }
        }
        /// <summary>
        /// 收款账户
        /// </summary>
        private string _rechargeAccount;
        /// <summary>
        /// Set to the first entry's account by ClickCurrency and to the matching entry's account by
        /// ClickBankName.
        /// </summary>
        public string RechargeAccount
        {
            get { return _rechargeAccount; }
            set
            {
                _rechargeAccount = value;
                this.RaisePropertyChanged("RechargeAccount");
            }
        }

        /// <summary>
        /// 付款银行名称
        /// </summary>
        private string _description = null;
        /// <summary>
        /// Posted by Save as "description".
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                this.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// 业务回单号
        /// </summary>
        private string _certificateNum = null;
        public string CertificateNum
        {
            get { return _certificateNum; }
            set
            {
                _certificateNum = value;
                this.RaisePropertyChanged("CertificateNum");
            }
        }

        /// <summary>
        /// 客户转账时间
        /// </summary>
        private DateTime? _transferTime = null;
        /// <summary>
        /// Set to the current time by UpdateDate; Save rejects a value later than the moment of
        /// saving, and a null value skips that check.
        /// </summary>
        public DateTime? TransferTime
        {
            get { return _transferTime; }
            set
            {
                _transferTime = value;
                this.RaisePropertyChanged("TransferTime");
            }
        }

        /// <summary>
        /// 图片ID
        /// </summary>
        private string _imageId = null;
        public string ImageId
        {
            get { return _imageId; }
            set
            {
                _imageId = value;
                this.RaisePropertyChanged("ImageId");
            }
        }

        /// <summary>
        /// 图片
        /// </summary>
        private string _image = null;
        /// <summary>
        /// Local path of the chosen image; every image source sets it, and clearing a drop or paste
        /// resets it to null.
        /// </summary>
        public string Image
        {
            get { return _image; }
            set
            {
                _image = value;
                this.RaisePropertyChanged("Image");
            }
        }

        /// <summary>
        /// 图片宽度
        /// </summary>
        private string _imageWidth = null;
        /// <summary>
        /// Pixel width as text, read from the decoded image; it is reset to "350" (height "400")
        /// when a drop or paste yields nothing.
        /// </summary>
        public string ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                _imageWidth = value;
                this.RaisePropertyChanged("ImageWidth");
            }
        }

        /// <summary>
        /// 图片高度
        /// </summary>
        private string _imageHeight = null;
        public string ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                _imageHeight = value;
                this.RaisePropertyChanged("ImageHeight");
            }
        }

        private bool _loading = false;
        /// <summary>
        /// Cleared at the end of the drag-and-drop completion handler.
        /// </summary>
        public bool Loading
        {
            get { return _loading; }
            set { _loading = value; this.RaisePropertyChanged("Loading"); }
        }

        /// <summary>
        /// 图片URL
        /// </summary>
        private string _imageUrl = null;
        /// <summary>
        /// Set to the dropped or pasted file path; SelectImage sets only Image, not this property.
        /// </summary>
        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                _imageUrl = value;
                this.RaisePropertyChanged("ImageUrl");
            }
        }

        /// <summary>
        /// 银行账号
        /// </summary>
        private Dictionary<string, object> _bankAccountDic;
        /// <summary>
        /// Bank accounts grouped by currency code, filled by Query; each value must be convertible
        /// to a list of dictionaries with "bank", "accountname" and "account" keys for
        /// ClickCurrency to work.
        /// </summary>
        public Dictionary<string, object> BankAccountDic
        {
            get { return _bankAccountDic; }
            set
            {
                _bankAccountDic = value;
                this.RaisePropertyChanged("BankAccountDic");
            }
        }

        /// <summary>
        /// 银行名称
        /// </summary>
        private ObservableCollection<Bank> _bankNameList;
        /// <summary>
        /// Choices for the receiving bank, rebuilt by ClickCurrency for the current currency and
        /// searched by ClickBankName.
        /// </summary>
        public ObservableCollection<Bank> BankNameList
        {
            get { return _bankNameList; }
            set
            {
                _bankNameList = value;
                this.RaisePropertyChanged("BankNameList");
            }
        }
        #endregion
        public DelegateCommand LoadedCommand { get; private set; }
        public DelegateCommand UnloadedCommand { get; private set; }
        public DelegateCommand SelectCustomerCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand SelectImageCommand { get; private set; }
        public DelegateCommand WindowClosedCommand { get; private set; }
        public DelegateCommand DateClickCommand { get; private set; }
        public DelegateCommand CurrencyClickCommand { get; private set; }
        public DelegateCommand BankNameClickCommand { get; private set; }
        public DelegateCommand<ExCommandParameter> ImageDragEnterCommand { get; private set; }
        public DelegateCommand CtrlVCommand { get; private set; }
        public AddRechargeInputViewModel()
        {
            // Binds the view's loaded event to Query, so bank accounts are fetched each time the
            // dialog loads.
            LoadedCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(Close);
            SelectImageCommand = new DelegateCommand(SelectImage);
            SelectCustomerCommand = new DelegateCommand(SelectCustomer);
            DateClickCommand = new DelegateCommand(UpdateDate);
            CurrencyClickCommand = new DelegateCommand(ClickCurrency);
            BankNameClickCommand = new DelegateCommand(ClickBankName);
            ImageDragEnterCommand = new DelegateCommand<ExCommandParameter>(ImageDragEnter);
            CtrlVCommand = new DelegateCommand(CtrlV);
        }

        /// <summary>
        /// Reads the "BankAccount" property through reflection rather than a direct member access;
        /// when the property does not exist, BankAccountDic keeps its previous value.
        /// </summary>
        private void Query()
        {
            try
            {
                var provider = new DynamicDataProvider();
                // Caching is turned off before the read so the property is fetched fresh rather
                // than reused.
                provider.Cache = false;
                PropertyInfo pInfo = provider.GetType().GetProperty("BankAccount");
                if (pInfo != null)
                {
                    // A value that is not a Dictionary<string, object> throws an
                    // InvalidCastException here, which the catch shows in a message box.
                    BankAccountDic = (Dictionary<string, object>)pInfo.GetValue(provider);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the bank choices for the selected currency and defaults the receiving bank and
        /// account to the first entry.
        /// </summary>
        private void ClickCurrency()
        {
            try
            {
                // Before Query has filled the dictionary, clicking a currency does nothing.
                if (BankAccountDic == null)
                {
                    return;
                }
                // A null Currency or an unknown currency throws, and the catch then leaves an
                // empty BankNameList.
                dynamic item = BankAccountDic[this.Currency];
                //转成List<Dictionary<string, object>>
                List<Dictionary<string, object>> list = item.ToObject<List<Dictionary<string, object>>>();
                if (list != null)
                {
                    int i = 0;
                    BankNameList = new ObservableCollection<Bank>();
                    foreach (Dictionary<string, object> entry in list)
                    {
                        Bank bank = new Bank();
                        // A missing key throws KeyNotFoundException, while a null value becomes an
                        // empty string before conversion.
                        string bankName = Converter.Convert<string>(entry["bank"] == null ? "" : entry["bank"]);
                        string accountName = Converter.Convert<string>(entry["accountname"] == null ? "" : entry["accountname"]);
                        string account = Converter.Convert<string>(entry["account"] == null ? "" : entry["account"]);

                        bank.BankName = bankName;
                        bank.AccountName = accountName;
                        bank.Account = account;
                        BankNameList.Add(bank);
                        // Only the first entry sets the defaults. With entries for banks A and B,
                        // RechargeAccountAddr becomes A's bank and RechargeAccount A's account,
                        // while RechargeAccountName stays as it was.
                        if (i == 0)
                        {
                            this.RechargeAccountAddr = bankName;
                            this.RechargeAccount = account;
                        }
                        i++;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure leaves an empty list instead of a stale one, but the receiving bank
                // fields are left untouched.
                BankNameList = new ObservableCollection<Bank>();
            }
        }

        /// <summary>
        /// Clears the account name and number first, so an unmatched bank name leaves both empty.
        /// </summary>
        private void ClickBankName()
        {
            this.RechargeAccountName = "";
            this.RechargeAccount = "";
            if (BankNameList != null)
            {
                foreach (Bank item in BankNameList)
                {
                    string bankName = item.BankName;
                    // string.Equals here is ordinal and case-sensitive; if several entries share a
                    // bank name, the last match wins.
                    if (bankName.Equals(this.RechargeAccountAddr))
                    {
                        this.RechargeAccountName = item.AccountName;
                        this.RechargeAccount = item.Account;
                    }
                }
            }

        }

        private void UpdateDate()
        {
            // Fills in the transfer time with the local clock.
            TransferTime = DateTime.Now;
        }

        /// <summary>
        /// Shared upload state. SelectImage, ImageDragEnter and CtrlV each overwrite these three
        /// fields, Save reads them, and ImageData holds the raw file bytes as Base64.
        /// </summary>
        private string ImageData;
        private string ImageName;
        private string ImageType;
        /// <summary>
        /// Loads an image chosen through a file dialog. The bytes are read into memory for upload
        /// and hashing, and the same stream is decoded to get the pixel size.
        /// </summary>
        void SelectImage()
        {
            FileStream fs = null;
            try
            {
                var fileDialog = new OpenFileDialog();
                fileDialog.Filter = "(*.jpg,*.png,*.jpeg,*.gif)|*.jpg;*.png;*.jpeg;*.gif";
                if (fileDialog.ShowDialog() == true)
                {
                    // FileShare.ReadWrite lets the file be opened even while another process has
                    // it open for writing.
                    fs = new FileStream(fileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    byte[] bs = new byte[fs.Length];
                    fs.Read(bs, 0, bs.Length);
                    // The stream is rewound after the full read so System.Drawing can decode from
                    // the start; a file that is not a valid image throws here and the catch shows
                    // the message.
                    fs.Position = 0;
                    Image image = System.Drawing.Image.FromStream(fs);
                    ImageWidth = image.Width.ToString();
                    ImageHeight = image.Height.ToString();
                    ImageName = Path.GetFileName(fileDialog.FileName);
                    ImageData = Convert.ToBase64String(bs);
                    // Any existing application with the same image hash is only reported here; the
                    // blocking decision is made in Save.
                    Dictionary<string, object> dic = checkImageMd5(bs);

                    if (dic != null)
                    {
                        if (dic["STATUS"] != null)
                        {
                            int? status = Converter.Convert<int?>(dic["STATUS"]);
                            MessageBox.Show(Language.Get("Lang.Tip.Msg2", "Lang.Status.RechargeApply." + status));
                        }

                    }
                    fs.Close();
                    // The MIME type is taken from the file extension, checked case-insensitively;
                    // for example, "Scan.JPG" gives "image/jpeg".
                    if (fileDialog.FileName.ToLower().EndsWith(".gif"))
                        ImageType = "image/gif";
                    else if (fileDialog.FileName.ToLower().EndsWith(".jpeg") || fileDialog.FileName.ToLower().EndsWith(".jpg"))
                        ImageType = "image/jpeg";
                    else if (fileDialog.FileName.ToLower().EndsWith(".png"))
                        ImageType = "image/png";
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", "Lang.Image"));
                        return;
                    }
                    // Image is set last, only after the extension check passes.
                    Image = fileDialog.FileName;

                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                // Closes the stream on every path, including an exception before the explicit
                // close.
                if (fs != null) fs.Close();
            }
        }

        /// <summary>
        /// Returns the MD5 digest as 32 uppercase hex characters: each byte is written as two
        /// lowercase hex digits and the whole string is then upper-cased, so 0xAB becomes "AB".
        /// This string is the value checkImageMd5 compares against image_id.
        /// </summary>
        private static string Md5(byte[] array)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] md5Array = md5.ComputeHash(array);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < md5Array.Length; i++)
            {
                sb.Append(md5Array[i].ToString("x2"));
            }
            return sb.ToString().ToUpper();
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void Save(Window win)
        {
            try
            {
                // Only these eleven values are posted, and the anonymous type's property names
                // become the JSON keys.
                var item = new
                {
                    accountId = this.AccountId,
                    amount = this.Amount,
                    arriveCurrency = this.Currency,
                    description = this.Description,
                    collectionAccount = this.RechargeAccountAddr,
                    transferTime = this.TransferTime,
                    type = this.TradingType,
                    imageData = this.ImageData,
                    imageName = this.ImageName,
                    imageType = this.ImageType,
                    memo = this.Memo
                };
                // Checks run in a fixed order, and the first failure shows a localized "required"
                // message and stops: account, type, amount, receiving bank, then image.
                if (item.accountId == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.ClientAccount"));
                    return;
                }
                if (item.type == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RechargeInput.Input.RechargeType"));
                    return;
                }
                if (item.amount == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Amount"));
                    return;
                }
                // Only null is rejected, so an empty receiving bank name still passes.
                if (item.collectionAccount == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RechargeInput.Input.RechargeAccount"));
                    return;
                }
                if (ImageData == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Image"));
                    return;
                }
                if (TransferTime != null)
                {
                    // A positive result means the transfer time is later than now, which is
                    // rejected.
                    if (DateTime.Compare(TransferTime.Value, DateTime.Now) > 0)
                    {
                        MessageBox.Show(Language.Get("Lang.Msg.RechargeInput.1"));
                        return;
                    }
                }

                // Hashes the exact bytes that will be uploaded by decoding ImageData, so the check
                // matches whichever source supplied the image.
                Dictionary<string, object> dic = checkImageMd5(Convert.FromBase64String(ImageData));

                if (dic != null)
                {
                    if (dic["STATUS"] != null)
                    {
                        decimal? amount = Converter.Convert<decimal?>(dic["AMOUNT"]);
                        int? status = Converter.Convert<int?>(dic["STATUS"]);

                        // Status 1 blocks the save outright. Any other status, for example 0, asks
                        // for OK/Cancel confirmation, and only OK continues to the post.
                        if (status != null && status == 1)
                        {
                            MessageBox.Show(Language.Get("Lang.Tip.Msg2", "Lang.Status.RechargeApply." + status));
                            return;
                        }
                        else
                        {
                            if (MessageBox.Show(Language.Get("Lang.Tip.Msg2", "Lang.Status.RechargeApply." + status), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                            {
                                return;
                            }
                        }
                    }

                }
                // The serialized payload is sent with a 60000 timeout argument; a response status
                // other than "success" shows the failure text together with the server message.
                string postData = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                var res = DataRequest.Post<string>("/recharge/apply/add", postData, 60 * 1000, true);
                if (res.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.DoSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DoFailed") + " " + res.Message);
                }
            }
            catch (Exception e)
            {
                // Exceptions from serialization, the request or the duplicate check (which
                // rethrows) all end up here.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 按MD5检查充值申请是否存在
        /// </summary>
        private Dictionary<string, object> checkImageMd5(byte[] b)
        {
            try
            {
                List<object> variables = new List<object>();
                variables.Add(Md5(b));
                string sql = "select amount,status from t_recharge_apply where image_id= ?";
                return DataRequest.QueryDictionary(sql, variables.ToArray(),true);
            }
            catch (Exception)
            {
                // Rethrows unchanged so each caller's own catch reports the error.
                throw;
            }
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        private void Close(Window win)
        {
            try
            {
                // A null window parameter is ignored.
                if (win != null)
                {
                    win.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void SelectCustomer()
        {
            try
            {
                var win = new CustomerSelectWindow();
                // Copies the chosen client's name and id only when the picker closes with a true
                // dialog result; cancelling keeps the previous customer.
                if (win.ShowDialog() == true)
                {
                    this.AccountName = win.ClientName;
                    this.AccountId = win.ClientId;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 拖放图像
        /// </summary>
        private void ImageDragEnter(ExCommandParameter p)
        {
            var s = "";
            // The drag data and effect are read while the event is being handled, on its thread.
            try
            {
                // If the event arguments are not DragEventArgs, de is null and the next line
                // throws; the catch leaves s empty, so the completion handler clears the image.
                DragEventArgs de = p.EventArgs as DragEventArgs;
                // Setting Effects to Copy shows the copy cursor to the drag source.
                de.Effects = DragDropEffects.Copy;
                string[] strPaths = (string[])de.Data.GetData(DataFormats.FileDrop, true);
                if (strPaths != null && strPaths.Length > 0) s = strPaths[0];
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            // No DoWork handler is attached, so the worker only defers the completion callback.
            // Under the WPF dispatcher, that callback runs on the UI thread after this event
            // handler returns.
            BackgroundWorker worker = new BackgroundWorker();
            worker.RunWorkerCompleted += (sender, args) =>
            {
                try
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        // The extension is checked before any file is read, so an unsupported type
                        // leaves all image state as it was.
                        if (s.ToLower().EndsWith(".gif"))
                            ImageType = "image/gif";
                        else if (s.ToLower().EndsWith(".jpeg") || s.ToLower().EndsWith(".jpg"))
                            ImageType = "image/jpeg";
                        else if (s.ToLower().EndsWith(".png"))
                            ImageType = "image/png";
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", "Lang.Image"));
                            return;
                        }
                        ImageUrl = s;
                        Image = s;
                        using (FileStream fs = new FileStream(s, FileMode.Open, FileAccess.Read))
                        {
                            byte[] bs = new byte[fs.Length];
                            // The bytes are taken for upload and hashing first, then the stream is
                            // rewound so the same open file can be decoded for its size.
                            fs.Read(bs, 0, Convert.ToInt32(fs.Length));
                            ImageName = Path.GetFileName(s);
                            ImageData = Convert.ToBase64String(bs);

                            fs.Position = 0;
                            Image image = System.Drawing.Image.FromStream(fs);
                            ImageWidth = image.Width.ToString();
                            ImageHeight = image.Height.ToString();
                            Dictionary<string, object> dic = checkImageMd5(bs);

                            if (dic != null)
                            {
                                if (dic["STATUS"] != null)
                                {
                                    int? status = Converter.Convert<int?>(dic["STATUS"]);
                                    MessageBox.Show(Language.Get("Lang.Tip.Msg2", "Lang.Status.RechargeApply." + status));
                                }

                            }
                        }
                    }
                    else
                    {
                        // An empty path clears the preview and restores the default 350 by 400
                        // size.
                        ImageUrl = null;
                        Image = null;
                        ImageWidth = "350";
                        ImageHeight = "400";
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
                Loading = false;
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// CTRL+V
        /// </summary>
        private void CtrlV()
        {
            var s = "";
            System.Drawing.Image img = null;

            try
            {
                // Only the first file in the drop list is used.
                var files = System.Windows.Clipboard.GetFileDropList();
                if (files.Count > 0)
                {
                    s = files[0];
                }
                var dataObject = System.Windows.Clipboard.GetDataObject();
                if (dataObject.GetDataPresent(System.Windows.DataFormats.Bitmap))
                {
                    // The bitmap is fetched through the Windows Forms clipboard to get a
                    // System.Drawing.Image, which can be re-encoded as JPEG below.
                    img = System.Windows.Forms.Clipboard.GetImage();
                }

                if (!String.IsNullOrEmpty(s))
                {
                    // The file branch follows the same steps as a dropped file: check the
                    // extension, read the bytes, decode for size, check the hash.
                    if (s.ToLower().EndsWith(".gif"))
                        ImageType = "image/gif";
                    else if (s.ToLower().EndsWith(".jpeg") || s.ToLower().EndsWith(".jpg"))
                        ImageType = "image/jpeg";
                    else if (s.ToLower().EndsWith(".png"))
                        ImageType = "image/png";
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", "Lang.Image"));
                        return;
                    }
                    ImageUrl = s;
                    Image = s;
                    using (FileStream fs = new FileStream(s, FileMode.Open, FileAccess.Read))
                    {
                        byte[] bs = new byte[fs.Length];
                        fs.Read(bs, 0, Convert.ToInt32(fs.Length));
                        ImageName = Path.GetFileName(s);
                        ImageData = Convert.ToBase64String(bs);

                        fs.Position = 0;
                        Image image = System.Drawing.Image.FromStream(fs);
                        ImageWidth = image.Width.ToString();
                        ImageHeight = image.Height.ToString();
                        Dictionary<string, object> dic = checkImageMd5(bs);

                        if (dic != null)
                        {
                            if (dic["STATUS"] != null)
                            {
                                int? status = Converter.Convert<int?>(dic["STATUS"]);
                                MessageBox.Show(Language.Get("Lang.Tip.Msg2", "Lang.Status.RechargeApply." + status));
                            }

                        }
                    }
                }
                else if (img != null)
                {
                    // Pasted bitmaps are stored under a "cache" folder beside the application,
                    // named with a 17-digit timestamp from year to millisecond plus ".jpg". The
                    // folder is created on first use.
                    string dir = AppDomain.CurrentDomain.BaseDirectory + @"cache\";

                    ImageName = dir + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    //图片转换
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The upload bytes and the hash come from this in-memory JPEG encoding,
                        // not from the file written to the cache folder.
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                        ms.Flush();
                        byte[] bs = ms.ToArray();
                        ImageData = Convert.ToBase64String(bs);
                        ImageType = "image/jpeg";
                        // ImageName holds the full cache path until Image takes it. It is then cut
                        // down to the bare file name that Save posts.
                        img.Save(ImageName);
                        Image = ImageName;
                        ImageName = Path.GetFileName(ImageName);
                        Dictionary<string, object> dic = checkImageMd5(bs);

                        if (dic != null)
                        {
                            if (dic["STATUS"] != null)
                            {
                                int? status = Converter.Convert<int?>(dic["STATUS"]);
                                MessageBox.Show(Language.Get("Lang.Tip.Msg2", "Lang.Status.RechargeApply." + status));
                            }

                        }
                    }

                    // The size comes from the pasted bitmap itself, read after the JPEG encoding.
                    ImageWidth = img.Width.ToString();
                    ImageHeight = img.Height.ToString();
                }
                else
                {
                    // With neither a file nor a bitmap on the clipboard, the preview is cleared to
                    // the default size. ImageData, ImageName and ImageType keep their previous
                    // values.
                    ImageUrl = null;
                    Image = null;
                    ImageWidth = "350";
                    ImageHeight = "400";
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
