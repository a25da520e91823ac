/*
 * Exposes five POST actions for the Alipay face-payment flow: fetching pre-start parameters,
 * starting, cancelling and querying an AuthCode, and identity verification. Each action has the
 * same two-step shape. If Web API model binding marked the input invalid, it returns a fresh
 * output whose Message holds the validation errors. Otherwise it hands the input unchanged to the
 * matching method on the inherited hospital_XXXX member and returns that result as is. No state is
 * kept between calls, and the controller itself imposes no order between start, query and cancel.
 */
using MedicalManage.Common.Exceptions;
using MedicalManage.Common.Helper;
using MedicalManage.Controller.Base.Controllers;
using MedicalManage.Controller.Base.Validation;
using MedicalManage.Interface.Query.Terminal.Common;
using System.Web.Http;

namespace MedicalManage.Controller.QRPay.Controllers
{
    public class AliFacePayController : BaseController
    {
        /// <summary>
        /// 获取支付宝刷脸支付初始化参数
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("alifacepay-get-pre-start-info")]
        public QRFacePayPreStartOutput QrFacePayGetPreStartInfo(QRFacePayPreStartInput input)
        {
            // This empty output exists only to carry the validation message; on the valid path it
            // is discarded and replaced by the service's own object.
            QRFacePayPreStartOutput output = new QRFacePayPreStartOutput();
            // ModelState is filled by binding before the action runs, so a failed check
            // short-circuits here and hospital_XXXX is never called with invalid input.
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // Whatever hospital_XXXX returns, including null, goes straight back to the caller;
            // the controller adds no message or check of its own.
            output = hospital_XXXX.QrFacePayGetPreStartInfo(input);
            return output;
        }
        /// <summary>
        /// 启动AuthCode认证接口服务
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("alifacepay-start-Auth-code")]
        public QRFacePayStartOutput QrFacePayStartAuthCode(QRFacePayStartInput input)
        {
            QRFacePayStartOutput output = new QRFacePayStartOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            output = hospital_XXXX.QrFacePayStartAuthCode(input);
            return output;
        }

        /// <summary>
        /// 撤销AuthCode认证接口服务
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("alifacepay-cancel-Auth-code")]
        public QRFacePayCancelOutput QrFacePayCancelAuthCode(QRFacePayCancelInput input)
        {
            QRFacePayCancelOutput output = new QRFacePayCancelOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            output = hospital_XXXX.QrFacePayCancelAuthCode(input);
            return output;
        }

        /// <summary>
        /// 查询AuthCode认证接口服务
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("alifacepay-query-Auth-code")]
        public QRFacePayAuthCodeOutput QrFacePayQueryAuthCode(QRFacePayAuthCodeInput input)
        {
            QRFacePayAuthCodeOutput output = new QRFacePayAuthCodeOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            output = hospital_XXXX.QrFacePayQueryAuthCode(input);
            return output;
        }

        /// <summary>
        ///  支付宝人证核身服务
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [ActionName("alifacepay-identity-verification")]
        [HttpPost]
        public QRFaceIdentityVerificationOutput QrFaceIdentityVerification(QRFaceIdentityVerificationInput input)
        {
            // Attribute order above does not matter: this is a POST action reached by its
            // ActionName, like the others.
            QRFaceIdentityVerificationOutput output = new QRFaceIdentityVerificationOutput();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            output = hospital_XXXX.QrFaceIdentityVerification(input);
            return output;
        }
    }
}
