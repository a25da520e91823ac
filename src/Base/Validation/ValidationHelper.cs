/*
 * Joins all model-binding errors into one message, separated by semicolons.
 */
using System.Linq;
using System.Web.Http.ModelBinding;

namespace MedicalManage.Controller.Base.Validation
{
    /// <summary>
    /// 入参校验帮助类
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// 取模型校验的错误信息，以分号连接
        /// </summary>
        public static string GetModelValidationErrMsg(ModelStateDictionary modelState)
        {
            // A binding failure may carry only an Exception with an empty ErrorMessage, so the
            // exception's message is used instead. If there are no errors, the result is an empty
            // string.
            return string.Join(";", modelState.Values.SelectMany(v => v.Errors)
                .Select(e => string.IsNullOrEmpty(e.ErrorMessage) ? e.Exception?.Message : e.ErrorMessage));
        }
    }
}
