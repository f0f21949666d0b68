/*
 * Lets XAML request a list of option values by kind. ProvideValue creates an EnumProvider, passes
 * it the Optional flag and reads through reflection the property whose name equals the chosen enum
 * member. It returns null when Type is not set or the provider has no property of that name.
 * Unlike DynamicDataExtension, it has no Cache setting.
 */
using System;
using System.Reflection;
using System.Windows.Markup;

namespace PAY.Client.Data
{
    /// <summary>
    /// 枚举加载扩展类
    /// </summary>
    public class EnumExtension : MarkupExtension
    {
        /// <summary>
        /// 类型
        /// </summary>
        public TypeEnum? Type { get; set; }

        /// <summary>
        /// 是否可选（如果勾选，则在列表第一项添加一个“无”选项）
        /// </summary>
        public bool Optional { get; set; } = false;

        /// <summary>
        /// Parameterless form for XAML that sets Type as a named property; the other constructor
        /// takes it positionally.
        /// </summary>
        public EnumExtension() { }

        public EnumExtension(TypeEnum type)
        {
            this.Type = type;
        }

        /// <summary>
        /// 返回枚举元素
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            //Type有值时返回对应数据源 否则返回一个空
            if (Type.HasValue)
            {
                //实例化枚举数据源对象
                var provider = new EnumProvider();
                provider.Optional = Optional;
                // Type + "" gives the member name, so Gender becomes "Gender". GetProperty matches
                // it case-sensitively against public EnumProvider properties.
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
        /// A member takes effect only when EnumProvider has a property of the same name; otherwise
        /// the markup receives null.
        /// </summary>
        public enum TypeEnum
        {
            RechargeApplyStatus,
            TradingType,
            RechargeType,
            ReceiptWay,
            OrganizationType,
            Status,
            IsHasAmount,
            Gender,
            InvoiceType,
            ClientStatus,
            ClientSource,
            ClientType,
            BillingMode,
            VolumetricMethod,
            UserStatus,
            PriceType,
            DateType,
            OrderStatus,
            TotalOrderStatus,
            PaymentMethod,
            InputType,
            TrackStatus,
            LabelType,
            GoodsType,
            InputDataType,
            PaymentType,
            PaymentStatus,
            BillStatus,
            MatchingMethod,
            BillType,
            TrackingSource,
            RechargeSource,
            GatewayPaymentStatus,
            MerchantType,
            MerchantStatus,
            MerchantAppStatus,
            AcceptType,
            CurrencyType,
            OrderCollectionStatus,
            PageNumber
        }
    }
}
