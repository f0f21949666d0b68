using Newtonsoft.Json;
using PAY.Client.Models;

namespace PAY.Client.Utils
{
    /// <summary>
    /// 登录
    /// </summary>
    public class LoginUtils
    {
        /// <summary>
        /// POST /login；成功时保存登录用户和权限，失败时不保存
        /// </summary>
        public static Result<LoginSettingModel> Login(string account, string password)
        {
            var result = DataRequest.Post<LoginSettingModel>("/login", JsonConvert.SerializeObject(new { Account = account, Password = password }));
            if (result.Status == "success")
            {
                SerializeUtils.Serialize(result.Data);
                UserPermition.Set(result.Data.Permission);
            }
            return result;
        }
    }
}
