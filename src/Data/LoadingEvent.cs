namespace PAY.Client.Data
{
    /// <summary>
    /// 数据加载事件（DataCache 的加载日志）
    /// </summary>
    public class LoadingEvent
    {
        public enum LoadingEventType
        {
            Start,
            Success,
            Failed,
            Finish
        }

        public LoadingEvent(string name, LoadingEventType type)
        {
            Name = name;
            Type = type;
        }

        public LoadingEvent(string name, LoadingEventType type, string message) : this(name, type)
        {
            Message = message;
        }

        public LoadingEvent(string name, LoadingEventType type, long elapsedMilliseconds) : this(name, type)
        {
            ElapsedMilliseconds = elapsedMilliseconds;
        }

        public string Name { get; private set; }

        public LoadingEventType Type { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// 耗时（毫秒），仅 Finish 事件
        /// </summary>
        public long ElapsedMilliseconds { get; private set; }
    }
}
