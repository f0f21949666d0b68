using System.Collections.Generic;
using System.Linq;
using PAY.Client.Utils;

namespace PAY.Client.Data
{
    /// <summary>
    /// 枚举数据源：属性名与 EnumExtension.TypeEnum 的成员名相同
    /// </summary>
    public class EnumProvider
    {
        /// <summary>
        /// 是否可选（如果勾选，则在列表第一项添加一个“无”选项）
        /// </summary>
        public bool Optional { get; set; }

        /// <summary>
        /// 每页记录数（分页控件的选项）
        /// </summary>
        public List<EnumItem> PageNumber
        {
            get { return new[] { 10, 20, 50, 100 }.Select(v => new EnumItem { Name = v.ToString(), Value = v }).ToList(); }
        }

        /// <summary>
        /// 名称为 Lang.Status.type.value
        /// </summary>
        private List<EnumItem> Status(string type, params int[] values)
        {
            return Items("Lang.Status." + type + ".", values);
        }

        /// <summary>
        /// 名称为 Lang.Enum.type.value
        /// </summary>
        private List<EnumItem> Enum(string type, params int[] values)
        {
            return Items("Lang.Enum." + type + ".", values);
        }

        private List<EnumItem> Items(string prefix, int[] values)
        {
            var list = values.Select(v => new EnumItem { Name = Language.Get(prefix + v), Value = v }).ToList();
            if (Optional)
            {
                list.Insert(0, new EnumItem { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }

    public class EnumItem
    {
        public string Name { get; set; }

        public int? Value { get; set; }
    }
}
