namespace PAY.Client.Utils
{
    /// <summary>
    /// 服务端返回结果
    /// </summary>
    public class Result<T>
    {
        /// <summary>
        /// success 或 error
        /// </summary>
        public string Status { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }
}
