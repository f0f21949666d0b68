namespace PAY.Client.Models
{
    /// <summary>
    /// 收款银行账号
    /// </summary>
    public class Bank
    {
        public string BankName { get; set; }
        public string AccountName { get; set; }
        public string Account { get; set; }
    }
}
