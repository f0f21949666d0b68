/*
 * Lets XAML request a reference-data list by kind. ProvideValue builds a new DynamicDataProvider,
 * copies the Cache and Optional flags onto it, and reads through reflection the provider property
 * whose name equals the enum member; Client, for example, gives the customer list. Without a Type,
 * or without a matching property, it returns null.
 */
using System;
using System.Reflection;
using System.Windows.Markup;
using PAY.Client.Utils;
using PAY.Client.Models;

namespace PAY.Client.Data
{
    /// <summary>
    /// 动态数据加载扩展类
    /// </summary>
    public class DynamicDataExtension : MarkupExtension
    {
        /// <summary>
        /// 类型
        /// </summary>
        public TypeEnum? Type { get; set; }

        /// <summary>
        /// 是否缓存
        /// </summary>
        public bool Cache { get; set; } = false;

        /// <summary>
        /// 是否可选（如果勾选，则在列表第一项添加一个“无”选项）
        /// </summary>
        public bool Optional { get; set; } = false;

        public DynamicDataExtension() { }

        public DynamicDataExtension(TypeEnum type)
        {
            this.Type = type;
        }

        /// <summary>
        /// 返回源数据
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            //Type有值时返回对应数据源 否则返回一个空
            if (Type.HasValue)
            {
                //实例化动态数据源对象
                var provider = new DynamicDataProvider();
                provider.Cache = Cache;
                provider.Optional = Optional;
                // Type + "" yields the enum member's name, so each TypeEnum member must keep the
                // same name as a provider property.
                var propertyInfo = provider.GetType().GetProperty(Type + "");
                if (propertyInfo != null)
                {
                    return propertyInfo.GetValue(provider);
                }
                else return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each of these five members matches a DynamicDataProvider property by name.
        /// </summary>
        public enum TypeEnum
        {
            /// <summary>
            /// 角色
            /// </summary>
            Role,
            /// <summary>
            /// 所属机构
            /// </summary>
            Organization,
            /// <summary>
            /// 用户
            /// </summary>
            User,
            /// <summary>
            /// 客户
            /// </summary>
            Client,
            /// <summary>
            /// 银行账号
            /// </summary>
            BankAccount,
        }
    }
}
