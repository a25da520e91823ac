/*
 * Checks the order-record endpoints: begin-save records a new order, end-save updates it with the
 * state the payment platform reports, and union-order save keeps order numbers unique. Site.NewNo
 * gives each test fresh numbers, so the tests do not collide with one another.
 */
using MedicalManage.Interface.Query.Terminal.Common;
using Xunit;

namespace MedicalManage.Controller.QRPay.Tests
{
    public class QROrderTests
    {
        [Fact]
        public void BeginSaveTransOrder_RecordsTheOrderThatEndSaveUpdates()
        {
            string no = Site.NewNo("T");
            var query = new QRPayQueryInput { OutTradeNo = no, PayType = EnumQRPay.Weixin };
            // End-save before begin-save must fail, which shows that end-save only updates an
            // order that is already recorded.
            Assert.NotEqual("0", Site.Post<ResultBase>("QROrder/end-save-qrpay-trans-order", query).Result);

            var begin = Site.Post<ResultBase>("QROrder/begin-save-qrpay-trans-order", new QRPayPreCreatInput { OutTradeNo = no, PayType = EnumQRPay.Weixin, TotalAmount = 8m });
            Assert.Equal("0", begin.Result);
            Assert.Equal("0", Site.Post<ResultBase>("QROrder/end-save-qrpay-trans-order", query).Result);
        }

        [Fact]
        public void EndSaveTransOrder_TakesTheOrdersStateAtThePlatform()
        {
            string no = Site.NewNo("B");
            Site.Post<ResultBase>("QROrder/begin-save-qrpay-trans-order", new QRPayPreCreatInput { OutTradeNo = no, PayType = EnumQRPay.Weixin, TotalAmount = 8m });
            var query = new QRPayQueryInput { OutTradeNo = no, PayType = EnumQRPay.Weixin };
            // For an unpaid order, Message carries the platform's trade status, and after the
            // bar-code payment below it changes to TRADE_SUCCESS.
            Assert.Equal("WAIT_BUYER_PAY", Site.Post<ResultBase>("QROrder/end-save-qrpay-trans-order", query).Message);

            Site.Post<QRBarPayOutput>("QRPay/qr-barcode-pay-request", new QRBarPayInput { OutTradeNo = no, PayType = EnumQRPay.Weixin, TotalAmount = 8m, AuthCode = "134567890123456789" });
            Assert.Equal("TRADE_SUCCESS", Site.Post<ResultBase>("QROrder/end-save-qrpay-trans-order", query).Message);
        }

        [Fact]
        public void UnionOrderSave_RefusesARepeatNumber()
        {
            var input = new QRPayPreCreatInput { OutTradeNo = Site.NewNo("U"), PayType = EnumQRPay.Alipay, TotalAmount = 5m };
            Assert.Equal("0", Site.Post<ResultBase>("QROrder/qrpay-unionorder-save", input).Result);
            // Posting the same input object again repeats the OutTradeNo, which must be refused
            // with a message.
            var repeat = Site.Post<ResultBase>("QROrder/qrpay-unionorder-save", input);
            Assert.NotEqual("0", repeat.Result);
            Assert.False(string.IsNullOrEmpty(repeat.Message));
        }
    }
}
