/*
 * Exposes three POST actions that save transaction orders for QR payments. One begins saving an
 * order from pre-create input, one ends it from query input, and one saves a unified payment
 * order. Each returns a ResultBase. When binding fails, Message carries the model validation
 * errors; otherwise the action returns whatever the matching hospital_XXXX method returns. The
 * begin and end actions share no state in this controller.
 */
using MedicalManage.Common.Exceptions;
using MedicalManage.Controller.Base.Controllers;
using MedicalManage.Controller.Base.Validation;
using MedicalManage.Interface.Query.Terminal.Common;
using System.Web.Http;

namespace MedicalManage.Controller.QRPay.Controllers
{
    public class QROrderController : BaseController
    {
        /// <summary>
        /// 抛订单
        /// </summary>
        /// <param name="input">参数</param>
        /// <returns>返回抛单结果</returns>
        [HttpPost]
        [ActionName("begin-save-qrpay-trans-order")]
        public ResultBase BeginSaveQrPayTransOrder(QRPayPreCreatInput input)
        {
            ResultBase output = new ResultBase();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // BeginSave and QRPayUnionOrderSave both accept QRPayPreCreatInput, the same body the
            // pre-create payment action takes, but they reach different hospital_XXXX methods.
            output=hospital_XXXX.BeginSaveQrPayTransOrder(input);
            return output;
        }

        /// <summary>
        /// 更新订单
        /// </summary>
        /// <param name="input">参数</param>
        /// <returns>返回更新订单</returns>
        [ActionName("end-save-qrpay-trans-order")]
        [HttpPost]
         public ResultBase  EndSaveQrPayTransOrder(QRPayQueryInput input)
        {
            ResultBase output = new ResultBase();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            // The end step takes QRPayQueryInput rather than the pre-create input, so its body
            // shape differs from the begin step's.
            output=hospital_XXXX.EndSaveQrPayTransOrder(input);
            return output;
        }

        /// <summary>
        /// 保存支付统一订单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ActionName("qrpay-unionorder-save")]
        public ResultBase QRPayUnionOrderSave(QRPayPreCreatInput input)
        {
            ResultBase output = new ResultBase();
            if (!ModelState.IsValid)
            {
                output.Message = ValidationHelper.GetModelValidationErrMsg(ModelState);
                return output;
            }
            output = hospital_XXXX.QRPayUnionOrderSave(input);
            return output;
        }
    }
}
