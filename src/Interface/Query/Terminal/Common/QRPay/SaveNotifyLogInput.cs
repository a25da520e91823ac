namespace MedicalManage.Interface.Query.Terminal.Common.QRPay
{
    /// <summary>
    /// 支付回调日志入参
    /// </summary>
    public class SaveNotifyLogInput
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string sn { get; set; }

        /// <summary>
        /// 交易编号（HIS）
        /// </summary>
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 交易流水号（支付平台）
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public EnumQRPay PayType { get; set; }

        /// <summary>
        /// 医院
        /// </summary>
        public string Hospital { get; set; }
    }
}
