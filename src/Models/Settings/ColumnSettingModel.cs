using System.Collections.Generic;

namespace PAY.Client.Models.Settings
{
    /// <summary>
    /// 导出列设置：表格的 ColumnManager.Id -> 导出的列
    /// </summary>
    public class ColumnSettingModel
    {
        public Dictionary<string, List<Column>> Setting { get; set; } = new Dictionary<string, List<Column>>();
    }

    public class Column
    {
        public string Header { get; set; }
        public string Path { get; set; }
    }
}
