using System;
using System.Net;

namespace TMS.Client.Utils
{
    public class NetWorkUtils
    {
        /// <summary>
        /// 服务端能否连通：收到任何 HTTP 应答即为连通
        /// </summary>
        public static bool IsConnected(string url)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 5000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException e)
            {
                return e.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
