/*
 * Exposes the POST actions for barcode and QR payments and for the WeChat medical-insurance (city
 * care) flow: ordering, cancelling, querying, refunds, refund queries, and bill download and
 * saving. Most actions check the bound model and pass the input unchanged to the same-named
 * hospital_XXXX method. The online pre-create and city-care order-create actions instead take an
 * OnlineSigntrueParam envelope. They SM4-decrypt encryptData in ECB mode, parse the JSON, and
 * recompute a signature from it and the envelope timestamp. They call hospital_XXXX only if that
 * signature equals sign, and wrap every reply, success or failure, back into an
 * OnlineSigntrueParam.
 */
using MedicalManage.Common.Exceptions;
using MedicalManage.Common.Log4Net;
using MedicalManage.Common.Serialize;
using MedicalManage.Controller.Base.Controllers;
using MedicalManage.Controller.Base.Validation;
using MedicalManage.Interface.Query.Online;
using MedicalManage.Interface.Query.Terminal.Common;
using System;
using System.Text;
using System.Web.Http;
using MedicalManage.Common.Encryption;
using MedicalManage.Interface.Query.Terminal.WeChatCityCare;
using PayLib.Entity.WeChatCityCare.Entity;

namespace MedicalManage.Controller.QRPay.Controllers
{
    public class QRPayController : BaseController
    {
        /// <summary>
        /// 扫条码下单接口
        /// </summary>
        /// <param name="input">扫条码下单参数</param>
        /// <returns>返回扫条码下单参数</returns>
        [HttpPost]
        [ActionName("qr-barcode-pay-request")]
        public QRBarPayOutput QRBarCodePayRequest(QRBarPayInput input)
        {
            // Same validate-then-forward shape as the other plain actions: an invalid body yields
            // this output with only Message set.
            QRBarPayOutput output = new QRBarPayOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // The barcode pay request is forwarded whole; this controller reads none of its
            // fields.
            output = hospital_XXXX.QRBarCodePayRequest(input);
            return output;
        }

        /// <summary>
        /// 聚合支付下单接口
        /// </summary>
        /// <param name="input">聚合支付下单参数</param>
        /// <returns>返回聚合支付下单结果</returns>
        [HttpPost]
        [ActionName("qrpay-precreat-request")]
        public QRPayPreCreatOutput QRPayPreCreatRequest(QRPayPreCreatInput input)
        {
            QRPayPreCreatOutput output = new QRPayPreCreatOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // The pre-create result is returned as produced; the online variant below reaches the
            // business layer only after decryption and a signature check.
            output = hospital_XXXX.QRPayPreCreatRequest(input);
            return output;
        }

        /// <summary>
        /// 线上聚合支付下单接口
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("online-qrpay-precreat-request")]
        public OnlineSigntrueParam OnlineQRPayPreCreatRequest(OnlineSigntrueParam input)
        {
            // Typed as QRPayPreCreatOutput only so it can carry Message on the failure paths; it
            // is always returned through the ResultBase form of GetOnlineSigntrueParamOutput,
            // never directly.
            QRPayPreCreatOutput output = new QRPayPreCreatOutput();
            string securityStr = string.Empty;
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                // Even a validation failure is wrapped in an OnlineSigntrueParam, so callers of
                // this action always get the envelope type back.
                return GetOnlineSigntrueParamOutput<ResultBase>(output);
            }
            // The payload travels encrypted: encryptData is SM4-decrypted in ECB mode into a JSON
            // string before anything else is read. Decryption comes before the signature check, so
            // the signature is computed over the plaintext fields, not the ciphertext.
            string decryptData = new SM4Util().Decrypt_ECB(input.encryptData);
            // Parsing into the Temp type yields the object the signature is computed from.
            QRPayPreCreatInputTemp inputTemp = NewtonJsonHelper.Convert<QRPayPreCreatInputTemp>(decryptData, null);
            // The expected signature is computed by SignatureHelper from the parsed data together
            // with the envelope's timestamp.
            securityStr = SignatureHelper.GetSignatureInfo(inputTemp, input.timestamp);
            // string.Equals is an exact, case-sensitive ordinal comparison. A sign that differs
            // only in letter case fails, and a null sign simply returns false.
            if (securityStr.Equals(input.sign))
            {
                // The same decrypted JSON is parsed a second time, into QRPayPreCreatInput, the
                // type OnlineQRPayPreCreat takes; the signature was computed from the Temp parse.
                QRPayPreCreatInput qrpayInput = NewtonJsonHelper.Convert<QRPayPreCreatInput>(decryptData, null);
                return GetOnlineSigntrueParamOutput(hospital_XXXX.OnlineQRPayPreCreat(qrpayInput));
            }
            else
            {
                // On a mismatch no order is created, and the fixed message meaning that signature
                // verification did not succeed is returned inside the envelope.
                output.Message = "验签未成功！";
            }
            return GetOnlineSigntrueParamOutput<ResultBase>(output);
        }

        /// <summary>
        /// 撤销接口
        /// </summary>
        /// <param name="input">撤销参数</param>
        /// <returns>返回撤销结果</returns>
        [HttpPost]
        [ActionName("qrpay-cancel-request")]
        public QRPayCancelOutput QRPayCancelRequest(QRPayCancelInput input)
        {
            QRPayCancelOutput output = new QRPayCancelOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // Cancel, query, refund and refund-query all forward their input unchanged; their
            // outcome comes entirely from hospital_XXXX.
            output = hospital_XXXX.QRPayCancelRequest(input);
            return output;
        }

        /// <summary>
        /// 查询订单接口
        /// </summary>
        /// <param name="input">查询订单参数</param>
        /// <returns>返回查询结果</returns>
        [HttpPost]
        [ActionName("qrpay-query-request")]
        public QRPayQueryOutput QRPayQueryRequest(QRPayQueryInput input)
        {
            QRPayQueryOutput output = new QRPayQueryOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            output = hospital_XXXX.QRPayQueryRequest(input);
            return output;
        }

        /// <summary>
        /// 退款接口
        /// </summary>
        /// <param name="input">退款参数</param>
        /// <returns>返回退款结果</returns>
        [HttpPost]
        [ActionName("qrpay-refund-request")]
        public QRPayRefundOutput QRPayRefund(QRPayRefundInput input)
        {
            QRPayRefundOutput output = new QRPayRefundOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            output = hospital_XXXX.QRPayRefund(input);
            return output;
        }

        /// <summary>
        /// 下载对账单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("qrpay-download-bill")]
        public string GetQRPayBill(QRPayDownloadBillInput input)
        {
            // This action returns a raw string rather than an output object, so there is no
            // Message field to carry validation errors.
            string output =string.Empty;
            if (!ModelState.IsValid)
            {
                // An invalid body yields an empty string, with no error text, and hospital_XXXX is
                // not called.
                return output;
            }
            // Downloading and saving bills are separate actions; this one returns GetQRPayBill's
            // string unchanged and saves nothing.
            output = hospital_XXXX.GetQRPayBill(input);
            return output;
        }

        /// <summary>
        /// 保存对账单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("save-qrpay-bill")]
        public QRPaySaveBillOutput SaveQRPayBill(QRPaySaveBillInput input)
        {
            QRPaySaveBillOutput output = new QRPaySaveBillOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // Saving takes its own QRPaySaveBillInput type, so it does not reuse the download
            // request body.
            output = hospital_XXXX.SaveQRPayBill(input);
            return output;
        }

        /// <summary>
        /// 退款查询接口
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("qrpay-refund-query-request")]
        public  QRPayRefundQueryOutput QRPayRefundQueryRequest(QRPayRefundQueryInput input)
        {
            QRPayRefundQueryOutput output = new QRPayRefundQueryOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            output = hospital_XXXX.QRPayRefundQueryRequest(input);
            return output;
        }

        /// <summary>
        /// 获取
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("get-wechat-citycare-payauthno")]
        public  GetWeChatCityCareParamOutput GetWeChatCityCarePayAuthNo(WeChatCityCareAuthInput input)
        {
            GetWeChatCityCareParamOutput output = new GetWeChatCityCareParamOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // Forwards the city-care auth input to GetWeChatCityCarePayAuthNo and returns its
            // output unchanged.
            output = hospital_XXXX.GetWeChatCityCarePayAuthNo(input);
            return output;
        }

        /// <summary>
        /// 微信医保下单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("wechat-citycare-order-create-request")]
        public OnlineSigntrueParam WeChatCityCareOrderCreate(OnlineSigntrueParam input)
        {
            // Typed as WeChatCityCareOrderOutput only to carry Message on failure. Like the online
            // pre-create action, it is returned through the ResultBase form of
            // GetOnlineSigntrueParamOutput.
            WeChatCityCareOrderOutput output = new WeChatCityCareOrderOutput();
            string securityStr = string.Empty;
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return GetOnlineSigntrueParamOutput<ResultBase>(output);
            }
            // Records the envelope as received, before decryption.
            NeuLogger.Info("WeChatCityCareOrderCreate input:" + SerializeHelper.Serialize(input));
            string decryptData = new SM4Util().Decrypt_ECB(input.encryptData);
            // Unlike the pre-create action, the decrypted JSON is parsed once: the same
            // WeChatCityCareOrderInput object is both signed and passed to
            // WeChatCityCareOrderCreate.
            WeChatCityCareOrderInput inputTemp = NewtonJsonHelper.Convert<WeChatCityCareOrderInput>(decryptData, null);
            securityStr = SignatureHelper.GetSignatureInfo(inputTemp, input.timestamp);
            // Same exact, case-sensitive comparison as in the pre-create action; the order is
            // created only on a match.
            if (securityStr.Equals(input.sign))
            {
                return GetOnlineSigntrueParamOutput(hospital_XXXX.WeChatCityCareOrderCreate(inputTemp));
            }
            else
            {
                // On a mismatch no order is created, and the fixed verification-failed message is
                // returned inside the envelope.
                output.Message = "验签未成功！";
            }
            return GetOnlineSigntrueParamOutput<ResultBase>(output);
        }

        /// <summary>
        /// 微信医保订单查询
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("wechat-citycare-order-query-request")]
        public WeChatCityCareQueryOrderOutput WeChatCityCareQueryOrder(WeChatCityCareQueryOrderInput input)
        {
            WeChatCityCareQueryOrderOutput output = new WeChatCityCareQueryOrderOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // WeChatCityCareQueryOrder is also what the query-order-status action at the end
            // calls, so both routes return the same result for the same input.
            output = hospital_XXXX.WeChatCityCareQueryOrder(input);
            return output;
        }

        /// <summary>
        /// 微信医保订单退款--增加自费
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("wechat-citycare-order-refund-zifei")]
        public WeChatCityCareRefundOrderOutput WeChatCityCareRefundOrder(WeChatCityCareRefundOrderInput input)
        {
            WeChatCityCareRefundOrderOutput output = new WeChatCityCareRefundOrderOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // This refund route takes WeChatCityCareRefundOrderInput and reaches
            // WeChatCityCareRefundOrder. The two routes after it take a different input type and
            // return only a ResultBase.
            output = hospital_XXXX.WeChatCityCareRefundOrder(input);
            return output;
        }

        /// <summary>
        /// 微信医保订单退款--增加自费和医保
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("wechat-citycare-order-refund-ybandzifei")]
        public ResultBase WeChatCityCareRefundOrderYBandZifei(WeChatCityCareRefundOrderYBandZifeiInput input)
        {
            ResultBase output = new ResultBase();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // Shares its input type with online-citycare-refund-for-his below, but calls a
            // different hospital_XXXX method and passes no extra argument.
            output = hospital_XXXX.WeChatCityCareRefundOrderYBandZifei(input);
            return output;
        }

        /// <summary>
        /// 微信医保订单退款--增加自费和医保 供临时方案使用
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("online-citycare-refund-for-his")]
        public ResultBase OnlineCityCareRefundForHis(WeChatCityCareRefundOrderYBandZifeiInput input)
        {
            ResultBase output = new ResultBase();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // Reuses the combined-refund input but calls the ForHis variant with a second argument
            // of true; this route and the previous one differ only in that call.
            output = hospital_XXXX.WeChatCityCareRefundOrderYBandZifeiForHis(input,true);
            return output;
        }

        /// <summary>
        /// 微信医保订单退款--重置后退款2208
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("wechat-citycare-order-refund-chongzheng2208")]
        public ResultBase WeChatCityCareRefundOrderChongZheng2208(WeChatCityCareRefundOrderInput input)
        {
            ResultBase output = new ResultBase();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // Only hosp_out_trade_no is read from the input; every other field of
            // WeChatCityCareRefundOrderInput is ignored by this route.
            output = hospital_XXXX.WeChatCityCareRefund2208(input.hosp_out_trade_no);
            return output;
        }

        /// <summary>
        /// 查询订单退款状态
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("wechat-citycare-query-order-status")]
        public WeChatCityCareQueryOrderOutput WeChatCityCareQueryOrderStatus(WeChatCityCareQueryOrderInput input)
        {
            WeChatCityCareQueryOrderOutput output = new WeChatCityCareQueryOrderOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // Calls the same WeChatCityCareQueryOrder as the wechat-citycare-order-query-request
            // action, with the same input type, so the two routes give identical results.
            output = hospital_XXXX.WeChatCityCareQueryOrder(input);

            return output;
        }

    }
}
