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
        /// 充值申请状态（t_recharge_apply.status）
        /// </summary>
        public List<EnumItem> RechargeApplyStatus { get { return StatusOf("RechargeApply", 0, 1, 2); } }

        /// <summary>
        /// 交易类型（t_transaction_history.transaction_type）
        /// </summary>
        public List<EnumItem> TradingType { get { return EnumOf("TradingType", 1, 2, 3, 4, 5, 51, 52); } }

        /// <summary>
        /// 充值申请的充值类型（t_recharge_apply.type，与充值来源同码）
        /// </summary>
        public List<EnumItem> RechargeType { get { return EnumOf("RechargeSource", 4, 51, 52); } }

        /// <summary>
        /// 收款方式（t_receipt.pay_way）
        /// </summary>
        public List<EnumItem> ReceiptWay { get { return EnumOf("ReceiptWay", 1, 2, 3); } }

        /// <summary>
        /// 机构类型（t_organization.type）
        /// </summary>
        public List<EnumItem> OrganizationType { get { return EnumOf("OrganizationType", 1, 2); } }

        /// <summary>
        /// 通用状态：启用/停用
        /// </summary>
        public List<EnumItem> Status { get { return StatusOf("Default", 1, 0); } }

        /// <summary>
        /// 是否有余额（只按“有余额”过滤）
        /// </summary>
        public List<EnumItem> IsHasAmount { get { return EnumOf("IsHasAmount", 1); } }

        /// <summary>
        /// 充值来源（t_recharge_apply.type、t_payment.type，充值记录为 4）
        /// </summary>
        public List<EnumItem> RechargeSource { get { return EnumOf("RechargeSource", 1, 4, 51, 52); } }

        /// <summary>
        /// 网关支付状态（t_gateway_payment.status）
        /// </summary>
        public List<EnumItem> GatewayPaymentStatus { get { return StatusOf("GatewayPayment", 0, 1); } }

        /// <summary>
        /// 商户类型（t_merchant.type）
        /// </summary>
        public List<EnumItem> MerchantType { get { return EnumOf("MerchantType", 1, 2); } }

        /// <summary>
        /// 商户状态（t_merchant.status）
        /// </summary>
        public List<EnumItem> MerchantStatus { get { return StatusOf("Default", 1, 0); } }

        /// <summary>
        /// 商户应用状态（t_merchant_app.status）
        /// </summary>
        public List<EnumItem> MerchantAppStatus { get { return StatusOf("Default", 1, 0); } }

        /// <summary>
        /// 接款方式（t_cash_out.accept_way）
        /// </summary>
        public List<EnumItem> AcceptType { get { return EnumOf("AcceptType", 1, 2, 3); } }

        /// <summary>
        /// 名称为 Lang.Status.type.value
        /// </summary>
        private List<EnumItem> StatusOf(string type, params int[] values)
        {
            return Items("Lang.Status." + type + ".", values);
        }

        /// <summary>
        /// 名称为 Lang.Enum.type.value
        /// </summary>
        private List<EnumItem> EnumOf(string type, params int[] values)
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
