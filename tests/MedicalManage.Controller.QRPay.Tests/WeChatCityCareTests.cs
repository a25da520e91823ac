/*
 * Tests the city-care insurance order routes: a pay authorisation number is fetched for an openid,
 * an order is created with it through the encrypted online format, and the order is then queried
 * and refunded by its hospital order number. Every order has total_fee 10000 and cash_fee 3000, so
 * refund amounts are checked against those figures. A Result of "0" marks success, and any other
 * value marks a rejected call.
 */
using MedicalManage.Interface.Query.Terminal.Common;
using MedicalManage.Interface.Query.Terminal.WeChatCityCare;
using Xunit;

namespace MedicalManage.Controller.QRPay.Tests
{
    public class WeChatCityCareTests
    {
        private static string PayAuthNo(string openid)
        {
            return Site.Post<GetWeChatCityCareParamOutput>("QRPay/get-wechat-citycare-payauthno", new WeChatCityCareAuthInput { openid = openid }).pay_auth_no;
        }

        private static WeChatCityCareOrderOutput Create(string no, string openid, string payAuthNo)
        {
            // cash_fee 3000 is the self-paid part of the 10000 total, and the refund tests expect
            // these exact amounts back.
            var input = new WeChatCityCareOrderInput { hosp_out_trade_no = no, openid = openid, pay_auth_no = payAuthNo, total_fee = 10000, cash_fee = 3000 };
            // Creation goes through PostOnline, so the reply is also decrypted and its signature
            // checked.
            return Site.PostOnline<WeChatCityCareOrderOutput>("QRPay/wechat-citycare-order-create-request", input);
        }

        /// <summary>
        /// 以有效授权创建的医保订单，返回医院订单号
        /// </summary>
        internal static WeChatCityCareOrderOutput NewPaidOrder()
        {
            // A fresh openid and order number keep each test's order separate from the others on
            // the shared server.
            string openid = Site.NewNo("o");
            // The authorisation number is fetched for the same openid, which order creation
            // requires.
            var order = Create(Site.NewNo("C"), openid, PayAuthNo(openid));
            Assert.Equal("0", order.Result);
            return order;
        }

        private static WeChatCityCareQueryOrderOutput Query(string no, string route = "wechat-citycare-order-query-request")
        {
            // Callers can pass the second query route; both routes share the same input and output
            // types.
            return Site.Post<WeChatCityCareQueryOrderOutput>("QRPay/" + route, new WeChatCityCareQueryOrderInput { hosp_out_trade_no = no });
        }

        [Fact]
        public void GetPayAuthNo_IssuesANewNumberForTheUser()
        {
            var auth = Site.Post<GetWeChatCityCareParamOutput>("QRPay/get-wechat-citycare-payauthno", new WeChatCityCareAuthInput { openid = "o-user" });
            Assert.Equal("0", auth.Result);
            Assert.Equal("o-user", auth.openid);
            // Two requests for the same openid must return different numbers.
            Assert.NotEqual(auth.pay_auth_no, PayAuthNo("o-user"));
        }

        [Fact]
        public void OrderCreate_NeedsAValidAuthorisationOfTheSameUser()
        {
            var order = NewPaidOrder();
            Assert.False(string.IsNullOrEmpty(order.med_trans_id));

            string otherUsersAuth = PayAuthNo("o-other");
            // An authorisation issued to another openid is rejected, as is one that was never
            // issued.
            Assert.NotEqual("0", Create(Site.NewNo("C"), "o-me", otherUsersAuth).Result);
            Assert.NotEqual("0", Create(Site.NewNo("C"), "o-me", "AUTH-unknown").Result);
        }

        [Fact]
        public void QueryOrder_ShowsAPaidOrderOnBothRoutes()
        {
            var order = NewPaidOrder();
            foreach (string route in new[] { "wechat-citycare-order-query-request", "wechat-citycare-query-order-status" })
            {
                var query = Query(order.hosp_out_trade_no, route);
                Assert.Equal("0", query.Result);
                Assert.Equal(10000, query.total_fee);
                Assert.Equal(order.med_trans_id, query.med_trans_id);
            }
            // An order number that was never created is not found.
            Assert.NotEqual("0", Query(Site.NewNo("C")).Result);
        }

        [Fact]
        public void RefundZifei_RefundsTheSelfPaidPart()
        {
            string no = NewPaidOrder().hosp_out_trade_no;
            var refund = Site.Post<WeChatCityCareRefundOrderOutput>("QRPay/wechat-citycare-order-refund-zifei", new WeChatCityCareRefundOrderInput { hosp_out_trade_no = no });
            Assert.Equal("0", refund.Result);
            // 3000 equals cash_fee, so only the self-paid part is returned.
            Assert.Equal(3000, refund.refund_fee);
            var query = Query(no);
            Assert.Equal("CASH_REFUNDED", query.med_trade_state);
            // After a cash refund the query still reports CASH_REFUNDED, though its Result is no
            // longer "0".
            Assert.NotEqual("0", query.Result);
        }

        [Fact]
        public void RefundYBandZifei_RefundsBothParts()
        {
            string no = NewPaidOrder().hosp_out_trade_no;
            var input = new WeChatCityCareRefundOrderYBandZifeiInput { hosp_out_trade_no = no };
            Assert.Equal("0", Site.Post<ResultBase>("QRPay/wechat-citycare-order-refund-ybandzifei", input).Result);
            // 10000 equals total_fee, so both parts are refunded together.
            Assert.Equal(10000, Query(no).refund_fee);
            Assert.Equal("REFUNDED", Query(no).med_trade_state);
            // A second full refund of the same order is rejected.
            Assert.NotEqual("0", Site.Post<ResultBase>("QRPay/wechat-citycare-order-refund-ybandzifei", input).Result);
        }

        [Fact]
        public void RefundForHis_RefundsTheRestAfterTheSelfPaidPart()
        {
            string no = NewPaidOrder().hosp_out_trade_no;
            Site.Post<WeChatCityCareRefundOrderOutput>("QRPay/wechat-citycare-order-refund-zifei", new WeChatCityCareRefundOrderInput { hosp_out_trade_no = no });
            var refund = Site.Post<ResultBase>("QRPay/online-citycare-refund-for-his", new WeChatCityCareRefundOrderYBandZifeiInput { hosp_out_trade_no = no });
            Assert.Equal("0", refund.Result);
            Assert.Equal("REFUNDED", Query(no).med_trade_state);
            // The 3000 from the first refund plus the remaining 7000 gives the 10000 total.
            Assert.Equal(10000, Query(no).refund_fee);
        }

        [Fact]
        public void Refund2208_ReversesTheSettlementThenRefunds()
        {
            string no = NewPaidOrder().hosp_out_trade_no;
            var input = new WeChatCityCareRefundOrderInput { hosp_out_trade_no = no };
            Assert.Equal("0", Site.Post<ResultBase>("QRPay/wechat-citycare-order-refund-chongzheng2208", input).Result);
            Assert.Equal("REVERSED", Query(no).med_trade_state);
            // Once reversed, the same order cannot be reversed again.
            Assert.NotEqual("0", Site.Post<ResultBase>("QRPay/wechat-citycare-order-refund-chongzheng2208", input).Result);
        }
    }
}
