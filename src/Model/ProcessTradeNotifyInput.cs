/*
 * Carries the identifiers and raw content of a trade notification: the HIS and channel trade
 * numbers, Openid, response_content, med_trans_id, cash_order_id and hosp_out_trade_no. Each
 * property reads and writes its own private field with no checks, so any value may be null or
 * empty.
 */
namespace MedicalManage.Controller.QRPay.Model
{
    /// <summary>
    /// 处理交易通知入参
    /// </summary>
    public class ProcessTradeNotifyInput
    {
        private string _outTradeNo;
        private string _tradeNo;
        private string _openid;
        private string _response_content;
        private string _med_trans_id;
        private string _cash_order_id;
        private string _hosp_out_trade_no;

        /// <summary>
        /// 交易编号（HIS）
        /// </summary>
        public string OutTradeNo
        {
            get { return _outTradeNo; }
            set { _outTradeNo = value; }
        }

        /// <summary>
        /// 交易流水号（微信、支付宝、银联）
        /// </summary>
        public string TradeNo
        {
            get { return _tradeNo; }
            set { _tradeNo = value; }
        }

        public string Openid
        {
            get { return _openid; }
            set { _openid = value; }
        }

        /// <summary>
        /// Stores whatever text is assigned; nothing here parses or checks it.
        /// </summary>
        public string response_content
        {
            get { return _response_content; }
            set { _response_content = value; }
        }

        public string med_trans_id
        {
            get { return _med_trans_id; }
            set { _med_trans_id = value; }
        }
        public string cash_order_id
        {
            get { return _cash_order_id; }
            set { _cash_order_id = value; }
        }
        public string hosp_out_trade_no
        {
            get { return _hosp_out_trade_no; }
            set { _hosp_out_trade_no = value; }
        }
    }
}
