/*
 * Checks rules that hold apart from any one payment: empty required fields come back as messages,
 * the Weixin and city-care notify handlers answer FAIL or SUCCESS depending on the field they
 * need, and WxPayData converts to and from XML. The notify handlers and WxPayData are built
 * directly rather than reached through Site.
 */
using MedicalManage.Controller.QRPay.Model;
using MedicalManage.Interface.Query.Online;
using MedicalManage.Interface.Query.Terminal.Common;
using Xunit;

namespace MedicalManage.Controller.QRPay.Tests
{
    public class RuleTests
    {
        [Fact]
        public void EmptyRequiredField_ComesBackAsTheValidationMessage()
        {
            var refund = Site.Post<QRPayRefundOutput>("QRPay/qrpay-refund-request", new QRPayRefundInput { OutTradeNo = "B1", RefundAmount = 1m });
            Assert.NotEqual("0", refund.Result);
            // The missing OutRefundNo is named in Message, so the validation text itself is passed
            // back.
            Assert.Contains("OutRefundNo", refund.Message);

            var online = Site.Post<OnlineSigntrueParam>("QRPay/online-qrpay-precreat-request", new OnlineSigntrueParam { encryptData = "x", timestamp = "1" });
            // The online call without a sign still answers in encrypted form, and a bill request
            // without a date gives an empty string.
            Assert.False(string.IsNullOrEmpty(online.encryptData));
            Assert.Empty(Site.Post<string>("QRPay/qrpay-download-bill", new QRPayDownloadBillInput { PayType = EnumQRPay.Weixin }));
        }

        [Fact]
        public void NotifyWithoutTheNumber_AnswersFail_WithItSuccess()
        {
            var wx = new WxPayData();
            // Without transaction_id the handler returns false and answers FAIL through res. The
            // city-care handler likewise needs med_trans_id, and hosp_out_trade_no alone is not
            // enough.
            Assert.False(new ResultNotify().ProcessNotifyWx(wx, out WxPayData res));
            Assert.Equal("FAIL", res.GetValue("return_code"));
            wx.SetValue("transaction_id", "4200000001");
            Assert.True(new ResultNotify().ProcessNotifyWx(wx, out res));
            Assert.Equal("SUCCESS", res.GetValue("return_code"));

            var cityCare = new WxPayData();
            cityCare.SetValue("hosp_out_trade_no", "C1");
            Assert.False(new ResultWxCityCareNotify().ProcessNotify(cityCare, out res));
            Assert.Equal("FAIL", res.GetValue("return_code"));
            cityCare.SetValue("med_trans_id", "MED1");
            Assert.True(new ResultWxCityCareNotify().ProcessNotify(cityCare, out res));
            Assert.Equal("SUCCESS", res.GetValue("return_code"));
        }

        [Fact]
        public void WxPayData_ReadsXmlAndWritesItBackInCData()
        {
            var data = new WxPayData();
            data.FromXml("<xml><return_code><![CDATA[SUCCESS]]></return_code><total_fee>100</total_fee></xml>");
            Assert.Equal("100", data.GetValue("total_fee"));
            Assert.Null(data.GetValue("cash_order_id"));
            // Every value is written back inside CDATA, even total_fee, which was read as plain
            // text, and a key absent from the XML reads as null.
            Assert.Equal("<xml><return_code><![CDATA[SUCCESS]]></return_code><total_fee><![CDATA[100]]></total_fee></xml>", data.ToXml());
        }
    }
}
