using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MedicalManage.Interface.Query.Terminal.Common
{
    /// <summary>
    /// 下单入参
    /// </summary>
    public class QRPayPreCreatInput
    {
        /// <summary>
        /// 交易编号（HIS）
        /// </summary>
        [Required]
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public EnumQRPay PayType { get; set; }

        /// <summary>
        /// 订单金额（元）
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 订单标题
        /// </summary>
        public string Subject { get; set; }
    }

    /// <summary>
    /// 下单出参
    /// </summary>
    public class QRPayPreCreatOutput : ResultBase
    {
        /// <summary>
        /// 交易编号（HIS）
        /// </summary>
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 供顾客扫码的二维码内容
        /// </summary>
        public string QrCode { get; set; }
    }

    /// <summary>
    /// 扫条码支付入参
    /// </summary>
    public class QRBarPayInput : QRPayPreCreatInput
    {
        /// <summary>
        /// 顾客付款码
        /// </summary>
        [Required]
        public string AuthCode { get; set; }
    }

    /// <summary>
    /// 查询订单入参
    /// </summary>
    public class QRPayQueryInput
    {
        /// <summary>
        /// 交易编号（HIS）
        /// </summary>
        [Required]
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public EnumQRPay PayType { get; set; }
    }

    /// <summary>
    /// 查询订单出参
    /// </summary>
    public class QRPayQueryOutput : ResultBase
    {
        /// <summary>
        /// 交易编号（HIS）
        /// </summary>
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 交易流水号（支付平台）
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 是否支付成功
        /// </summary>
        public bool TradeSuccess { get; set; }

        /// <summary>
        /// 实付金额（元）
        /// </summary>
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// 交易状态
        /// </summary>
        public string TradeStatus { get; set; }
    }

    /// <summary>
    /// 扫条码支付出参
    /// </summary>
    public class QRBarPayOutput : QRPayQueryOutput
    {
    }

    /// <summary>
    /// 撤销入参
    /// </summary>
    public class QRPayCancelInput : QRPayQueryInput
    {
    }

    /// <summary>
    /// 撤销出参
    /// </summary>
    public class QRPayCancelOutput : ResultBase
    {
        /// <summary>
        /// 撤销动作：close 关闭未支付订单，refund 冲正已支付订单
        /// </summary>
        public string Action { get; set; }
    }

    /// <summary>
    /// 退款入参
    /// </summary>
    public class QRPayRefundInput : QRPayQueryInput
    {
        /// <summary>
        /// 退款单号
        /// </summary>
        [Required]
        public string OutRefundNo { get; set; }

        /// <summary>
        /// 退款金额（元）
        /// </summary>
        public decimal RefundAmount { get; set; }
    }

    /// <summary>
    /// 退款出参
    /// </summary>
    public class QRPayRefundOutput : ResultBase
    {
        /// <summary>
        /// 退款单号
        /// </summary>
        public string OutRefundNo { get; set; }

        /// <summary>
        /// 本次退款金额（元）
        /// </summary>
        public decimal RefundAmount { get; set; }
    }

    /// <summary>
    /// 退款查询入参
    /// </summary>
    public class QRPayRefundQueryInput : QRPayQueryInput
    {
    }

    /// <summary>
    /// 退款查询出参
    /// </summary>
    public class QRPayRefundQueryOutput : ResultBase
    {
        /// <summary>
        /// 订单的各笔退款
        /// </summary>
        public List<QRPayRefundInput> Refunds { get; set; }

        /// <summary>
        /// 已退款总额（元）
        /// </summary>
        public decimal RefundTotal { get; set; }
    }

    /// <summary>
    /// 下载对账单入参
    /// </summary>
    public class QRPayDownloadBillInput
    {
        /// <summary>
        /// 对账日期（yyyyMMdd）
        /// </summary>
        [Required]
        public string BillDate { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public EnumQRPay PayType { get; set; }
    }

    /// <summary>
    /// 保存对账单入参
    /// </summary>
    public class QRPaySaveBillInput : QRPayDownloadBillInput
    {
    }

    /// <summary>
    /// 保存对账单出参
    /// </summary>
    public class QRPaySaveBillOutput : ResultBase
    {
        /// <summary>
        /// 保存的对账明细条数
        /// </summary>
        public int Count { get; set; }
    }
}
