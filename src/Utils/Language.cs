using System.Collections.Generic;
using PAY.Client.Properties;

namespace PAY.Client.Utils
{
    /// <summary>
    /// 语言资源（Properties/Resources.resx）
    /// </summary>
    public class Language
    {
        /// <summary>
        /// 取资源文本，资源不存在时抛出 KeyNotFoundException
        /// </summary>
        public static string Get(string key)
        {
            var text = Resources.ResourceManager.GetString(key, Resources.Culture);
            if (text == null)
            {
                throw new KeyNotFoundException(key);
            }
            return text;
        }

        /// <summary>
        /// 取资源文本，并以 argKey 的文本填入 {0}
        /// </summary>
        public static string Get(string key, string argKey)
        {
            return string.Format(Get(key), Get(argKey));
        }

        /// <summary>
        /// 取资源文本，资源不存在时返回 null
        /// </summary>
        public static string TryGet(string key)
        {
            return key == null ? null : Resources.ResourceManager.GetString(key, Resources.Culture);
        }
    }
}
