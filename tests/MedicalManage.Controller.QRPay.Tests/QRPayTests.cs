/*
 * Drives the payment endpoints end to end: bar-code pay, pre-create, the encrypted online
 * pre-create, cancel, query, refund, refund query, and the daily bill download and save. Orders
 * are created through Site, mostly with Site.BarCodePay, and each test then reads their state back
 * through Query or the refund query. Refunds and bills depend on payments made earlier in the same
 * test, so the steps inside each test must run in the order shown.
 */
using System;
using System.Linq;
using MedicalManage.Interface.Query.Online;
using MedicalManage.Interface.Query.Terminal.Common;
using Xunit;

namespace MedicalManage.Controller.QRPay.Tests
{
    public class QRPayTests
    {
        private static QRPayQueryOutput Query(string no)
        {
            return Site.Post<QRPayQueryOutput>("QRPay/qrpay-query-request", new QRPayQueryInput { OutTradeNo = no, PayType = EnumQRPay.Weixin });
        }

        private static QRPayRefundOutput Refund(string no, decimal amount)
        {
            // Each refund gets a fresh OutRefundNo from Site.NewNo, so repeated calls on one order
            // count as separate refunds rather than repeats.
            return Site.Post<QRPayRefundOutput>("QRPay/qrpay-refund-request",
                new QRPayRefundInput { OutTradeNo = no, PayType = EnumQRPay.Weixin, OutRefundNo = Site.NewNo("R"), RefundAmount = amount });
        }

        [Fact]
        public void BarCodePay_ChargesAtOnce()
        {
            string no = Site.NewNo("B");
            var paid = Site.Post<QRBarPayOutput>("QRPay/qr-barcode-pay-request",
                new QRBarPayInput { OutTradeNo = no, PayType = EnumQRPay.Weixin, TotalAmount = 12.5m, AuthCode = "134567890123456789" });
            Assert.Equal("0", paid.Result);
            Assert.True(paid.TradeSuccess);
            Assert.False(string.IsNullOrEmpty(paid.TradeNo));
        }

        [Fact]
        public void PreCreat_GivesAQrCodeAndLeavesTheOrderUnpaid()
        {
            string no = Site.NewNo("P");
            var created = Site.Post<QRPayPreCreatOutput>("QRPay/qrpay-precreat-request", new QRPayPreCreatInput { OutTradeNo = no, PayType = EnumQRPay.Alipay, TotalAmount = 30m });
            Assert.Equal("0", created.Result);
            Assert.False(string.IsNullOrEmpty(created.QrCode));
            Assert.False(Query(no).TradeSuccess);
        }

        [Fact]
        public void OnlinePreCreat_AnswersTheReadmeExampleEncryptedAndSigned()
        {
            // README 中以 openssl 算出的请求
            var answer = Site.Post<OnlineSigntrueParam>("QRPay/online-qrpay-precreat-request", new OnlineSigntrueParam
            {
                encryptData = "p1Xl4HahJoHOK4ExvtQXp1l+pjjLH6h8FBAgyC9wn9pCwjb51VJkMJgUrfiMn8fR/FdV8Q3I3pFK+FoZHwmQnIu6DaQwuVvkkMRsTbXJI7k=",
                timestamp = "1765700000",
                sign = "7aa3b769f9e12865bcd2d9a0e1ca99ed01e642953e7601187754c5fe2eb5a8d7"
            });
            // The answer comes back in the same encrypted and signed shape as the request, so
            // Site.ReadOnline unpacks it before its fields can be checked.
            var output = Site.ReadOnline<QRPayPreCreatOutput>(answer);
            Assert.Equal("0", output.Result);
            Assert.Equal("ONLINE-0001", output.OutTradeNo);
            Assert.StartsWith("weixin://", output.QrCode);
            // The order number comes from inside the encrypted request, and pre-create must leave
            // that order unpaid.
            Assert.False(Query("ONLINE-0001").TradeSuccess);
        }

        [Fact]
        public void OnlinePreCreat_WrongSignIsRefused()
        {
            string no = Site.NewNo("P");
            var input = new QRPayPreCreatInputTemp { OutTradeNo = no, PayType = "1", TotalAmount = "20.00", Subject = "药费" };
            // The sign is replaced with a value that is not this request's signature, and the
            // refusal must come before any order is stored, so the Query below finds none.
            var output = Site.PostOnline<QRPayPreCreatOutput>("QRPay/online-qrpay-precreat-request", input, sign: new string('0', 64));
            Assert.Equal("验签未成功！", output.Message);
            Assert.NotEqual("0", Query(no).Result);
        }

        [Fact]
        public void Cancel_ClosesAnUnpaidOrderAndReversesAPaidOne()
        {
            string unpaid = Site.NewNo("P");
            Site.Post<QRPayPreCreatOutput>("QRPay/qrpay-precreat-request", new QRPayPreCreatInput { OutTradeNo = unpaid, PayType = EnumQRPay.Weixin, TotalAmount = 3m });
            string paid = Site.BarCodePay(4m);
            QRPayCancelOutput Cancel(string no) => Site.Post<QRPayCancelOutput>("QRPay/qrpay-cancel-request", new QRPayCancelInput { OutTradeNo = no, PayType = EnumQRPay.Weixin });

            // Cancel picks its action by state: an unpaid order is closed and a paid one is
            // refunded in full, leaving it TRADE_CLOSED with all 4 refunded, and a second cancel
            // of the same order is refused.
            Assert.Equal("close", Cancel(unpaid).Action);
            Assert.Equal("refund", Cancel(paid).Action);
            Assert.Equal("TRADE_CLOSED", Query(paid).TradeStatus);
            Assert.Equal(4m, Site.Post<QRPayRefundQueryOutput>("QRPay/qrpay-refund-query-request", new QRPayRefundQueryInput { OutTradeNo = paid }).RefundTotal);
            Assert.NotEqual("0", Cancel(paid).Result);
        }

        [Fact]
        public void Query_ShowsTheOrdersState_UnknownOrderIsAMessage()
        {
            string no = Site.BarCodePay(12.5m);
            var query = Query(no);
            Assert.True(query.TradeSuccess);
            Assert.Equal(12.5m, query.PaymentAmount);
            Assert.False(string.IsNullOrEmpty(query.TradeNo));
            // A number that was never used must give a non-zero Result.
            Assert.NotEqual("0", Query(Site.NewNo("X")).Result);
        }

        [Fact]
        public void Refund_StaysWithinWhatIsPaidAndNotYetRefunded()
        {
            string no = Site.BarCodePay(10m);
            // On a payment of 10, refunding 6 leaves 4. Then 4.01 exceeds that and 0 is not a
            // positive amount, so both fail, and refunding the last 4 succeeds, after which the
            // order no longer counts as a successful trade.
            Assert.Equal("0", Refund(no, 6m).Result);
            Assert.NotEqual("0", Refund(no, 4.01m).Result);
            Assert.NotEqual("0", Refund(no, 0m).Result);
            Assert.Equal("0", Refund(no, 4m).Result);
            Assert.False(Query(no).TradeSuccess);
            Assert.NotEqual("0", Refund(Site.NewNo("X"), 1m).Result);
        }

        [Fact]
        public void RefundQuery_ListsTheRefundsAndTheirTotal()
        {
            string no = Site.BarCodePay(10m);
            Refund(no, 1.5m);
            Refund(no, 2m);
            var refunds = Site.Post<QRPayRefundQueryOutput>("QRPay/qrpay-refund-query-request", new QRPayRefundQueryInput { OutTradeNo = no });
            // Refunds are listed in the order they were made, and RefundTotal is their sum: 1.5 +
            // 2 = 3.5.
            Assert.Equal(new[] { 1.5m, 2m }, refunds.Refunds.Select(r => r.RefundAmount));
            Assert.Equal(3.5m, refunds.RefundTotal);
        }

        [Fact]
        public void DownloadBill_HasALinePerTradeOfThatDayAndPayType()
        {
            string weixin = Site.BarCodePay(7m);
            string alipay = Site.BarCodePay(9m, EnumQRPay.Alipay);
            string today = DateTime.Now.ToString("yyyyMMdd");
            string Bill(string date) => Site.Post<string>("QRPay/qrpay-download-bill", new QRPayDownloadBillInput { BillDate = date, PayType = EnumQRPay.Alipay });

            // The bill is split on CRLF and holds one line per Alipay trade of the day, so the
            // Weixin payment must be absent. A day with no trades still yields exactly one line,
            // which the check on yesterday relies on.
            string[] lines = Bill(today).Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Single(lines, l => l.Contains(alipay));
            Assert.DoesNotContain(lines, l => l.Contains(weixin));
            Assert.Single(Bill(DateTime.Now.AddDays(-1).ToString("yyyyMMdd")).Split(new[] { "\r\n" }, StringSplitOptions.None));
        }

        [Fact]
        public void SaveBill_StoresTheBillsLines()
        {
            Site.BarCodePay(7m);
            var input = new QRPaySaveBillInput { BillDate = DateTime.Now.ToString("yyyyMMdd"), PayType = EnumQRPay.Weixin };
            string bill = Site.Post<string>("QRPay/qrpay-download-bill", input);
            var saved = Site.Post<QRPaySaveBillOutput>("QRPay/save-qrpay-bill", input);
            Assert.Equal("0", saved.Result);
            // Count is compared with the bill's line count less one, so the save must store every
            // line but one.
            Assert.Equal(bill.Split(new[] { "\r\n" }, StringSplitOptions.None).Length - 1, saved.Count);
        }
    }
}
