/*
 * Gives every API controller one shared hospital service and builds the encrypted, signed reply
 * for online calls. The service is created once by reflection from the type name in the
 * HospitalType setting, so a missing or wrong name makes the first use of this class throw. A
 * reply carries the output serialized to JSON and SM4-encrypted, a Unix timestamp, and an SM3
 * signature over the plain output object and that same timestamp.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Web.Http;
using MedicalManage.Common.Encryption;
using MedicalManage.Common.Serialize;
using MedicalManage.Interface;
using MedicalManage.Interface.Query.Online;

namespace MedicalManage.Controller.Base.Controllers
{
    /// <summary>
    /// 控制器基类
    /// </summary>
    public abstract class BaseController : ApiController
    {
        /// <summary>
        /// 医院接口的实现：按 Web.config 中 HospitalType 指定的类型创建，全站一个实例（每次请求都会新建控制器）
        /// </summary>
        private static readonly IHospitalService Hospital =
            (IHospitalService)Activator.CreateInstance(Type.GetType(ConfigurationManager.AppSettings["HospitalType"], true));

        /// <summary>
        /// 医院接口（HIS 与各支付平台）
        /// </summary>
        protected IHospitalService hospital_XXXX
        {
            get { return Hospital; }
        }

        /// <summary>
        /// 线上接口出参：SM4 加密出参的 JSON，并按时间戳签名
        /// </summary>
        protected OnlineSigntrueParam GetOnlineSigntrueParamOutput<T>(T output)
        {
            // Seconds since the Unix epoch in UTC, formatted culture-free. The same string goes
            // into the reply and into the signature, so a receiver must verify the signature with
            // exactly this value.
            string timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
            return new OnlineSigntrueParam
            {
                encryptData = new SM4Util().Encrypt_ECB(NewtonJsonHelper.Serialize(output)),
                timestamp = timestamp,
                sign = SignatureHelper.GetSignatureInfo(output, timestamp)
            };
        }
    }
}
