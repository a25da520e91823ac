/*
 * Answers incoming payment notifications by checking that an order identifier is present and
 * non-empty, and builds the reply. ProcessNotifyWx looks for transaction_id and replies with
 * return_code and return_msg. ProcessNotify looks for orderId and replies with respCode and
 * respMsg. Both return true only when the identifier has a non-empty value, and both assign a new
 * reply to res on every path, as the out parameter requires.
 */
using MedicalManage.Common.Log4Net;
using MedicalManage.Common.Encryption;

namespace MedicalManage.Controller.QRPay.Model
{
    public class ResultNotify : Notify
    {

        public override bool ProcessNotifyWx(WxPayData notifyData, out WxPayData res)
        {
            // Starts false and is set true only on the success branch, so every failure path
            // returns false.
            bool result = false;
            //看微信是否返回了订单号
            if (!notifyData.IsSet("transaction_id"))
            {
                //若transaction_id不存在，则立即返回结果给微信支付后台
                res = new WxPayData();
                res.SetValue("return_code", "FAIL");
                res.SetValue("return_msg", "支付结果中微信订单号不存在");
            }
            else
            {
                string transactionId = string.Empty;
                //从微信状态来判断是否支付
                if (notifyData != null)
                {
                    // The value is turned into text before the emptiness check. For transaction_id
                    // "T1" the reply is SUCCESS/OK and the method returns true; an empty value
                    // gives FAIL and false.
                    transactionId = notifyData.GetValue("transaction_id").ToString();
                    if (!string.IsNullOrEmpty(transactionId))
                    {
                        //微信支付状态返回成功，进行我们的业务处理
                        res = new WxPayData();
                        res.SetValue("return_code", "SUCCESS");
                        res.SetValue("return_msg", "OK");
                        result = true;

                    }
                    else
                    {
                        res = new WxPayData();
                        res.SetValue("return_code", "FAIL");
                        res.SetValue("return_msg", "支付结果中微信订单号未查到");
                    }
                }
                else
                {
                    res = new WxPayData();
                    res.SetValue("return_code", "FAIL");
                    res.SetValue("return_msg", "支付结果中微信订单号未查到");
                }
            }
            return result;
        }

        /// <summary>
        ///处理通知
        /// </summary>
        /// <param name="notifyData"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public override bool ProcessNotify(WxPayData notifyData, out WxPayData res)
        {
            bool result = false;
            //看是否返回了订单号
            if (!notifyData.IsSet("orderId"))
            {
                //若orderId不存在，则立即返回结果
                res = new WxPayData();
                // This method uses respCode/respMsg keys instead of return_code/return_msg, so its
                // reply format differs from ProcessNotifyWx even though the messages match.
                res.SetValue("respCode", "FAIL");
                res.SetValue("respMsg", "支付结果中微信订单号不存在");
            }
            else
            {
                string transactionId = string.Empty;
                if (notifyData != null)
                {
                    // Same test as the WeChat variant but on orderId: a present, non-empty orderId
                    // is the only way to reach SUCCESS.
                    transactionId = notifyData.GetValue("orderId").ToString();
                    if (!string.IsNullOrEmpty(transactionId))
                    {
                        res = new WxPayData();
                        res.SetValue("respCode", "SUCCESS");
                        res.SetValue("respMsg", "OK");
                        result = true;
                    }
                    else
                    {
                        res = new WxPayData();
                        res.SetValue("respCode", "FAIL");
                        res.SetValue("respMsg", "支付结果中微信订单号未查到");
                    }
                }
                else
                {
                    res = new WxPayData();
                    res.SetValue("respCode", "FAIL");
                    res.SetValue("respMsg", "支付结果中微信订单号未查到");
                }
            }
            return result;
        }
    }
}
