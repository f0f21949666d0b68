using System.Configuration;

namespace PAY.Client.Utils
{
    public class Constant
    {
        /// <summary>
        /// 服务端地址（App.config 的 server.url）
        /// </summary>
        public static string BaseUrl { get; set; } = ConfigurationManager.AppSettings["server.url"];
    }
}
