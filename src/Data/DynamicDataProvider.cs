/*
 * Turns the reference tables in DataCache into typed lists for binding. Each list property uses
 * the cached table when Cache is true and the table is already loaded. Otherwise it calls the
 * matching DataCache loader synchronously, which also refreshes the shared cache. Rows are mapped
 * field by field through Converter, and when Optional is set a placeholder holding only the
 * localized None name goes at the front. BankAccount returns its dictionary without a placeholder.
 */
using PAY.Client.Models;
using PAY.Client.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PAY.Client.Data
{
    /// <summary>
    /// 动态数据加载类，别名不能设置为Name
    /// </summary>
    public class DynamicDataProvider
    {
        /// <summary>
        /// 是否缓存
        /// </summary>
        public bool Cache { get; set; }

        /// <summary>
        /// 是否可选（如果勾选，则在列表第一项添加一个“无”选项）
        /// </summary>
        public bool Optional { get; set; }

        /// <summary>
        /// 角色
        /// </summary>
        public List<Role> Role
        {
            // Each read repeats the mapping and returns a new list; with Cache false it also
            // queries the database again.
            get
            {
                //如果是缓存，获取缓存DataTable
                var dt = Cache ? DataCache.Role : null;
                //如果缓存DataTable为空则重新加载
                if (dt == null) dt = DataCache.LoadRole();
                // Columns are read by upper-case names such as ID and CREATE_DATE; a name the
                // table lacks makes the row indexer throw.
                var roles = new Role[dt.Rows.Count];
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    roles[i] = new Role
                    {
                        Id = Converter.Convert<int>(dt.Rows[i]["ID"]),
                        Name = Converter.Convert<string>(dt.Rows[i]["NAME"]),
                        Description = Converter.Convert<string>(dt.Rows[i]["DESCRIPTION"]),
                        Permission = Converter.Convert<string>(dt.Rows[i]["PERMISSION"]),
                        CreateUser = Converter.Convert<string>(dt.Rows[i]["CREATE_USER"]),
                        CreateDate = Converter.Convert<DateTime>(dt.Rows[i]["CREATE_DATE"]),
                        ModifyUser = Converter.Convert<string>(dt.Rows[i]["MODIFY_USER"]),
                        ModifyDate = Converter.Convert<DateTime>(dt.Rows[i]["MODIFY_DATE"]),
                        Status = Converter.Convert<short>(dt.Rows[i]["STATUS"])
                    };
                }
                List<Role> list = roles.ToList();

                // Example: three role rows with Optional set give four items, with the placeholder
                // first and all its fields except Name left at their defaults.
                if (Optional)
                {
                    list.Insert(0, new Role
                    {
                        Name = Language.Get("Lang.None")
                    });
                }
                return list;
            }
        }

        /// <summary>
        /// 所属机构
        /// </summary>
        public List<Organization> Organization
        {
            get
            {
                //如果是缓存，获取缓存DataTable
                var dt = Cache ? DataCache.Organization : null;
                //如果缓存DataTable为空则重新加载
                if (dt == null) dt = DataCache.LoadOrganization();
                var data = new Organization[dt.Rows.Count];
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    data[i] = new Organization
                    {
                        Id = Converter.Convert<int>(dt.Rows[i]["ID"]),
                        Name = Converter.Convert<string>(dt.Rows[i]["NAME"]),
                        Alias = Converter.Convert<string>(dt.Rows[i]["ALIAS"]),
                        Type = Converter.Convert<short>(dt.Rows[i]["TYPE"]),
                        Address = Converter.Convert<string>(dt.Rows[i]["ADDRESS"]),
                        Contact = Converter.Convert<string>(dt.Rows[i]["CONTACT"]),
                        Phone = Converter.Convert<string>(dt.Rows[i]["PHONE"]),
                        CreateUser = Converter.Convert<string>(dt.Rows[i]["CREATE_USER"]),
                        CreateDate = Converter.Convert<DateTime>(dt.Rows[i]["CREATE_DATE"]),
                        ModifyUser = Converter.Convert<string>(dt.Rows[i]["MODIFY_USER"]),
                        ModifyDate = Converter.Convert<DateTime>(dt.Rows[i]["MODIFY_DATE"]),
                        Status = Converter.Convert<short>(dt.Rows[i]["STATUS"]),
                        Memo = Converter.Convert<string>(dt.Rows[i]["MEMO"])
                    };
                }
                List<Organization> list = data.ToList();

                if (Optional)
                {
                    list.Insert(0, new Organization
                    {
                        Name = Language.Get("Lang.None")
                    });
                }
                return list;
            }
        }

        /// <summary>
        /// 用户
        /// </summary>
        public List<User> User
        {
            get
            {
                //如果是缓存，获取缓存DataTable
                var dt = Cache ? DataCache.User : null;
                //如果缓存DataTable为空则重新加载
                if (dt == null) dt = DataCache.LoadUser();
                var data = new User[dt.Rows.Count];
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    data[i] = new User
                    {
                        Id = Converter.Convert<string>(dt.Rows[i]["ID"]),
                        Account = Converter.Convert<string>(dt.Rows[i]["ACCOUNT"]),
                        Name = Converter.Convert<string>(dt.Rows[i]["NAME"]),
                    };
                }
                List<User> list = data.ToList();

                if (Optional)
                {
                    list.Insert(0, new User
                    {
                        Name = Language.Get("Lang.None")
                    });
                }
                return list;
            }
        }

        /// <summary>
        /// 客户
        /// </summary>
        public List<Customer> Client
        {
            get
            {
                //如果是缓存，获取缓存DataTable
                var dt = Cache ? DataCache.Client : null;
                //如果缓存DataTable为空则重新加载
                if (dt == null) dt = DataCache.LoadClient();
                var data = new Customer[dt.Rows.Count];
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    data[i] = new Customer
                    {
                        Id = Converter.Convert<int>(dt.Rows[i]["ID"]),
                        Account = Converter.Convert<string>(dt.Rows[i]["ACCOUNT"]),
                        Name = Converter.Convert<string>(dt.Rows[i]["NAME"]),
                        AccountType = Converter.Convert<string>(dt.Rows[i]["ACCOUNTTYPE"]),
                        Email = Converter.Convert<string>(dt.Rows[i]["EMAIL"]),
                        MobilePhone = Converter.Convert<string>(dt.Rows[i]["PHONE"]),
                        Memo = Converter.Convert<string>(dt.Rows[i]["MEMO"]),
                        Balance = Converter.Convert<Nullable<decimal>>(dt.Rows[i]["BALANCE"]),
                        ManagerName = Converter.Convert<string>(dt.Rows[i]["MANAGER_NAME"])
                    };
                }
                List<Customer> list = data.ToList();

                if (Optional)
                {
                    list.Insert(0, new Customer
                    {
                        Name = Language.Get("Lang.None")
                    });
                }
                return list;
            }
        }

        /// <summary>
        /// 银行账号
        /// </summary>
        public Dictionary<string, object> BankAccount
        {
            get
            {
                // With Cache true a stored dictionary is returned as is, including the empty one
                // kept after a failed load; Optional has no effect on this property.
                var dic = Cache ? DataCache.BankAccountDic : null;
                //获取银行账号信息 放到缓存中
                if (dic == null) dic = DataCache.LoadBankAccount();

                return dic;
            }
        }

    }
}
