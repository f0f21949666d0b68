namespace PAY.Client.Models
{
    /// <summary>
    /// 客户
    /// </summary>
    public class Customer
    {
        public int Id { get; set; }
        public string Account { get; set; }
        public string Name { get; set; }
        public string AccountType { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public string Memo { get; set; }
        public decimal? Balance { get; set; }
        public string ManagerName { get; set; }
    }
}
