/*
 * Handles payment notifications in the background for two kinds of WeChat payment: a plain
 * payment, and a medical-insurance payment keyed by med_trans_id. Each handler puts a guard entry
 * in the runtime cache, keyed by a prefix plus the order number, so a repeat notification that
 * arrives while the entry exists is only logged. The handler then queries the order from
 * hospital_XXXX and, if it is paid, writes the payment through hospital_XXXX. The insurance path
 * also holds a per-key lock while it checks and inserts the guard, and it removes both the guard
 * and the lock when it finishes.
 */
using System.Collections.Concurrent;
using MedicalManage.Common.Log4Net;
using MedicalManage.Common.Runtime;
using MedicalManage.Controller.Base.Controllers;
using MedicalManage.Controller.QRPay.Model;
using MedicalManage.Interface.Query.Online;
using MedicalManage.Interface.Query.Online.WeChatCityCare;
using MedicalManage.Interface.Query.Terminal.Common;
using MedicalManage.Interface.Query.Terminal.Common.QRPay;
using MedicalManage.Interface.Query.Terminal.WeChatCityCare;

namespace MedicalManage.Controller.QRPay.Controllers
{
    public class TraceCallBackBase : BaseController
    {

        /// <summary>
        /// The prefix is joined with the order number to form the guard key; the value only marks
        /// that the key is present.
        /// </summary>
        private const string wechatCacheKey = "MOBILE_PAY_WECHAT_KEY";//微信支付回调防重缓存键前缀

        private const string wechatCacheValue = "MOBILE_PAY_WECHAT_KEY_VALUE";//微信支付回调防重缓存值

        private const string wechatCityCareCacheKey = "MOBILE_PAY_WECHATCITYCARE_KEY";//微信医保回调防重缓存键前缀

        private const string wechatCityCareCacheValue = "MOBILE_PAY_WECHATCITYCARE_KEY_VALUE";//微信医保回调防重缓存值

        /// <summary>
        /// Static, so every controller instance and worker thread shares it; it holds one lock
        /// object per insurance guard key, and the finally block in ProcessTradeNotifyCityCare
        /// removes that object.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> CacheLocks =
      new ConcurrentDictionary<string, object>();//临时锁

        /// <summary>
        /// 执行支付对账操作
        /// </summary>
        protected void ProcessTradeNotify(ProcessTradeNotifyInput inParam, EnumQRPay payType)
        {
            // The guard entry is looked up and inserted by OutTradeNo; this handler never removes
            // it, so it stops a repeat for the same OutTradeNo until it expires.
            object obj = RunTimeCacheHelp.getCache(wechatCacheKey + inParam.OutTradeNo);

            // Only a call that finds no entry goes on to query the order; any later call with the
            // same OutTradeNo only logs while the entry exists.
            if (obj == null)
            {
                NeuLogger.Info("执行微信医保 开启缓存 start：" + wechatCacheKey + inParam.OutTradeNo);
                RunTimeCacheHelp.insertCache(wechatCacheKey + inParam.OutTradeNo, wechatCacheValue);

                QRPayQueryInput input = new QRPayQueryInput
                {
                    OutTradeNo = inParam.OutTradeNo,
                    PayType = payType,
                };

                //主动查询一下
                QRPayQueryOutput queryOutput = this.hospital_XXXX.QRPayQueryRequest(input);

                // When the query reports no success, nothing is written and the guard entry stays
                // in place.
                if (queryOutput.TradeSuccess)
                {
                    NeuLogger.Info(string.Format("外部订单号{0},交易成功。", inParam.OutTradeNo));

                    OnlineQrCodePayCallBackInput callBackInput = new OnlineQrCodePayCallBackInput();
                    callBackInput.OutTradeNo = inParam.OutTradeNo;
                    // The write always records Weixin as the pay type, whatever payType was passed
                    // in.
                    callBackInput.PayType = EnumQRPay.Weixin;
                    callBackInput.TradeNo = queryOutput.TradeNo;
                    // The amount comes from the order query, not from the notification.
                    callBackInput.BuyerPayment = queryOutput.PaymentAmount;
                    callBackInput.Openid = inParam.Openid;

                    //支付成功，则写入缴费
                    this.hospital_XXXX.OnlineQrCodePayCallBack(callBackInput);
                }
            }
            else
            {
                NeuLogger.Info("执行微信回调结果,未执行完成 doing:" + wechatCacheKey + inParam.OutTradeNo);
            }
        }

        /// <summary>
        /// 微信医保执行支付对账操作
        /// </summary>
        protected void ProcessTradeNotifyCityCare(ProcessTradeNotifyInput inParam, EnumQRPay payType)
        {
            // For example, med_trans_id "A1" gives the key "MOBILE_PAY_WECHATCITYCARE_KEY" + "A1";
            // the guard entry and the lock share this key.
            var cacheKey = wechatCityCareCacheKey + inParam.med_trans_id;

            // 获取锁（如果没有就用字典补充）
            var lockObj = CacheLocks.GetOrAdd(cacheKey, _ => new object());

            // 这是个轻量的锁（线程锁）
            lock (lockObj)
            {
                // Checking and inserting inside the lock means that, of two threads in this
                // process with the same key, only one inserts the guard and goes on.
                var cacheValue = RunTimeCacheHelp.getCache(cacheKey);

                if (cacheValue != null)
                {
                    NeuLogger.Info("执行微信医保,未执行完成 doing:" + cacheKey);
                    return;
                }

                RunTimeCacheHelp.insertCache(cacheKey, wechatCityCareCacheValue);
            }

            try
            {
                // 这里才是真正的执行
                var input = new WeChatCityCareQueryOrderInput
                {
                    med_trans_id = inParam.med_trans_id,
                    hosp_out_trade_no = inParam.hosp_out_trade_no
                };

                var queryOutput = hospital_XXXX.WeChatCityCareQueryOrder(input);

                // Only an order query with Result "0" leads on to the stored-record check and the
                // payment write; any other result just releases the guard.
                if (queryOutput.Result == "0")
                {
                    var bizQueryInput = new QueryOnlineBizInfoCityCareInput
                    {
                        BizNo = inParam.OutTradeNo,
                        MBizNo = inParam.TradeNo
                    };
                    var bizQueryOutput = hospital_XXXX.QueryOnlineBizInfoCityCare(bizQueryInput);
                    // Result "0" means a record already exists for this OutTradeNo and TradeNo, so
                    // the payment is not written a second time.
                    if (bizQueryOutput.Result == "0")
                    {
                        RunTimeCacheHelp.removeCache(cacheKey);
                        NeuLogger.Info("微信医保支付业务已执行过，释放缓存 end:" + cacheKey);
                        return;
                    }
                    var bizSaveInput = new SaveBizInfoCityCareInput
                    {
                        BizNo = inParam.OutTradeNo,
                        MBizNo = inParam.TradeNo,
                        Status = -1
                    };
                    NeuLogger.Info($"外部订单号{inParam.OutTradeNo},交易成功。");

                    var callBackInput = new WeChatCityCarePayCallBackInput();
                    // As in the plain path, the amount comes from the query (total_fee), not from
                    // the notification.
                    callBackInput.BuyerPayment = queryOutput.total_fee;
                    callBackInput.Openid = inParam.Openid;
                    callBackInput.PayType = payType;
                    callBackInput.OutTradeNo = inParam.OutTradeNo;
                    callBackInput.TradeNo = inParam.TradeNo;
                    callBackInput.med_trans_id = inParam.med_trans_id;
                    callBackInput.cash_order_id = inParam.cash_order_id;
                    callBackInput.hosp_out_trade_no = inParam.hosp_out_trade_no;
                    callBackInput.response_content = inParam.response_content;

                    hospital_XXXX.WeChatCityCarePayCallBack(callBackInput);
                    // The record is saved only once the payment is written, so a later callback
                    // sees it at the check above even after the guard entry is gone, and a failed
                    // write leaves no record to stop a later callback from writing it.
                    hospital_XXXX.SaveOnlineBizInfoCityCare(bizSaveInput);

                    RunTimeCacheHelp.removeCache(cacheKey);
                    NeuLogger.Info("微信医保支付已执行完成，释放缓存 end:" + cacheKey);
                }
                else
                {
                    RunTimeCacheHelp.removeCache(cacheKey);
                    NeuLogger.Info("微信医保支付未成功，释放缓存 end:" + cacheKey);
                }

            }
            finally
            {
                // 回调结束后清理缓存
                RunTimeCacheHelp.removeCache(cacheKey);
                // Removing the lock object means the next notification for this key gets a fresh
                // one from GetOrAdd.
                CacheLocks.TryRemove(cacheKey, out _);

                NeuLogger.Info("释放缓存 end:" + cacheKey);
            }

        }

        /// <summary>
        /// 写入支付回调日志
        /// </summary>
        protected void SaveNotifyRecord(string outTradeNo, string tradeNo, EnumQRPay payType)
        {
            // Called by both callback actions before the background thread starts, so a
            // notification is logged whether or not the payment is later written.
            SaveNotifyLogInput input = new SaveNotifyLogInput()
            {
                sn = "0",
                OutTradeNo = outTradeNo,
                TradeNo = tradeNo,
                PayType = payType,
                Hospital = string.Empty
            };

            this.hospital_XXXX.SaveNotifyLog(input);
        }
    }
}
