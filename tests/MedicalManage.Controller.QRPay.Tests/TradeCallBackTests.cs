/*
 * Tests the payment callback actions by building notify XML, handing it to the controller through
 * a fake current request, and checking both the reply and the log lines the controller writes.
 * Order numbers come from Site, so each test counts only the lines for its own orders.
 */
using System.Net;
using System.Net.Http;
using MedicalManage.Controller.QRPay.Controllers;
using MedicalManage.Interface.Query.Terminal.Common;
using MedicalManage.Interface.Query.Terminal.WeChatCityCare;
using Xunit;

namespace MedicalManage.Controller.QRPay.Tests
{
    public class TradeCallBackTests
    {
        private static string WeChatNotify(string outTradeNo)
        {
            // A SUCCESS notify carrying the given order number; the other fields are fixed values.
            NotifyWorkerRequest.Send("<xml><out_trade_no><![CDATA[" + outTradeNo + "]]></out_trade_no><transaction_id><![CDATA[4200000001]]></transaction_id>"
                + "<openid><![CDATA[o-notify]]></openid><result_code><![CDATA[SUCCESS]]></result_code></xml>");
            // Called directly rather than through Site, since the action reads its body from
            // HttpContext.Current.
            return NotifyWorkerRequest.Answer(new TradeCallBackController().WeChatTradeCallBack());
        }

        private static string CityCareNotify(WeChatCityCareOrderOutput order)
        {
            NotifyWorkerRequest.Send("<xml><med_trans_id><![CDATA[" + order.med_trans_id + "]]></med_trans_id><hosp_out_trade_no><![CDATA[" + order.hosp_out_trade_no
                + "]]></hosp_out_trade_no><openid><![CDATA[o-notify]]></openid><response_content><![CDATA[{\"setl_id\":\"1\"}]]></response_content></xml>");
            return NotifyWorkerRequest.Answer(new TradeCallBackController().WeChatCityCareTradeCallBack());
        }

        [Fact]
        public void WeChatNotify_RepeatedForAPaidOrder_WritesThePaymentOnce()
        {
            string no = Site.BarCodePay(15m);
            Assert.Contains("<return_code><![CDATA[SUCCESS]]></return_code>", WeChatNotify(no));
            Assert.Equal(1, Log.WaitCount("写入缴费 " + no, 1));
            WeChatNotify(no);
            // Both notifies reach the callback log with sn "0".
            Assert.Equal(2, Log.WaitCount("写入回调日志:{\"sn\":\"0\",\"OutTradeNo\":\"" + no, 2));
            // Waiting for two gives a late duplicate the full window to appear; still finding one
            // line means the repeat notify wrote no second payment.
            Assert.Equal(1, Log.WaitCount("写入缴费 " + no, 2));
        }

        [Fact]
        public void WeChatNotify_ForAnUnpaidOrder_WritesNoPayment()
        {
            // The order is precreated but never paid, so the notify must not lead to a payment
            // line even after the full wait.
            string no = Site.NewNo("P");
            Site.Post<QRPayPreCreatOutput>("QRPay/qrpay-precreat-request", new QRPayPreCreatInput { OutTradeNo = no, PayType = EnumQRPay.Weixin, TotalAmount = 3m });
            WeChatNotify(no);
            Assert.Equal(0, Log.WaitCount("写入缴费 " + no, 1));
        }

        [Fact]
        public void WeChatNotify_ThatCannotBeParsed_IsAnsweredFailAndTheErrorLogged()
        {
            // The root element is never closed, so parsing fails.
            NotifyWorkerRequest.Send("<xml><out_trade_no>P-1</out_trade_no>");
            Assert.Contains("FAIL", NotifyWorkerRequest.Answer(new TradeCallBackController().WeChatTradeCallBack()));
            // Counted without waiting, so the error line is expected to be written before the
            // action returns.
            Assert.Equal(1, Log.Count("回调数据解析失败:<xml><return_code><![CDATA[FAIL]]>"));
        }

        [Fact]
        public void CityCareNotify_RepeatedForAPaidOrder_WritesOnce()
        {
            var order = WeChatCityCareTests.NewPaidOrder();
            Assert.Contains("SUCCESS", CityCareNotify(order));
            Assert.Equal(1, Log.WaitCount("写入医保缴费 " + order.hosp_out_trade_no, 1));
            CityCareNotify(order);
            // The repeat notify is recognised by its med_trans_id key and writes no second
            // insurance payment.
            Assert.Equal(1, Log.WaitCount("业务已执行过，释放缓存 end:MOBILE_PAY_WECHATCITYCARE_KEY" + order.med_trans_id, 1));
            Assert.Equal(1, Log.Count("写入医保缴费 " + order.hosp_out_trade_no));
            Assert.Equal(1, Log.Count("保存医保业务记录:{\"Status\":-1,\"BizNo\":\"" + order.hosp_out_trade_no));
        }

        [Fact]
        public void CCBPayTask_WritesPaidOrdersNotYetInTheHis()
        {
            string paid = Site.BarCodePay(6m);
            string written = Site.BarCodePay(6m);
            WeChatNotify(written);
            Assert.Equal(1, Log.WaitCount("写入缴费 " + written, 1));

            // An empty body is enough, and 204 NoContent is the expected reply; the counts
            // afterwards show that the unwritten order got one payment line and the already
            // written order got no second one.
            Assert.Equal(HttpStatusCode.NoContent, Site.Send("TradeCallBack/ccb-pay-callback", new { }).StatusCode);
            Assert.Equal(1, Log.Count("写入缴费 " + paid));
            Assert.Equal(1, Log.Count("写入缴费 " + written));
        }
    }
}
