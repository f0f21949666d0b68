using System.Collections.Generic;
using System.Linq;

namespace PAY.Client.Utils
{
    public class SqlUtils
    {
        /// <summary>
        /// column in ('a','b') ，单引号加倍；Oracle 的 in 最多 1000 项，超过时分组以 or 连接
        /// </summary>
        public static string getOracleSQLIn(List<string> values, string column)
        {
            var groups = new List<string>();
            for (var i = 0; i < values.Count; i += 1000)
            {
                var items = values.Skip(i).Take(1000).Select(v => "'" + v.Replace("'", "''") + "'");
                groups.Add(column + " in (" + string.Join(",", items) + ")");
            }
            return string.Join(" or ", groups);
        }
    }
}
