using System.ComponentModel.DataAnnotations;
using MedicalManage.Interface.Query.Terminal.Common;

namespace MedicalManage.Interface.Query.Terminal.WeChatCityCare
{
    /// <summary>
    /// 获取医保支付授权入参
    /// </summary>
    public class WeChatCityCareAuthInput
    {
        /// <summary>
        /// 用户 openid
        /// </summary>
        [Required]
        public string openid { get; set; }
    }

    /// <summary>
    /// 获取医保支付授权出参
    /// </summary>
    public class GetWeChatCityCareParamOutput : ResultBase
    {
        /// <summary>
        /// 用户 openid
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// 医保支付授权号
        /// </summary>
        public string pay_auth_no { get; set; }
    }

    /// <summary>
    /// 医保下单入参（金额单位：分）
    /// </summary>
    public class WeChatCityCareOrderInput
    {
        /// <summary>
        /// 医院订单号
        /// </summary>
        [Required]
        public string hosp_out_trade_no { get; set; }

        /// <summary>
        /// 用户 openid
        /// </summary>
        [Required]
        public string openid { get; set; }

        /// <summary>
        /// 医保支付授权号
        /// </summary>
        [Required]
        public string pay_auth_no { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public int total_fee { get; set; }

        /// <summary>
        /// 自费金额，其余为医保支付
        /// </summary>
        public int cash_fee { get; set; }
    }

    /// <summary>
    /// 医保下单出参
    /// </summary>
    public class WeChatCityCareOrderOutput : ResultBase
    {
        /// <summary>
        /// 医院订单号
        /// </summary>
        public string hosp_out_trade_no { get; set; }

        /// <summary>
        /// 微信医保订单号
        /// </summary>
        public string med_trans_id { get; set; }
    }

    /// <summary>
    /// 医保订单查询入参
    /// </summary>
    public class WeChatCityCareQueryOrderInput
    {
        /// <summary>
        /// 医院订单号
        /// </summary>
        [Required]
        public string hosp_out_trade_no { get; set; }

        /// <summary>
        /// 微信医保订单号（给出时须与订单一致）
        /// </summary>
        public string med_trans_id { get; set; }
    }

    /// <summary>
    /// 医保订单查询出参：Result 为 "0" 即已支付（金额单位：分）
    /// </summary>
    public class WeChatCityCareQueryOrderOutput : WeChatCityCareOrderOutput
    {
        /// <summary>
        /// 总金额
        /// </summary>
        public int total_fee { get; set; }

        /// <summary>
        /// 自费金额
        /// </summary>
        public int cash_fee { get; set; }

        /// <summary>
        /// 已退金额
        /// </summary>
        public int refund_fee { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public string med_trade_state { get; set; }
    }

    /// <summary>
    /// 医保订单退款入参
    /// </summary>
    public class WeChatCityCareRefundOrderInput
    {
        /// <summary>
        /// 医院订单号
        /// </summary>
        [Required]
        public string hosp_out_trade_no { get; set; }
    }

    /// <summary>
    /// 医保订单退款出参
    /// </summary>
    public class WeChatCityCareRefundOrderOutput : ResultBase
    {
        /// <summary>
        /// 本次退款金额（分）
        /// </summary>
        public int refund_fee { get; set; }
    }

    /// <summary>
    /// 医保订单医保与自费退款入参
    /// </summary>
    public class WeChatCityCareRefundOrderYBandZifeiInput : WeChatCityCareRefundOrderInput
    {
    }
}
