/*
 * Provides the HTTP POST endpoints that the payment services call with payment results. Each
 * WeChat action reads the request body through a notify helper and lets the helper decide success
 * and build the reply. On success it logs the notification and starts a thread that runs the
 * matching handler from TraceCallBackBase. It then sends the helper's XML reply with status 200. A
 * third action only starts a hospital-side task.
 */
using MedicalManage.Common.Log4Net;
using MedicalManage.Controller.QRPay.Model;
using MedicalManage.Interface.Query.Terminal.Common;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Http;

namespace MedicalManage.Controller.QRPay.Controllers
{
    /// <summary>
    /// 支付回调
    /// </summary>
    public class TradeCallBackController : TraceCallBackBase
    {
        /// <summary>
        /// 微信支付结果回调
        /// </summary>
        [ActionName("wechat_call_back")]
        [HttpPost]
        public HttpResponseMessage WeChatTradeCallBack()
        {
            // HttpContext.Current is read here on the request thread; the worker thread only gets
            // plain strings captured from it.
            HttpContext context = HttpContext.Current;
            ResultNotify resultNotify = new ResultNotify();
            string reqBody = string.Empty;
            //回调验证签名参数类型 WxPayData
            WxPayData productData = resultNotify.GetNotifyData(context, out reqBody);
            NeuLogger.Info("收到微信支付回调:" + reqBody);

            WxPayData notifyResult = null;

            //notifyResult 是支付后返回的结果 
            var notifySuccess = resultNotify.ProcessNotifyWx(productData, out notifyResult);

            if (notifySuccess)
            {
                // These fields are read only after the helper reports success, and only their
                // string values reach the worker thread.
                string outTradeNo = productData.GetValue("out_trade_no").ToString();
                string tradeNo = productData.GetValue("transaction_id").ToString();
                string openid = productData.GetValue("openid").ToString();

                this.SaveNotifyRecord(outTradeNo, tradeNo, EnumQRPay.Weixin);

                // Order confirmation and the payment write run on a separate thread so the reply
                // returns to the payment service at once; errors on that thread are logged, not
                // reported back to it.
                new Thread(() =>
                {
                    try
                    {
                        ProcessTradeNotifyInput mInput = new ProcessTradeNotifyInput
                        {
                            OutTradeNo = outTradeNo,
                            TradeNo = tradeNo,
                            Openid = openid
                        };

                        this.ProcessTradeNotify(mInput, EnumQRPay.Weixin);
                    }
                    catch (Exception ex)
                    {
                        NeuLogger.Info("微信支付回调处理异常:" + outTradeNo + "," + ex);
                    }

                }).Start();
            }

            // The reply is built from notifyResult whether or not processing succeeded, and the
            // status is always 200.
            NeuLogger.Info("通知微信接收结果:" + notifyResult.ToXml());
            HttpResponseMessage result = new HttpResponseMessage
            {
                Content = new StringContent(notifyResult.ToXml()),
                StatusCode = HttpStatusCode.OK
            };

            return result;
        }

        /// <summary>
        /// 微信医保支付结果回调
        /// </summary>
        [ActionName("wechat_citycare_call_back")]
        [HttpPost]
        public HttpResponseMessage WeChatCityCareTradeCallBack()
        {
            HttpContext context = HttpContext.Current;
            ResultWxCityCareNotify resultNotify = new ResultWxCityCareNotify();
            string reqBody = string.Empty;

            WxPayData productData = resultNotify.GetNotifyData(context, out reqBody);

            NeuLogger.Info("收到微信医保回调:" + reqBody);

            WxPayData notifyResult = null;

            //notifyResult 是支付后返回的结果 
            var notifySuccess = resultNotify.ProcessNotify(productData, out notifyResult);

            if (notifySuccess)
            {
                // outTradeNo and hosp_out_trade_no hold the same field, as do med_trans_id and
                // tradeNo, so the order number and trade number sent on are the insurance values.
                string outTradeNo = productData.GetValue("hosp_out_trade_no").ToString();
                string hosp_out_trade_no = productData.GetValue("hosp_out_trade_no").ToString();
                string med_trans_id = productData.GetValue("med_trans_id").ToString();
                string tradeNo = productData.GetValue("med_trans_id").ToString();
                // cash_order_id is the only field that may be absent; it becomes an empty string,
                // while the other fields have ToString called on them directly.
                string cash_order_id = productData.GetValue("cash_order_id") == null ? string.Empty : productData.GetValue("cash_order_id").ToString();
                string response_content = productData.GetValue("response_content").ToString();
                string openid = productData.GetValue("openid").ToString();

                // The notification log records Weixin as the pay type for insurance callbacks too.
                this.SaveNotifyRecord(outTradeNo, tradeNo, EnumQRPay.Weixin);

                // As in the plain callback, the reply does not wait for this thread; its per-key
                // lock and cache guard handle a repeat notification that overlaps it.
                new Thread(() =>
                {
                    try
                    {
                        ProcessTradeNotifyInput mInput = new ProcessTradeNotifyInput
                        {
                            OutTradeNo = outTradeNo,
                            hosp_out_trade_no = hosp_out_trade_no,
                            TradeNo = tradeNo,
                            med_trans_id = med_trans_id,
                            cash_order_id = cash_order_id,
                            response_content = response_content,
                            Openid = openid
                        };

                        this.ProcessTradeNotifyCityCare(mInput, EnumQRPay.Weixin);
                    }
                    catch (Exception ex)
                    {
                        NeuLogger.Info("微信医保回调处理异常:" + outTradeNo + "," + ex);
                    }

                }).Start();
            }

            NeuLogger.Info("通知医保接收结果:" + notifyResult.ToXml());

            HttpResponseMessage result = new HttpResponseMessage
            {
                Content = new StringContent(notifyResult.ToXml()),
                StatusCode = HttpStatusCode.OK
            };

            return result;
        }

        /// <summary>
        /// 建行支付，后台主动触发
        /// </summary>
        [ActionName("ccb-pay-callback")]
        [HttpPost]
        public void WeChatCCBCallBack()
        {
            // Reads no request body and returns no content; it only starts the hospital-side
            // order-payment task.
            this.hospital_XXXX.TaskOnlineCCBOrderPay();
        }
    }
}
