/*
 * Builds a transfer between two customer accounts for a dialog window. The payer side (Drawee,
 * FromAccount, FromAccountIllustrate) and the payee side (Payee, ToAccount, ToAccountInstructions)
 * are each filled from a CustomerSelectWindow pick. Save checks the required fields and that the
 * payer's account type is the main-wallet label. It then posts the accounts, amount, reference and
 * memo as JSON, and closes the caller's dialog with a true result on success.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using PAY.Client.Utils;
using PAY.Client.Views;
using PAY.Client.Views.Customer;
using System;
using System.Windows;

namespace PAY.Client.ViewModels.Trading
{
    class TransferAccountsViewModel : NotificationObject
    {
        private string _fromAccount;
        private string _payee;
        private string _fromAccountIllustrate;
        private string _toAccountInstructions;
        private string _drawee;
        private string _toAccount;
        public DelegateCommand<Window> SaveCommand { get; set; }
        public DelegateCommand<Window> CloseCommand { get; set; }
        public DelegateCommand DraweeCommand { get; set; }
        public DelegateCommand PayeeCommand { get; set; }
        private string _amount;
        private string _memo;
        private string _referenceNo;

        public string FromAccount
        {
            set { _fromAccount = value; RaisePropertyChanged("FromAccount"); }
            get { return _fromAccount; }
        }        

        public string Payee
        {
            set { _payee = value; RaisePropertyChanged("Payee"); }
            get { return _payee; }
        }

        public string FromAccountIllustrate
        {
            set { _fromAccountIllustrate = value; RaisePropertyChanged("FromAccountIllustrate"); }
            get { return _fromAccountIllustrate; }
        }
        
        public string ToAccountInstructions
        {
            set { _toAccountInstructions = value; RaisePropertyChanged("ToAccountInstructions"); }
            get { return _toAccountInstructions; }
        }

        public string Drawee
        {
            set { _drawee = value; RaisePropertyChanged("Drawee"); }
            get { return _drawee; }
        }
        public string ToAccount
        {
            set { _toAccount = value; RaisePropertyChanged("ToAccount"); }
            get { return _toAccount; }
        }

        public string Amount
        {
            set { _amount = value; RaisePropertyChanged("Amount"); }
            get { return _amount; }
        }

        public string Memo
        {
            set { _memo = value; RaisePropertyChanged("Memo"); }
            get { return _memo; }
        }

        public string ReferenceNo
        {
            set { _referenceNo = value; RaisePropertyChanged("ReferenceNo"); }
            get { return _referenceNo; }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public TransferAccountsViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(Close);
            DraweeCommand = new DelegateCommand(SelectDrawee);
            PayeeCommand = new DelegateCommand(SelectPayee);
        }
        
        /// <summary>
        /// Each pick opens a fresh selection dialog. Cancelling it leaves the earlier payer values
        /// unchanged.
        /// </summary>
        public void SelectDrawee()
        {
            CustomerSelectWindow form = new CustomerSelectWindow();
            bool? isOK = form.ShowDialog();
            if (isOK == true)
            {
                this.Drawee = form.ClientName;
                this.FromAccount = form.ClientAccount;
                this.FromAccountIllustrate = form.AccountType;
            }
        }

        /// <summary>
        /// Same flow as SelectDrawee but fills the payee side.
        /// </summary>
        public void SelectPayee()
        {
            CustomerSelectWindow form = new CustomerSelectWindow();
            bool? isOK = form.ShowDialog();
            if (isOK == true)
            {
                this.Payee = form.ClientName;
                this.ToAccount = form.ClientAccount;
                this.ToAccountInstructions = form.AccountType;
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so a caller using ShowDialog gets false.
        /// </summary>
        public void Close(Window win) {
            win.Close();
        }

        public void Save(Window win)
        {
            // Only the names, accounts and amount are required. ReferenceNo and Memo may stay
            // null. A whitespace-only value passes this check, and Amount is never checked as a
            // number here.
            if (string.IsNullOrEmpty(_drawee) || string.IsNullOrEmpty(_fromAccount) || string.IsNullOrEmpty(_payee) || string.IsNullOrEmpty(_toAccount) || string.IsNullOrEmpty(_amount)) { MessageBox.Show(Language.Get("PleaseCompleteInformation")); return; }
            // The payer's account type must equal this exact label. If no payer was ever picked
            // the type is null, which also fails here.
            if (_fromAccountIllustrate != "主钱包") { MessageBox.Show(Language.Get("Lang.PleaseMainWalletTransfer")); return; }
            try
            {
                // The names (Drawee, Payee) and account types are not sent. The amount goes as the
                // raw string the user typed.
                var item = new
                {
                    FromAccount = _fromAccount,
                    ToAccount = _toAccount,
                    Amount = _amount,
                    ReferenceNo = _referenceNo,
                    Memo = _memo
                };                
                var json = JsonConvert.SerializeObject(item);
                // Posts to "/transfer" with a 60000 timeout. Any status other than "success"
                // counts as failure, and the server's message is appended to the failure text.
                Result<int?> result = DataRequest.Post<int?>("/transfer", json, 60000, true);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));                    
                    // Setting DialogResult closes a window shown with ShowDialog and makes that
                    // call return true.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }

            }
            catch (Exception e)
            {
                // A thrown exception shows only its message, and the window stays open for another
                // try.
                MessageBox.Show(e.Message);
            }
        }
    }
}
