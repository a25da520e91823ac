namespace MedicalManage.Interface.Query.Online.WeChatCityCare
{
    /// <summary>
    /// 医保支付业务记录查询入参
    /// </summary>
    public class QueryOnlineBizInfoCityCareInput
    {
        /// <summary>
        /// 业务号（医院订单号）
        /// </summary>
        public string BizNo { get; set; }

        /// <summary>
        /// 平台业务号（微信医保订单号）
        /// </summary>
        public string MBizNo { get; set; }
    }

    /// <summary>
    /// 医保支付业务记录保存入参
    /// </summary>
    public class SaveBizInfoCityCareInput : QueryOnlineBizInfoCityCareInput
    {
        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }
    }

    /// <summary>
    /// 医保支付成功后写入缴费入参（金额单位：分）
    /// </summary>
    public class WeChatCityCarePayCallBackInput : OnlineQrCodePayCallBackInput
    {
        /// <summary>
        /// 微信医保订单号
        /// </summary>
        public string med_trans_id { get; set; }

        /// <summary>
        /// 自费部分的支付单号
        /// </summary>
        public string cash_order_id { get; set; }

        /// <summary>
        /// 医院订单号
        /// </summary>
        public string hosp_out_trade_no { get; set; }

        /// <summary>
        /// 医保结算返回内容
        /// </summary>
        public string response_content { get; set; }
    }
}
