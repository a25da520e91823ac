/*
 * Answers a WeChat medical-insurance notification, which is keyed by med_trans_id rather than a
 * unified order number. It replies SUCCESS/OK and returns true only when med_trans_id is present
 * and non-empty. Otherwise it replies FAIL with a message and returns false, using the
 * return_code/return_msg keys.
 */
using MedicalManage.Common.Log4Net;
using MedicalManage.Common.Encryption;
using MedicalManage.Interface.Query.Terminal.WeChatCityCare;

namespace MedicalManage.Controller.QRPay.Model
{
    public class ResultWxCityCareNotify : Notify
    {
        /// <summary>
        ///处理通知 医保的接口没有统一订单号
        /// </summary>
        /// <param name="notifyData"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public override bool ProcessNotify(WxPayData notifyData, out WxPayData res)
        {
            bool result = false;
            //看微信是否返回了订单号
            if (!notifyData.IsSet("med_trans_id"))
            {
                //若med_trans_id不存在，则立即返回结果给微信支付后台
                res = new WxPayData();
                res.SetValue("return_code", "FAIL");
                // The missing-key case and the empty-value case use different messages (not
                // present versus not found), so the two can be told apart in the reply.
                res.SetValue("return_msg", "支付结果中微信生成的医保订单号不存在");
            }
            else
            {
                string med_trans_id = string.Empty;
                //从微信状态来判断是否支付
                if (notifyData != null)
                {
                    // The value is converted to text and checked for emptiness; an empty
                    // med_trans_id gets FAIL even though the key exists.
                    med_trans_id = notifyData.GetValue("med_trans_id").ToString();
                    if (!string.IsNullOrEmpty(med_trans_id))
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
                        res.SetValue("return_msg", "支付结果中微信医保订单号未查到");
                    }
                }
                else
                {
                    res = new WxPayData();
                    res.SetValue("return_code", "FAIL");
                    res.SetValue("return_msg", "支付结果中微信医保订单号未查到");
                }
            }

            return result;
        }
    }
}
