namespace PAY.Client.Models
{
    /// <summary>
    /// 登录用户（登录时保存）
    /// </summary>
    public class LoginSettingModel
    {
        public long Id { get; set; }
        public string Account { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 角色的权限代码，逗号分隔
        /// </summary>
        public string Permission { get; set; }
    }
}
