// 替身（stand-in）：医院的 HIS 与各支付平台（微信、支付宝及其刷脸、微信医保、建行订单支付任务）都是本机没有的服务器，
// 这里以内存中的状态代替它们，供站点与测试运行。每个应答都由该状态和入参算出，写入 HIS 的每一步都经 NeuLogger 记入日志。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MedicalManage.Common.Log4Net;
using MedicalManage.Common.Serialize;
using MedicalManage.Interface;
using MedicalManage.Interface.Query.Online;
using MedicalManage.Interface.Query.Online.WeChatCityCare;
using MedicalManage.Interface.Query.Terminal.Common;
using MedicalManage.Interface.Query.Terminal.Common.QRPay;
using MedicalManage.Interface.Query.Terminal.WeChatCityCare;

namespace MedicalManage.Stubs
{
    /// <summary>
    /// HIS 与支付平台的替身，全站一个实例，状态保存在内存中
    /// </summary>
    public class HospitalStandIn : IHospitalService
    {
        private const string WaitBuyerPay = "WAIT_BUYER_PAY";
        private const string TradeSuccess = "TRADE_SUCCESS";
        private const string TradeClosed = "TRADE_CLOSED";

        private readonly object sync = new object();
        private long sequence;

        // 支付平台
        private readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        private readonly Dictionary<string, FaceSession> faceSessions = new Dictionary<string, FaceSession>();
        private readonly Dictionary<string, string> cityCareAuths = new Dictionary<string, string>();
        private readonly Dictionary<string, CityCareOrder> cityCareOrders = new Dictionary<string, CityCareOrder>();

        // HIS
        private readonly Dictionary<string, string> transOrders = new Dictionary<string, string>();
        private readonly HashSet<string> unionOrders = new HashSet<string>();
        private readonly List<SaveNotifyLogInput> notifyLogs = new List<SaveNotifyLogInput>();
        private readonly Dictionary<string, SaveBizInfoCityCareInput> bizRecords = new Dictionary<string, SaveBizInfoCityCareInput>();
        private readonly HashSet<string> paymentsWritten = new HashSet<string>();
        private readonly Dictionary<string, List<string>> savedBills = new Dictionary<string, List<string>>();

        private class Order
        {
            public QRPayPreCreatInput Input;
            public string TradeNo;
            public string Status;
            public DateTime PayTime;
            public readonly List<QRPayRefundInput> Refunds = new List<QRPayRefundInput>();

            public decimal Refunded
            {
                get { return Refunds.Sum(r => r.RefundAmount); }
            }
        }

        private class FaceSession
        {
            public string State;
            public string AuthCode;
            public string CertName;
            public string CertNo;
        }

        private class CityCareOrder
        {
            public WeChatCityCareOrderInput Input;
            public string MedTransId;
            public string State;
            public int RefundFee;
        }

        /// <summary>
        /// 生成并记住的编号：前缀 + 日期 + 序号
        /// </summary>
        private string Next(string prefix)
        {
            return prefix + DateTime.Now.ToString("yyyyMMdd") + Interlocked.Increment(ref sequence).ToString("D8");
        }

        private static T Fail<T>(string message) where T : ResultBase, new()
        {
            return new T { Message = message };
        }

        private static T Find<T>(Dictionary<string, T> items, string key) where T : class
        {
            T item;
            return key != null && items.TryGetValue(key, out item) ? item : null;
        }

        private static void His(string action, object input)
        {
            NeuLogger.Info("[HIS替身] " + action + ":" + NewtonJsonHelper.Serialize(input));
        }

        public QRFacePayPreStartOutput QrFacePayGetPreStartInfo(QRFacePayPreStartInput input)
        {
            lock (sync)
            {
                string zimId = Next("zim");
                faceSessions[zimId] = new FaceSession { State = "INIT" };
                return new QRFacePayPreStartOutput { Result = "0", zimId = zimId };
            }
        }

        public QRFacePayStartOutput QrFacePayStartAuthCode(QRFacePayStartInput input)
        {
            lock (sync)
            {
                FaceSession session = Find(faceSessions, input.zimId);
                if (session == null || session.State != "INIT")
                {
                    return Fail<QRFacePayStartOutput>("刷脸会话不存在或已启动、已撤销");
                }
                session.State = "STARTED";
                session.AuthCode = Next("28");
                session.CertName = input.CertName;
                session.CertNo = input.CertNo;
                return new QRFacePayStartOutput { Result = "0", zimId = input.zimId, AuthCode = session.AuthCode };
            }
        }

        public QRFacePayCancelOutput QrFacePayCancelAuthCode(QRFacePayCancelInput input)
        {
            lock (sync)
            {
                FaceSession session = Find(faceSessions, input.zimId);
                if (session == null)
                {
                    return Fail<QRFacePayCancelOutput>("刷脸会话不存在");
                }
                session.State = "CANCELLED";
                session.AuthCode = null;
                return new QRFacePayCancelOutput { Result = "0" };
            }
        }

        public QRFacePayAuthCodeOutput QrFacePayQueryAuthCode(QRFacePayAuthCodeInput input)
        {
            lock (sync)
            {
                FaceSession session = Find(faceSessions, input.zimId);
                if (session == null)
                {
                    return Fail<QRFacePayAuthCodeOutput>("刷脸会话不存在");
                }
                return new QRFacePayAuthCodeOutput { Result = "0", zimId = input.zimId, State = session.State, AuthCode = session.AuthCode };
            }
        }

        public QRFaceIdentityVerificationOutput QrFaceIdentityVerification(QRFaceIdentityVerificationInput input)
        {
            lock (sync)
            {
                FaceSession session = Find(faceSessions, input.zimId);
                if (session == null || session.State != "STARTED")
                {
                    return Fail<QRFaceIdentityVerificationOutput>("刷脸会话不存在或未启动");
                }
                bool passed = session.CertName == input.CertName
                    && string.Equals(session.CertNo, input.CertNo, StringComparison.OrdinalIgnoreCase);
                return passed ? new QRFaceIdentityVerificationOutput { Result = "0" } : Fail<QRFaceIdentityVerificationOutput>("核身未通过：姓名或身份证号与刷脸人员不符");
            }
        }

        public ResultBase BeginSaveQrPayTransOrder(QRPayPreCreatInput input)
        {
            lock (sync)
            {
                transOrders[input.OutTradeNo] = WaitBuyerPay;
                His("记录交易订单", input);
                return new ResultBase { Result = "0" };
            }
        }

        public ResultBase EndSaveQrPayTransOrder(QRPayQueryInput input)
        {
            lock (sync)
            {
                if (!transOrders.ContainsKey(input.OutTradeNo))
                {
                    return Fail<ResultBase>("交易订单不存在");
                }
                Order order = Find(orders, input.OutTradeNo);
                string status = order == null ? WaitBuyerPay : order.Status;
                transOrders[input.OutTradeNo] = status;
                His("更新交易订单", new { input.OutTradeNo, Status = status });
                return new ResultBase { Result = "0", Message = status };
            }
        }

        public ResultBase QRPayUnionOrderSave(QRPayPreCreatInput input)
        {
            lock (sync)
            {
                if (!unionOrders.Add(input.OutTradeNo))
                {
                    return Fail<ResultBase>("统一订单号已存在");
                }
                His("保存统一订单", input);
                return new ResultBase { Result = "0" };
            }
        }

        public QRBarPayOutput QRBarCodePayRequest(QRBarPayInput input)
        {
            lock (sync)
            {
                if (orders.ContainsKey(input.OutTradeNo))
                {
                    return Fail<QRBarPayOutput>("订单号重复");
                }
                // In this stub, barcode payment always completes at once as TRADE_SUCCESS. Alipay
                // and WeChat Pay can instead answer that the buyer is still confirming the
                // payment, and the caller must then poll the order.
                Order order = new Order { Input = input, TradeNo = Next(input.PayType == EnumQRPay.Weixin ? "42" : "AL"), Status = TradeSuccess, PayTime = DateTime.Now };
                orders[input.OutTradeNo] = order;
                return Query<QRBarPayOutput>(order);
            }
        }

        public QRPayPreCreatOutput QRPayPreCreatRequest(QRPayPreCreatInput input)
        {
            lock (sync)
            {
                if (input.OutTradeNo == null || orders.ContainsKey(input.OutTradeNo))
                {
                    return Fail<QRPayPreCreatOutput>("订单号为空或重复");
                }
                // Orders created here stay WAIT_BUYER_PAY until they are cancelled, because this
                // stub never simulates a buyer scanning the code and paying. On the real
                // platforms, the order turns paid after the buyer pays.
                orders[input.OutTradeNo] = new Order { Input = input, Status = WaitBuyerPay };
                string code = (input.PayType == EnumQRPay.Weixin ? "weixin://wxpay/bizpayurl?pr=" : "https://qr.alipay.com/") + Next("qr");
                return new QRPayPreCreatOutput { Result = "0", OutTradeNo = input.OutTradeNo, QrCode = code };
            }
        }

        public QRPayPreCreatOutput OnlineQRPayPreCreat(QRPayPreCreatInput input)
        {
            return QRPayPreCreatRequest(input);
        }

        public QRPayCancelOutput QRPayCancelRequest(QRPayCancelInput input)
        {
            lock (sync)
            {
                Order order = Find(orders, input.OutTradeNo);
                if (order == null || order.Status == TradeClosed)
                {
                    return Fail<QRPayCancelOutput>("订单不存在或已关闭");
                }
                string action = order.Status == WaitBuyerPay ? "close" : "refund";
                if (action == "refund")
                {
                    order.Refunds.Add(new QRPayRefundInput { OutTradeNo = input.OutTradeNo, OutRefundNo = "cancel", RefundAmount = order.Input.TotalAmount - order.Refunded });
                }
                order.Status = TradeClosed;
                return new QRPayCancelOutput { Result = "0", Action = action };
            }
        }

        public QRPayQueryOutput QRPayQueryRequest(QRPayQueryInput input)
        {
            lock (sync)
            {
                Order order = Find(orders, input.OutTradeNo);
                return order == null ? Fail<QRPayQueryOutput>("订单不存在") : Query<QRPayQueryOutput>(order);
            }
        }

        private static T Query<T>(Order order) where T : QRPayQueryOutput, new()
        {
            return new T
            {
                Result = "0",
                OutTradeNo = order.Input.OutTradeNo,
                TradeNo = order.TradeNo,
                TradeSuccess = order.Status == TradeSuccess,
                PaymentAmount = order.TradeNo == null ? 0 : order.Input.TotalAmount,
                TradeStatus = order.Status
            };
        }

        public QRPayRefundOutput QRPayRefund(QRPayRefundInput input)
        {
            lock (sync)
            {
                Order order = Find(orders, input.OutTradeNo);
                if (order == null || order.Status != TradeSuccess)
                {
                    return Fail<QRPayRefundOutput>("订单不存在或未支付");
                }
                decimal refundable = order.Input.TotalAmount - order.Refunded;
                if (input.RefundAmount <= 0 || input.RefundAmount > refundable)
                {
                    return Fail<QRPayRefundOutput>("退款金额须大于 0 且不超过可退金额 " + refundable.ToString(CultureInfo.InvariantCulture));
                }
                order.Refunds.Add(input);
                if (input.RefundAmount == refundable)
                {
                    order.Status = TradeClosed;
                }
                return new QRPayRefundOutput { Result = "0", OutRefundNo = input.OutRefundNo, RefundAmount = input.RefundAmount };
            }
        }

        public string GetQRPayBill(QRPayDownloadBillInput input)
        {
            lock (sync)
            {
                return string.Join("\r\n", new[] { "交易时间,商户订单号,平台交易号,订单金额,退款金额,交易状态,商品名称" }.Concat(BillLines(input)));
            }
        }

        private List<string> BillLines(QRPayDownloadBillInput input)
        {
            return orders.Values
                .Where(o => o.TradeNo != null && o.Input.PayType == input.PayType && o.PayTime.ToString("yyyyMMdd") == input.BillDate.Replace("-", ""))
                .OrderBy(o => o.PayTime)
                .Select(o => string.Join(",", o.PayTime.ToString("yyyy-MM-dd HH:mm:ss"), o.Input.OutTradeNo, o.TradeNo,
                    o.Input.TotalAmount.ToString(CultureInfo.InvariantCulture), o.Refunded.ToString(CultureInfo.InvariantCulture), o.Status, o.Input.Subject))
                .ToList();
        }

        public QRPaySaveBillOutput SaveQRPayBill(QRPaySaveBillInput input)
        {
            lock (sync)
            {
                List<string> lines = BillLines(input);
                savedBills[input.PayType + ":" + input.BillDate] = lines;
                His("保存对账单", new { input.BillDate, input.PayType, Count = lines.Count });
                return new QRPaySaveBillOutput { Result = "0", Count = lines.Count };
            }
        }

        public QRPayRefundQueryOutput QRPayRefundQueryRequest(QRPayRefundQueryInput input)
        {
            lock (sync)
            {
                Order order = Find(orders, input.OutTradeNo);
                if (order == null)
                {
                    return Fail<QRPayRefundQueryOutput>("订单不存在");
                }
                return new QRPayRefundQueryOutput { Result = "0", Refunds = order.Refunds.ToList(), RefundTotal = order.Refunded };
            }
        }

        public GetWeChatCityCareParamOutput GetWeChatCityCarePayAuthNo(WeChatCityCareAuthInput input)
        {
            lock (sync)
            {
                string payAuthNo = Next("AUTH");
                cityCareAuths[payAuthNo] = input.openid;
                return new GetWeChatCityCareParamOutput { Result = "0", openid = input.openid, pay_auth_no = payAuthNo };
            }
        }

        public WeChatCityCareOrderOutput WeChatCityCareOrderCreate(WeChatCityCareOrderInput input)
        {
            lock (sync)
            {
                if (input.hosp_out_trade_no == null || cityCareOrders.ContainsKey(input.hosp_out_trade_no))
                {
                    return Fail<WeChatCityCareOrderOutput>("医院订单号为空或重复");
                }
                if (Find(cityCareAuths, input.pay_auth_no) != input.openid || input.openid == null)
                {
                    return Fail<WeChatCityCareOrderOutput>("医保支付授权无效或不属于该用户");
                }
                string medTransId = Next("MED");
                cityCareOrders[input.hosp_out_trade_no] = new CityCareOrder { Input = input, MedTransId = medTransId, State = "PAID" };
                return new WeChatCityCareOrderOutput { Result = "0", hosp_out_trade_no = input.hosp_out_trade_no, med_trans_id = medTransId };
            }
        }

        public WeChatCityCareQueryOrderOutput WeChatCityCareQueryOrder(WeChatCityCareQueryOrderInput input)
        {
            lock (sync)
            {
                CityCareOrder order = Find(cityCareOrders, input.hosp_out_trade_no);
                if (order == null || (input.med_trans_id != null && input.med_trans_id != order.MedTransId))
                {
                    return Fail<WeChatCityCareQueryOrderOutput>("医保订单不存在");
                }
                return new WeChatCityCareQueryOrderOutput
                {
                    Result = order.State == "PAID" ? "0" : "-1",
                    Message = order.State == "PAID" ? null : "订单状态：" + order.State,
                    hosp_out_trade_no = order.Input.hosp_out_trade_no,
                    med_trans_id = order.MedTransId,
                    total_fee = order.Input.total_fee,
                    cash_fee = order.Input.cash_fee,
                    refund_fee = order.RefundFee,
                    med_trade_state = order.State
                };
            }
        }

        public WeChatCityCareRefundOrderOutput WeChatCityCareRefundOrder(WeChatCityCareRefundOrderInput input)
        {
            lock (sync)
            {
                CityCareOrder order = Find(cityCareOrders, input.hosp_out_trade_no);
                if (order == null || order.State != "PAID")
                {
                    return Fail<WeChatCityCareRefundOrderOutput>("医保订单不存在或不可退款");
                }
                order.State = "CASH_REFUNDED";
                order.RefundFee = order.Input.cash_fee;
                return new WeChatCityCareRefundOrderOutput { Result = "0", refund_fee = order.RefundFee };
            }
        }

        public ResultBase WeChatCityCareRefundOrderYBandZifei(WeChatCityCareRefundOrderYBandZifeiInput input)
        {
            return WeChatCityCareRefundOrderYBandZifeiForHis(input, false);
        }

        public ResultBase WeChatCityCareRefundOrderYBandZifeiForHis(WeChatCityCareRefundOrderYBandZifeiInput input, bool isHis)
        {
            return RefundAll(input.hosp_out_trade_no, "REFUNDED", isHis ? "HIS 发起" : "终端发起");
        }

        public ResultBase WeChatCityCareRefund2208(string hosp_out_trade_no)
        {
            return RefundAll(hosp_out_trade_no, "REVERSED", "2208 冲正医保结算后");
        }

        /// <summary>
        /// 退还医保与自费部分中尚未退的金额
        /// </summary>
        private ResultBase RefundAll(string hospOutTradeNo, string state, string source)
        {
            lock (sync)
            {
                CityCareOrder order = Find(cityCareOrders, hospOutTradeNo);
                if (order == null || (order.State != "PAID" && order.State != "CASH_REFUNDED"))
                {
                    return Fail<ResultBase>("医保订单不存在或不可退款");
                }
                int refund = order.Input.total_fee - order.RefundFee;
                order.State = state;
                order.RefundFee = order.Input.total_fee;
                NeuLogger.Info(string.Format("[支付平台替身] 医保订单{0}（{1}）退款 {2} 分", hospOutTradeNo, source, refund));
                return new ResultBase { Result = "0", Message = state };
            }
        }

        public void OnlineQrCodePayCallBack(OnlineQrCodePayCallBackInput input)
        {
            lock (sync)
            {
                paymentsWritten.Add(input.OutTradeNo);
                His("写入缴费 " + input.OutTradeNo, input);
            }
        }

        public void SaveNotifyLog(SaveNotifyLogInput input)
        {
            lock (sync)
            {
                notifyLogs.Add(input);
                His("写入回调日志", input);
            }
        }

        public ResultBase QueryOnlineBizInfoCityCare(QueryOnlineBizInfoCityCareInput input)
        {
            lock (sync)
            {
                return Find(bizRecords, input.BizNo) == null ? Fail<ResultBase>("业务记录不存在") : new ResultBase { Result = "0" };
            }
        }

        public void SaveOnlineBizInfoCityCare(SaveBizInfoCityCareInput input)
        {
            lock (sync)
            {
                bizRecords[input.BizNo] = input;
                His("保存医保业务记录", input);
            }
        }

        public void WeChatCityCarePayCallBack(WeChatCityCarePayCallBackInput input)
        {
            lock (sync)
            {
                paymentsWritten.Add(input.OutTradeNo);
                His("写入医保缴费 " + input.OutTradeNo, input);
            }
        }

        public void TaskOnlineCCBOrderPay()
        {
            lock (sync)
            {
                List<Order> unwritten = orders.Values.Where(o => o.Status == TradeSuccess && !paymentsWritten.Contains(o.Input.OutTradeNo)).ToList();
                foreach (Order order in unwritten)
                {
                    OnlineQrCodePayCallBack(new OnlineQrCodePayCallBackInput { OutTradeNo = order.Input.OutTradeNo, PayType = order.Input.PayType, TradeNo = order.TradeNo, BuyerPayment = order.Input.TotalAmount });
                }
                His("建行订单支付任务", new { Written = unwritten.Count });
            }
        }
    }
}
