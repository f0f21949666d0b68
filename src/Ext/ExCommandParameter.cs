using System;

namespace PAY.Client.Ext
{
    /// <summary>
    /// 事件转命令时的参数：事件源、事件参数和命令参数
    /// </summary>
    public class ExCommandParameter
    {
        public object Sender { get; set; }

        public EventArgs EventArgs { get; set; }

        public object Parameter { get; set; }
    }
}
