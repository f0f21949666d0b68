/*
 * Backs a detail window for one pending CNY recharge application. On load, Query first reads the
 * CNY collection accounts and then decides from user permissions which audit and delete buttons to
 * show. It then loads the application row by Id and up to 100 recent receipts of the same wallet,
 * and fetches the attached image in the background into a local cache folder. Pass, Reject and
 * Delete all read the shared Data dictionary that Query fills. They post JSON to the server and
 * set the window's DialogResult to true on success. BankNameList must exist before the collection
 * accounts can be matched to bank names, which is why Query builds it first.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PAY.Client.Models;
using PAY.Client.Utils;
using System;
using System.Windows;
using Newtonsoft.Json;
using System.Data;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using PAY.Client.Data;

namespace PAY.Client.ViewModels.Trading
{
    /// <summary>
    /// 待审人民币入账视图模型
    /// </summary>
    public class RechargeApplyDetailViewModel : NotificationObject
    {
        /// <summary>
        /// Filled from the TYPE column in Query. Pass appends 赠送 to the memo when the value is 51
        /// or 52.
        /// </summary>
        private int? _tradingType;
        /// <summary>
        /// 交易类型
        /// </summary>
        public int? TradingType
        {
            get { return _tradingType; }
            set
            {
                _tradingType = value;
                this.RaisePropertyChanged("TradingType");
            }
        }
        /// <summary>
        /// Built by Query from the provider's CNY account list. It is used to turn a stored
        /// collection account into a bank name and account. It stays null when the provider has no
        /// BankAccount property, has no CNY entry, or throws.
        /// </summary>
        private ObservableCollection<Bank> _bankNameList;
        /// <summary>
        /// 收款确认账号列表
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
        /// <summary>
        /// Holds a visibility value from VisibilityModel rather than a bool, so the view can bind
        /// it directly. Query starts it collapsed, shows it with the audit permission, and
        /// collapses it again when the record's status is non-zero.
        /// </summary>
        private string _isHiddenExamineCommand;
        /// <summary>
        /// 是否隐藏审核功能
        /// </summary>
        public string IsHiddenExamineCommand
        {
            get { return _isHiddenExamineCommand; }
            set
            {
                _isHiddenExamineCommand = value;
                this.RaisePropertyChanged("IsHiddenExamineCommand");
            }
        }

        /// <summary>
        /// Set by the same steps as the audit flag, but it is driven by the delete permission.
        /// </summary>
        private string _isHiddenDeleteCommand;
        /// <summary>
        /// 是否隐藏删除功能
        /// </summary>
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set
            {
                _isHiddenDeleteCommand = value;
                this.RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }

        /// <summary>
        /// The application row returned by the first query in Query, keyed by upper-case column
        /// names. Query also adds COLLECTION_ACCOUNT_BANK_ACCOUNT and may overwrite
        /// C_CONFIRMATION_ACCOUNT. Pass, Reject and Delete read every value they send from here, so
        /// they depend on Query having run.
        /// </summary>
        private Dictionary<string, object> _data;

        /// <summary>
        /// 数据
        /// </summary>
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
        /// Key of the recharge application to show, which is used as the query parameter. If it is
        /// still null when Query runs, it is replaced by 0.
        /// </summary>
        private int? _id;

        /// <summary>
        /// id
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private string _name;

        /// <summary>
        /// 账号名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        private int? _custmerId;

        /// <summary>
        /// 客户Id
        /// </summary>
        public int? CustmerId
        {
            get { return _custmerId; }
            set
            {
                _custmerId = value;
                this.RaisePropertyChanged("CustmerId");
            }
        }

        private string _custmerName;

        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustmerName
        {
            get { return _custmerName; }
            set
            {
                _custmerName = value;
                this.RaisePropertyChanged("CustmerName");
            }
        }

        private string _imageWidth;

        /// <summary>
        /// 图片宽度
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

        private string _imageHeight;

        /// <summary>
        /// 图片高度
        /// </summary>
        public string ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                _imageHeight = value;
                this.RaisePropertyChanged("ImageHeight");
            }
        }

        /// <summary>
        /// Set together with ImageUrl to the cached local file path once the background download
        /// has finished.
        /// </summary>
        private string _image;

        /// <summary>
        /// 图片来源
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
        /// True from the moment the image download starts until its completion handler ends,
        /// whatever the outcome.
        /// </summary>
        private bool _loading = false;

        /// <summary>
        /// 是否正在加载
        /// </summary>
        public bool Loading
        {
            get { return _loading; }
            set
            {
                this._loading = value;
                this.RaisePropertyChanged("Loading");
            }
        }

        /// <summary>
        /// Stays empty until the background download completes, so DownloadImage reports the image
        /// as missing if it is used before then.
        /// </summary>
        private string _imageUrl;

        /// <summary>
        /// 图片加载地址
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
        /// Holds at most 100 receipts of the same wallet, newest id first. Query fills
        /// COLLECTION_ACCOUNT_BANK on each row after loading.
        /// </summary>
        private DataTable _dataTable;

        /// <summary>
        /// 挂账核销数据集
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }

        private DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// 加载数据的命令
        /// </summary>
        public DelegateCommand LoadedCommand { get; private set; }

        /// <summary>
        /// 通过执行命令
        /// </summary>
        public DelegateCommand<Window> PassCommand { get; private set; }

        /// <summary>
        /// 驳回执行命令
        /// </summary>
        public DelegateCommand<Window> RejectCommand { get; private set; }

        /// <summary>
        /// 关闭执行命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// 删除执行命令
        /// </summary>
        public DelegateCommand<Window> DeleteCommand { get; private set; }

        /// <summary>
        /// 打开图片执行命令
        /// </summary>
        public DelegateCommand DownloadImageCommand { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RechargeApplyDetailViewModel()
        {
            // Commands that take a Window receive it as their parameter, so they can end the
            // dialog through DialogResult or close it.
            this.LoadedCommand = new DelegateCommand(this.Query);
            this.PassCommand = new DelegateCommand<Window>(this.Pass);
            this.RejectCommand = new DelegateCommand<Window>(this.Reject);
            this.CloseCommand = new DelegateCommand<Window>(this.Close);
            this.DeleteCommand = new DelegateCommand<Window>(this.Delete);
            this.DownloadImageCommand = new DelegateCommand(this.DownloadImage);
        }

        /// <summary>
        /// 打开图片的方法
        /// </summary>
        private void DownloadImage()
        {
            // An empty URL means no image was found or the download has not finished yet.
            if (string.IsNullOrEmpty(this.ImageUrl))
            {
                MessageBox.Show(Language.Get("Lang.ImageNotFound"));
                return;
            }
            else
            {
                try
                {
                    // Starting a file path through the shell opens the cached image with whatever
                    // program is associated with its extension. Any failure is shown next to the
                    // localized error text.
                    Process.Start(this.ImageUrl);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Language.Get("Lang.OpenImageFailed") + " " + ex.Message);
                }
            }
        }

        /// <summary>
        /// 查询方法
        /// </summary>
        private void Query()
        {
            //查询专项账户

            try
            {
                // Caching is turned off on the provider before reading the account configuration.
                DynamicDataProvider provider = new DynamicDataProvider();
                provider.Cache = false;
                //获取参数信息
                PropertyInfo info = provider.GetType().GetProperty("BankAccount");
                // BankAccount is read through reflection. If the provider has no such property,
                // the bank list is skipped and the rest of Query still runs.
                if (info != null)
                {
                    Dictionary<string, object> bankAccountDic = (Dictionary<string, object>)info.GetValue(provider);

                    if (bankAccountDic == null)
                    {
                        return;
                    }

                    // The CNY entry is handled as a dynamic Json.NET token and converted into
                    // dictionaries. A missing CNY key throws, the empty catch swallows the
                    // exception, and BankNameList stays null.
                    List<Dictionary<string, object>> result = ((dynamic)bankAccountDic["CNY"]).ToObject<List<Dictionary<string, object>>>();

                    if (result != null)
                    {
                        // The list is assigned before the loop. If an entry lacks the bank,
                        // accountname or account key, the loop stops and only the entries read so
                        // far are kept.
                        BankNameList = new ObservableCollection<Bank>();
                        foreach (Dictionary<string, object> data in result)
                        {
                            Bank bank = new Bank();
                            // Null values are turned into empty strings before conversion, so each
                            // Bank field is never null for a present key.
                            var bankName = Converter.Convert<string>(data["bank"] == null ? "" : data["bank"]);
                            var accountName = Converter.Convert<string>(data["accountname"] == null ? "" : data["accountname"]);
                            var account = Converter.Convert<string>(data["account"] == null ? "" : data["account"]);

                            bank.BankName = bankName;
                            bank.AccountName = accountName;
                            bank.Account = account;

                            BankNameList.Add(bank);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }


            // Runs even when the bank list failed to load. In that case, collection accounts are
            // simply not matched to bank names.
            try
            {
                // Both buttons start hidden and are shown only for users who hold the matching
                // permission. The status check after the query can hide them again.
                this.IsHiddenExamineCommand = VisibilityModel.COLLAPSED;
                this.IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;

                if (UserPermition.HasPermition(PAY.Client.Utils.Language.TryGet("Lang.RolePermissionsSetting.AuditRecharge")))
                {
                    this.IsHiddenExamineCommand = VisibilityModel.VISIBLE;
                }

                if (UserPermition.HasPermition(PAY.Client.Utils.Language.TryGet("Lang.RolePermissionsSetting.DelRecharge")))
                {
                    this.IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
                }

                if (this.Id == null)
                {
                    this.Id = 0;
                }
                // The account column is built as "code(name)". AccountType maps the last five
                // characters of the account code to a wallet label, with 主钱包 as the default.
                // CONFIRMATION_AMOUNT starts as the amount, CREDIT_NUMBER starts as an empty
                // string, and C_CONFIRMATION_ACCOUNT starts as the collection account, because
                // Pass and Reject read these fields from Data.
                var sql = @"
                    select t.id,
                           t.account_id,
                           nvl(t1.account,'') || '('|| nvl(t1.name,'') || ')'  as account,
                           t.collection_account,
                           t.amount as amount,
                           t.description,
                           t.type,
                           to_char(t.create_date,'yyyy-mm-dd hh24:mi') as create_date,
                           t.verify_user,
                           t.verify_date,
                           t.recharge_date,
                           t.status,
                           t.memo,
                           t.image_id,
                           decode(substr(t1.account,-5),'ssend', '海外仓发货费专项钱包', 'orage','仓储费专项钱包','zzeub','专款专用钱包','nsure','保险费专项钱包','_1103','1103专项钱包','erate','操作费钱包','主钱包') as AccountType,
                           t1.memo as accountMemo,
                           t.amount as confirmation_amount,
                           '' as credit_number,
                           t.collection_account   as c_confirmation_account
                      from t_recharge_apply t
                     inner join t_account t1 on t.account_id = t1.id
                     where t.id = ? ";

                // The keys of the returned dictionary are read below in upper case. AccountId
                // drives the receipt query, and ImageId drives the image download.
                var detail = DataRequest.QueryDictionary(sql, this.Id);

                var ImageId = Converter.Convert<string>(detail["IMAGE_ID"]);
                var AccountId = Converter.Convert<string>(detail["ACCOUNT_ID"]);
                TradingType = Converter.Convert<int?>(detail["TYPE"]);
                int? status = Converter.Convert<int?>(detail["STATUS"]);

                // Each bank is matched on either its account or its bank name. The loop does not
                // break, so the last matching entry wins. If nothing matches, both fields become
                // empty strings, which replaces the raw collection account in
                // C_CONFIRMATION_ACCOUNT.
                if (this.BankNameList != null && this.BankNameList.Count > 0)
                {
                    var collection_account = Converter.Convert<string>(detail["COLLECTION_ACCOUNT"]);

                    if (!string.IsNullOrEmpty(collection_account))
                    {
                        var resultBankAccount = "";
                        var resultAccount = "";
                        foreach (Bank bankData in this.BankNameList)
                        {
                            if (collection_account.Equals(bankData.Account) || collection_account.Equals(bankData.BankName))
                            {
                                resultBankAccount = bankData.BankName;
                                resultAccount = bankData.Account;
                            }
                        }
                        detail["COLLECTION_ACCOUNT_BANK_ACCOUNT"] = resultAccount; //收款账号
                        detail["C_CONFIRMATION_ACCOUNT"] = resultBankAccount; //确认的收款账号
                    }
                    else
                    {
                        // If the collection account is empty, C_CONFIRMATION_ACCOUNT keeps the
                        // value from the query and only the bank account key is added.
                        detail["COLLECTION_ACCOUNT_BANK_ACCOUNT"] = "";
                    }
                }
                else
                {
                    // Without a bank list, no matching is possible. The raw collection account
                    // from the query stays in C_CONFIRMATION_ACCOUNT.
                    detail["COLLECTION_ACCOUNT_BANK_ACCOUNT"] = "";
                }

                // Assigned only after the extra keys are added, so the view sees the complete
                // dictionary in a single change notification.
                this.Data = detail;

                // Any non-zero status hides both buttons whatever the user's permissions. A null
                // status leaves the permission result in place.
                if (status != null && (int)status != 0)
                {
                    this.IsHiddenExamineCommand = VisibilityModel.COLLAPSED;
                    this.IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
                }

                // The inner query orders by id descending, and the outer rownum filter keeps the
                // first 100 rows of that order. Currency defaults to CNY, original_amount falls
                // back to amount, and type is fixed at 4 for every row.
                var selectSql = string.Format(@"
                     select * from( select t.id,
                                       t.account_id,
                                       t1.account,
                                       t1.name as account_name,
                                       decode(substr(t1.account,-5),'ssend', '海外仓发货费专项钱包', 'orage','仓储费专项钱包','zzeub','专款专用钱包','nsure','保险费专项钱包','_1103','1103专项钱包','erate','操作费钱包','主钱包') as AccountType,
                                       t1.memo as accountMemo,
                                       t.amount,
                                       nvl(t.original_amount,t.amount) as original_amount,
                                       nvl(t.currency,'CNY') as currency,
                                       t.invoice_num,
                                       t.doc_num,
                                       t.ref_num,
                                       t.description,
                                       t.create_user,
                                       t.create_date,
                                       t.modify_user,
                                       t.modify_date,
                                       t.status,
                                       t.memo,
                                       t.image_id,
                                       t.pay_way,
                                       nvl(t.receipt_date,null) as receipt_date,
                                       t.collection_account,
                                         '' as collection_account_bank,
                                       4   as type
                                from t_receipt t
                                       inner join t_account t1
                                                  on t.account_id = t1.id
                     where  t.account_id= ? order by t.id desc ,t.receipt_date desc) where rownum<=100");

                // Receipts are looked up by the account id of the application just loaded, so they
                // belong to the same wallet.
                DataTable = DataRequest.Query(selectSql, new object[] { AccountId }, DataColumnUtils.IsSelectedDefaultFalse,true);

                // Uses the same rule as the application: a match on account or bank name, with the
                // last match winning. A row with no match gets an empty string. Rows with an empty
                // collection account, or a load with no bank list, keep the empty value from the
                // query.
                foreach (DataRow row in DataTable.Rows)
                {
                    var collection_account = Converter.Convert<string>(row["COLLECTION_ACCOUNT"]);
                    if (!string.IsNullOrEmpty(collection_account) && this.BankNameList != null)
                    {
                        var result = "";
                        foreach (Bank bankData in this.BankNameList)
                        {
                            if (collection_account.Equals(bankData.Account) || collection_account.Equals(bankData.BankName))
                            {
                                result = bankData.BankName;
                            }
                        }

                        row["COLLECTION_ACCOUNT_BANK"] = result;
                    }
                }

                // The image is fetched only when the application has a non-blank image id. Without
                // one, Loading stays false and ImageUrl stays empty.
                if (!string.IsNullOrWhiteSpace(ImageId))
                {
                    //查询影像显示
                    string localPath = null;

                    //加载状态
                    this.Loading = true;

                    // The image is requested from this base URL followed by "/" and the image id.
                    string FileServerURL = ConfigurationManager.AppSettings["server.file.url"];

                    BackgroundWorker worker = new BackgroundWorker();
                    // Runs on a background thread. localPath is captured by this handler and the
                    // completion handler, so the completion handler sees the path chosen here.
                    worker.DoWork += delegate (object sender, DoWorkEventArgs e)
                    {
                        try
                        {
                            //文件缓存路径
                            string cachePath = AppDomain.CurrentDomain.BaseDirectory + "cache\\";

                            //本地文件路径
                            localPath = cachePath + ImageId + ".jpg";

                            if (!Directory.Exists(cachePath))
                            {
                                Directory.CreateDirectory(cachePath);
                            }

                            // A file already in the cache under the same id is reused without
                            // downloading it again.
                            if (!File.Exists(localPath))
                            {
                                //web下载文件
                                using (var wc = new WebClient())
                                {
                                    wc.DownloadFile(FileServerURL + "/" + ImageId, localPath);
                                }
                            }

                            // Reports the URL when the file is still absent after the download
                            // step.
                            if (!File.Exists(localPath))
                            {
                                MessageBox.Show(string.Format("下载文件路径({0})异常:", FileServerURL + "/" + ImageId));
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(string.Format("下载文件路径({0})抛出异常:", localPath) + ex.Message);
                        }
                    };

                    // BackgroundWorker raises this event on the thread that started it, which here
                    // is the UI thread. That is why bound properties are set and message boxes are
                    // shown from this handler.
                    worker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
                    {
                        try
                        {
                            // localPath stays null if DoWork failed before building the path. In
                            // that case nothing is shown, and Loading is still reset below.
                            if (!string.IsNullOrEmpty(localPath))
                            {
                                if (File.Exists(localPath))
                                {
                                    this.ImageUrl = localPath;
                                    this.Image = localPath;
                                    //查询是否有重复
                                    List<object> paramList = new List<object>();
                                    paramList.Add(ImageId);
                                    paramList.Add(Id);
                                    // Looks for another application that uses the same image id,
                                    // excluding this one by id, to warn about a possible duplicate
                                    // submission.
                                    var duplicateSql = @"select amount,status from t_recharge_apply where image_id= ? and id <> ?";

                                    var result = DataRequest.QueryDictionary(duplicateSql, paramList.ToArray(), true);
                                    // When a match is found, its status is shown through a
                                    // localized message whose key ends with the status number.
                                    if (result != null && result["STATUS"] != null)
                                    {
                                        decimal? rowAmount = Converter.Convert<decimal?>(result["AMOUNT"]);
                                        int? duplicateStatus = Converter.Convert<int?>(result["STATUS"]);
                                        MessageBox.Show(Language.Get("Lang.Tip.Msg2", "Lang.Status.RechargeApply." + duplicateStatus));
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(localPath + "该文件不存在");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(string.Format("文件路径({0})转图片异常:", localPath) + ex.Message);
                        }

                        // Sits outside the try, so the loading flag is cleared after success, a
                        // missing file, or an exception.
                        this.Loading = false;
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the load steps, such as a column missing from the returned data,
                // is reported in one message.
                MessageBox.Show("打开窗口异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 审核通过方法
        /// </summary>
        /// <param name="win"></param>
        private void Pass(Window win)
        {
            // These thresholds apply only to accounts containing wlmssend. From 10000 up to but
            // not including 50000 selects Active1, from 50000 up to but not including 100000
            // selects Active2, and 100000 or more selects Active3. For example, an amount of 75000
            // shows the Active2 text before the confirmation prompt.
            int confirmationAmount0 = 10000;
            int confirmationAmount1 = 50000;
            int confirmationAmount2 = 100000;

            try
            {
                var msg = "";

                #region 判断是否重复入账
                // The load query sets this value to an empty string, so the duplicate check runs
                // only when a credit number is present in Data by the time Pass runs.
                string CREDIT_NUMBER = Converter.Convert<string>(this.Data["CREDIT_NUMBER"]);
                if (!string.IsNullOrEmpty(CREDIT_NUMBER))
                {
                    List<object> paramList = new List<object>();
                    paramList.Add(CREDIT_NUMBER.Trim());
                    // The trimmed number is compared with the receipts' DOC_NUM. A hit does not
                    // block the pass outright; the user must confirm with OK to continue.
                    var sql = @"select id from T_RECEIPT where DOC_NUM= ?";

                    var dtCheck = DataRequest.Query(sql, paramList.ToArray(), DataColumnUtils.IsSelectedDefaultFalse,true);
                    if (dtCheck != null && dtCheck.Rows.Count > 0)
                    {
                        MessageBoxResult confirm = MessageBox.Show(Language.Get("Lang.Message.RechargeInput.1"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        if (confirm != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                }
                #endregion

                var memo = Converter.Convert<string>(this.Data["MEMO"]);

                // Types 51 and 52 get 赠送 appended to the memo. A null memo results in just 赠送.
                if (TradingType == 51 || TradingType== 52)
                {
                    memo = memo + "赠送";
                }
                // Json.NET serializes this anonymous object with its property names exactly as
                // written, so these names form the request body.
                var requestData = new
                {
                    id = Converter.Convert<int?>(this.Data["ID"]),
                    memo = memo,
                    confirmationAmount = Converter.Convert<decimal?>(this.Data["CONFIRMATION_AMOUNT"]),
                    rechargeDate = Converter.Convert<DateTime?>(this.Data["RECHARGE_DATE"]),
                    drawerBillNo = CREDIT_NUMBER,
                    confirmationAccount = Converter.Convert<string>(this.Data["C_CONFIRMATION_ACCOUNT"])
                };

                // Approval requires a positive confirmation amount. This check also guarantees
                // that .Value is safe in the threshold tests below.
                if (requestData.confirmationAmount == null || requestData.confirmationAmount <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RechargeApplyDetail.Input.ConfirmationAmount"));
                    return;
                }

                // ACCOUNT holds the "code(name)" text from the query, so the substring can match
                // either the account code or the account name.
                if (this.Data["ACCOUNT"].ToString().Contains("wlmssend")
                    && (requestData.confirmationAmount.Value >= (decimal)confirmationAmount0 && requestData.confirmationAmount.Value < (decimal)confirmationAmount1))
                {
                    msg = Language.Get("Lang.Tilte.Active1");
                }

                if (this.Data["ACCOUNT"].ToString().Contains("wlmssend")
                    && (requestData.confirmationAmount.Value >= (decimal)confirmationAmount1 && requestData.confirmationAmount.Value < (decimal)confirmationAmount2))
                {
                    msg = Language.Get("Lang.Tilte.Active2");
                }

                if (this.Data["ACCOUNT"].ToString().Contains("wlmssend") && requestData.confirmationAmount.Value >= (decimal)confirmationAmount2 )
                {
                    msg = Language.Get("Lang.Tilte.Active3");
                }

                // The recharge date is required and may not be later than now. Both checks run
                // before the user is asked to confirm.
                if (requestData.rechargeDate == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.RechargeApplyDetail.Input.RechargeTime"));
                    return;
                }

                if (DateTime.Compare(requestData.rechargeDate.Value, DateTime.Now) > 0)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.RechargeInput.1"));
                    return;
                }

                var postData = JsonConvert.SerializeObject(requestData);

                // When no threshold text applies, msg is empty and the prompt simply starts with a
                // line break.
                if (MessageBox.Show(msg + "\n" + PAY.Client.Utils.Language.Get("Lang.VerifyPassTips"), PAY.Client.Utils.Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    var result = DataRequest.Post<string>("/recharge/apply/pass", postData, 60000, true);

                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.DoSuccess"));
                        // In WPF, setting DialogResult closes a window that was opened with
                        // ShowDialog and returns true to the caller.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DoFailed") + " " + result.Message);
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 审核驳回方法
        /// </summary>
        /// <param name="win"></param>
        private void Reject(Window win)
        {
            try
            {
                // Unlike Pass, Reject sends the date as bankConfirmDate and falls back to AMOUNT
                // when CONFIRMATION_AMOUNT is null. It also asks for no confirmation before
                // posting.
                var requestData = new
                {
                    id = Converter.Convert<int?>(this.Data["ID"]),
                    memo = Converter.Convert<string>(this.Data["MEMO"]),
                    drawerBillNo = Converter.Convert<string>(this.Data["CREDIT_NUMBER"]),
                    bankConfirmDate = Converter.Convert<DateTime?>(this.Data["RECHARGE_DATE"]),
                    confirmationAccount = Converter.Convert<string>(this.Data["C_CONFIRMATION_ACCOUNT"]),
                    confirmationAmount = Converter.Convert<decimal?>(this.Data["CONFIRMATION_AMOUNT"] == null ? this.Data["AMOUNT"] : this.Data["CONFIRMATION_AMOUNT"])
                };

                // A rejection needs a reason, so an empty memo stops the request.
                if (string.IsNullOrEmpty(requestData.memo))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Memo"));
                    return;
                }

                var postData = JsonConvert.SerializeObject(requestData);

                var result = DataRequest.Post<string>("/recharge/apply/reject", postData, 60000, true);

                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.DoSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DoFailed") + " " + result.Message);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 删除方法
        /// </summary>
        /// <param name="win"></param>
        private void Delete(Window win)
        {
            try
            {
                // Only status 0 can be deleted. A null status also fails this check, because a
                // null int? is not equal to 0.
                if (Converter.Convert<int?>(this.Data["STATUS"]) != 0)
                {
                    MessageBox.Show(Language.Get("Lang.Tip.Msg1"));
                    return;
                }

                var dataIds = new List<object>();

                // The body is a JSON array holding the single id, for example [15].
                dataIds.Add(Converter.Convert<int?>(this.Data["ID"]));

                var postData = JsonConvert.SerializeObject(dataIds);

                var result = DataRequest.Post<string>("/recharge/apply/delete", postData, 60000, true);

                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.DoSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DoFailed") + " " + result.Message);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 关闭窗口方法
        /// </summary>
        private void Close(Window win)
        {
            try
            {
                // A null window parameter is ignored instead of throwing.
                if (win != null)
                {
                    win.Close();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
