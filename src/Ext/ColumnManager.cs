using System.Windows;

namespace PAY.Client.Ext
{
    /// <summary>
    /// 表格的列设置标识（导出时按此 Id 查找保存的列设置）
    /// </summary>
    public class ColumnManager
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached("Id", typeof(string), typeof(ColumnManager));

        public static string GetId(DependencyObject obj)
        {
            return (string)obj.GetValue(IdProperty);
        }

        public static void SetId(DependencyObject obj, string value)
        {
            obj.SetValue(IdProperty, value);
        }
    }
}
