using System.Collections.ObjectModel;
using System.Linq;
using PAY.Client.Models;

namespace PAY.Client.Utils
{
    /// <summary>
    /// 权限树：模块 -> 界面 -> 权限
    /// </summary>
    public class PermissionListUtil
    {
        /// <summary>
        /// 全部权限，permission（逗号分隔的权限代码）中有的勾选
        /// </summary>
        public static ObservableCollection<Perm> GetAllpermissionDic2(string permission)
        {
            var codes = (permission ?? "").Split(',');
            return new ObservableCollection<Perm>
            {
                Module("客户管理",
                    Screen("客户列表", codes, "AddCustomer", "UpdateCustomer", "DeleteCustomer"),
                    Screen("数据范围", codes, new PermItem { Name = "只看自己的客户", Code = "Q_Client" }, new PermItem { Name = "只看自己客户的金额记录", Code = "Q_Amount" })),
                Module("交易管理",
                    Screen("充值申请", codes, "AddRecharge", "AuditRecharge", "DelRecharge"),
                    Screen("充值记录", codes, "AddReceipt", "ExportReceipt"),
                    Screen("提现记录", codes, "AddCashOut", "ExportCashOut")),
                Module("系统管理",
                    Screen("机构管理", codes, "AddOrganization", "UpdateOrganization", "DeleteOrganization"),
                    Screen("商户管理", codes, "AddMerchant", "UpdateMerchant", "DeleteMerchant"),
                    Screen("商户应用", codes, "AddMerchantApp", "UpdateMerchantApp", "DeleteMerchantApp"),
                    Screen("角色权限", codes, "AddRole", "UpdateRole", "DeleteRole", "UpdatepPerRole"),
                    Screen("用户管理", codes, "AddUser", "UpdateUser", "DeleteUser", "UpdateOtherUserPassword"))
            };
        }

        private static Perm Module(string name, params PermChildren[] screens)
        {
            return new Perm { Name = name, ChildrenData = new ObservableCollection<PermChildren>(screens) };
        }

        /// <summary>
        /// 权限名称为 Lang.RolePermissionsSetting.Name.X，代码为 Lang.RolePermissionsSetting.X
        /// </summary>
        private static PermChildren Screen(string name, string[] codes, params string[] keys)
        {
            return Screen(name, codes, keys.Select(k => new PermItem
            {
                Name = Language.Get("Lang.RolePermissionsSetting.Name." + k),
                Code = Language.TryGet("Lang.RolePermissionsSetting." + k)
            }).ToArray());
        }

        private static PermChildren Screen(string name, string[] codes, params PermItem[] items)
        {
            foreach (var item in items)
            {
                item.IsSelected = codes.Contains(item.Code);
            }
            return new PermChildren { Name = name, PermissionListData = new ObservableCollection<PermItem>(items) };
        }
    }
}
