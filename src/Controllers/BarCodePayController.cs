/*
 * Declares a controller that inherits BaseController but defines no actions of its own, so it adds
 * no routes of its own.
 */
using MedicalManage.Common.Exceptions;
using MedicalManage.Common.Log4Net;
using MedicalManage.Common.Serialize;
using MedicalManage.Controller.Base.Controllers;
using MedicalManage.Controller.Base.Validation;
using MedicalManage.Interface.Query.Online;
using MedicalManage.Interface.Query.Terminal.Common;
using System.Web.Http;

using MedicalManage.Common.Encryption;


namespace MedicalManage.Controller.QRPay.Controllers
{
    public class BarCodePayController : BaseController
    {

    }
}
