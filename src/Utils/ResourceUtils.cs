/*
 * Looks up localized display text in the application's resources with keys built as
 * Lang.Status.type.value or Lang.Enum.type.value. Both methods fall back to the raw value cast to
 * string when it is null or DBNull or the lookup fails.
 */
using System;
using System.Windows;

namespace PAY.Client.Utils
{
    /// <summary>
    /// 资源管理
    /// </summary>
    public class ResourceUtils
    {
        /// <summary>
        /// 当前状态
        /// </summary>
        /// <param name="type">状态类型</param>
        /// <param name="value">字段值</param>
        public static string Status(string type, object value)
        {
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    // For example, type "Order" and value 1 look up "Lang.Status.Order.1"; a
                    // resource that is not a string yields null.
                    return Application.Current.FindResource("Lang.Status." + type + "." + value) as string;
                }
                else
                    return value as string;
            }
            catch (Exception)
            {
                // FindResource throws on a missing key; a non-string value such as an int then
                // comes back as null, not its text.
                return value as string;
            }
        }

        /// <summary>
        /// 资源文件中的枚举值
        /// </summary>
        public static string Enum(string type, object value)
        {
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    return Application.Current.FindResource("Lang.Enum." + type + "." + value) as string;
                }
                else
                    return value as string;
            }
            catch (Exception)
            {
                return value as string;
            }
        }
    }
}
