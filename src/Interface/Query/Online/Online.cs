using System.ComponentModel.DataAnnotations;
using MedicalManage.Interface.Query.Terminal.Common;

namespace MedicalManage.Interface.Query.Online
{
    /// <summary>
    /// 线上接口加密、签名后的入参与出参
    /// </summary>
    public class OnlineSigntrueParam
    {
        /// <summary>
        /// SM4 加密后的业务参数 JSON（Base64）
        /// </summary>
        [Required]
        public string encryptData { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        [Required]
        public string timestamp { get; set; }

        /// <summary>
        /// 签名（SM3）
        /// </summary>
        [Required]
        public string sign { get; set; }
    }

    /// <summary>
    /// 线上下单验签用入参：各字段取其原文
    /// </summary>
    public class QRPayPreCreatInputTemp
    {
        /// <summary>
        /// 交易编号（HIS）
        /// </summary>
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string PayType { get; set; }

        /// <summary>
        /// 订单金额（元）
        /// </summary>
        public string TotalAmount { get; set; }

        /// <summary>
        /// 订单标题
        /// </summary>
        public string Subject { get; set; }
    }

    /// <summary>
    /// 线上支付成功后写入缴费入参
    /// </summary>
    public class OnlineQrCodePayCallBackInput
    {
        /// <summary>
        /// 交易编号（HIS）
        /// </summary>
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public EnumQRPay PayType { get; set; }

        /// <summary>
        /// 交易流水号（支付平台）
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal BuyerPayment { get; set; }

        /// <summary>
        /// 用户 openid
        /// </summary>
        public string Openid { get; set; }
    }
}
