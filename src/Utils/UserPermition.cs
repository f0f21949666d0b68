using System.Collections.Generic;
using System.Linq;

namespace PAY.Client.Utils
{
    /// <summary>
    /// 登录用户的权限
    /// </summary>
    public class UserPermition
    {
        private static HashSet<string> _codes = new HashSet<string>();

        /// <summary>
        /// 登录时设置：角色的权限代码，逗号分隔
        /// </summary>
        public static void Set(string permission)
        {
            _codes = new HashSet<string>((permission ?? "").Split(',').Select(c => c.Trim()).Where(c => c.Length > 0));
        }

        public static bool HasPermition(string code)
        {
            return code != null && _codes.Contains(code);
        }
    }
}
