using System.Collections.ObjectModel;

namespace PAY.Client.Models
{
    /// <summary>
    /// 权限树：模块
    /// </summary>
    public class Perm
    {
        public string Name { get; set; }
        public ObservableCollection<PermChildren> ChildrenData { get; set; } = new ObservableCollection<PermChildren>();
    }

    /// <summary>
    /// 权限树：界面
    /// </summary>
    public class PermChildren
    {
        public string Name { get; set; }
        public ObservableCollection<PermItem> PermissionListData { get; set; } = new ObservableCollection<PermItem>();
    }

    /// <summary>
    /// 权限树：权限
    /// </summary>
    public class PermItem
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsSelected { get; set; }
    }
}
